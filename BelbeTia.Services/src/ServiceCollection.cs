using System.Collections.ObjectModel;

namespace BelbeTia.Services
{
	/// <summary>
	/// A list of services, such as the services a ServiceManager holds or a service's children.
	/// </summary>
	public class ServiceCollection : Collection<Service>
	{
	}
}
