/*
 * Receives acceleration readings on one numbered channel and republishes each one as an
 * AccelerationReceived event. A reading can arrive directly through ReadPacket. It can also arrive
 * as a "NetChannelPacket" or "AccelerationEvent" internal message.
 */
using ObtaNo.IO;
using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	public class AccelerationChannel : NetChannel {

		private static ILogger log = LoggerFactory.GetLogger("AccelerationChannel");

		public event AccelerationReceivedEventHandler AccelerationReceived;
		
		public bool threadSafeEvents = false;
		
		/// <summary>
		/// Marks the channel unreliable, so the base class drops packets older than the last
		/// accepted sequence, and calls Connect so the channel can start accepting packets.
		/// </summary>
		public AccelerationChannel(int channel) : base(channel) {
			reliability = ConnectionReliability.UNRELIABLE;
			this.Connect();
		}
		
		
		public override void ReadPacket(Packet packet) {
            if (AccelerationReceived != null && packet.Message != null)
            {
				// The payload must be an AccelerationState; any other type throws
				// InvalidCastException here.
				AccelerationState acceleration = (AccelerationState)packet.Message;

				AccelerationReceived(this, new AccelerationChangedEventArgs(acceleration));
			}
		}

        public override void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
        {
            // The base call comes first so that "NetChannelPacket" messages still reach
            // ReadPacket.
            base.HandleInternalMessage(sender, messageId, parameters);
            switch (messageId)
            {
                case "AccelerationEvent":
                    AccelerationState acceleration = parameters[0] as AccelerationState;
                    if (AccelerationReceived != null) AccelerationReceived(this, new AccelerationChangedEventArgs(acceleration));
                    break;
            }
        }
	}
}
