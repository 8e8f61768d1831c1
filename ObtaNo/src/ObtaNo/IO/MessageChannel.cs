using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/// <summary>
	/// The device's channel for remote calls: Call sends a BMInvoke and keeps its Responder until
	/// the answer with the same id comes back; an invoke from the device calls the named method on
	/// Client.
	/// </summary>
	public class MessageChannel : NetChannel
	{
		private static ILogger log = LoggerFactory.GetLogger("MessageChannel");

		private ResponderList responders = new ResponderList();
		private object client;

		public MessageChannel(int channel) : base(channel)
		{
			reliability = ConnectionReliability.RELIABLE_ORDERED;
		}

		public object Client
		{
			get { return client; }
			set { client = value; }
		}

		public void Call(BMDevice sender, string method, Responder responder, object[] parameters)
		{
			int id = responder != null ? responders.Add(responder) : -1;
			BMInvoke invoke = new BMInvoke(id, method, parameters);
			if (responder != null)
			{
				invoke.ReturnMethod = method;
			}
			Packet packet = new Packet();
			packet.PacketType = PacketType.DATA;
			packet.Message = invoke;
			SendPacket(packet);
		}

		public override void ReadPacket(Packet packet)
		{
			BMInvoke invoke = packet.Message as BMInvoke;
			if (invoke == null)
			{
				log.Warn("Discarding a packet without an invoke");
				return;
			}
			// An answer carries the id of a call that kept a responder.
			Responder responder = invoke.Id >= 0 && invoke.ReturnMethod == "" ? responders.GetAtIndex(invoke.Id) : null;
			if (responder != null)
			{
				responder.Invoke(invoke);
				return;
			}
			object result = new Responder(client, invoke.Method).Invoke(invoke);
			if (invoke.ReturnMethod != "" && invoke.Id >= 0)
			{
				BMInvoke answer = new BMInvoke(invoke.Id, invoke.ReturnMethod, result == null ? new object[0] : new object[] { result });
				Packet packet2 = new Packet();
				packet2.PacketType = PacketType.DATA;
				packet2.Message = answer;
				SendPacket(packet2);
			}
		}
	}
}
