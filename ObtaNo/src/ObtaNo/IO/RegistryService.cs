using ObtaNo.Devices;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/// <summary>
	/// Registry service provides a main point of access for connecting to the obtano network
	/// </summary>
	class RegistryService
	{
		
		/// <summary>
		/// Creates a new RegistryService instance
		/// </summary>
		public RegistryService ()
		{
			
			
		}
	}
}
