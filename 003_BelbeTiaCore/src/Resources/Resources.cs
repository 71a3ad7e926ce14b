// The namespace of Core's resources; Operation.cs imports it.
namespace BelbeTia.Core.Resources
{
}
