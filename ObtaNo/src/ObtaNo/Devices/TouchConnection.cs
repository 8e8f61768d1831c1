/*
 * Receives touch data on one network channel and passes each TouchSet to TouchReceived
 * subscribers; the constructor sets reliable ordered delivery and connects at once.
 */
using ObtaNo;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
using ObtaNo.Util;

namespace ObtaNo.Devices
{
	public class TouchConnection : NetChannel
	{
	
		public event TouchReceivedEventHandler TouchReceived;

		private static ILogger log = LoggerFactory.GetLogger("TouchConnection");

		public TouchConnection(int channel) : base(channel) {
			reliability = ConnectionReliability.RELIABLE_ORDERED;
			Connect();
		}

		public override void ReadPacket (Packet packet)
		{
			// A packet is dropped with a warning when no handler is attached or its message is
			// null.
			if (TouchReceived != null && packet.Message != null) {
				TouchSet touchSet = (TouchSet)packet.Message;
	            TouchReceived(this, new TouchChangedEventArgs(touchSet));
			} else {
				log.Warn("Discarding a Packet sans Message");
			}
		}
	
	}
}
