/*
 * An AbstractDevice known only by id, whose channels are created only when a remote address is
 * given.
 */
namespace ObtaNo.Devices
{
	public class ServerDevice : AbstractDevice
	{
		public ServerDevice(string deviceId)
		{
			this.deviceId = deviceId;
		}

		public override void CreateChannels(ObtaNo.IO.BMAddress remoteAddress)
		{
			if (remoteAddress != null)
			{
				base.CreateChannels(remoteAddress);
			}
		}
	}
}
