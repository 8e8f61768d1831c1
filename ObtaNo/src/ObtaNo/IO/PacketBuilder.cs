/*
 * Builds ACK packets that carry only a device id and a channel number.
 */
namespace ObtaNo.IO
{
	public sealed class PacketBuilder
	{
		public static Packet BuildAckPacket(string deviceId, int channel)
		{
			return new Packet{
				PacketType = PacketType.ACK,
				DeviceId = deviceId,
				Channel = channel,
			};
		}
	}
}
