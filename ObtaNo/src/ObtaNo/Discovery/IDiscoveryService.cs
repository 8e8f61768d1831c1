using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ObtaNo.Discovery
{
	public delegate void DiscoveryCompleteEvent(List<BMDevice> devices);
	public delegate void DeviceAddedEvent(BMDevice device);
	public delegate void DeviceKilledEvent(BMDevice device);

	/// <summary>
	/// A way of finding devices.
	/// </summary>
	public interface IDiscoveryService
	{
		void StartDiscovery();
		void StopDiscovery();
		event DiscoveryCompleteEvent DiscoveryComplete;
	}

	/// <summary>
	/// One request that ends in the list of devices found.
	/// </summary>
	public interface IDiscoveryOperation
	{
		void Execute();
		event DiscoveryCompleteEvent DiscoveryComplete;
	}

	/// <summary>
	/// The state of an asynchronous web request while its answer is read.
	/// </summary>
	public class RequestState
	{
		public const int BUFFER_SIZE = 1024;

		public WebRequest Request;
		public Stream ResponseStream;
		public byte[] BufferRead = new byte[BUFFER_SIZE];
		public StringBuilder RequestData = new StringBuilder();
		public Decoder StreamDecode = Encoding.UTF8.GetDecoder();
	}
}
