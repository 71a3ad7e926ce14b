namespace BelbeTia.Core.Resources
{
}
