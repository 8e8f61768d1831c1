/*
 * Tests of the SDK's packet encoding, iPhone channel dispatch, remote invokes, byte chunking and
 * thread-safe delivery. Each test builds a phone, feeds it packets that have been encoded and read
 * back by Wire, then checks the phone's events and fields or the packets captured by
 * RecordingConnection. Per the assertions, channel 1 carries acceleration, channel 2 touches,
 * channel 3 invokes and channel 5 byte chunks. Sends are checked only through RecordingConnection,
 * and the thread-safe test touches the BMMessengerService singleton, which is static state shared
 * across tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.IO;
using ObtaNo.Util;
using UnityEngine;
using Xunit;

// The SDK's wire format, devices and channels (issue 3).
public class WireTests
{
	// Records what a device hands to its connection, as it would arrive after the wire.
	private class RecordingConnection : INetConnection
	{
		/// <summary>
		/// Each outgoing packet is stored after Wire, so assertions see what a receiver would
		/// decode, not the sender's own object.
		/// </summary>
		public List<Packet> sent = new List<Packet>();
		/// <summary>
		/// Only the device-addressed overload adds here, so its indices match sent only when every
		/// send used that overload, as in the byte channel test.
		/// </summary>
		public List<BMDevice> to = new List<BMDevice>();

		public void ConnectDevice(BMDevice device) { }
		public void DisconnectDevice(BMDevice device) { }
		public void ProcessPacket(Packet packet) { }
		public void SendPacket(Packet packet, BMAddress address) { sent.Add(Wire(packet)); }
		public void SendPacket(Packet packet, BMDevice device) { sent.Add(Wire(packet)); to.Add(device); }
		public void SendPacketToAllDevices(Packet packet) { sent.Add(Wire(packet)); }
		public void HandleServerError(string msg) { }

		/// <summary>
		/// Fails the test unless packet i went out on the invoke channel; an index past the end
		/// throws instead.
		/// </summary>
		public BMInvoke Invoke(int i)
		{
			Assert.Equal(3, sent[i].Channel);
			return (BMInvoke)sent[i].Message;
		}
	}

	/// <summary>
	/// Each method records its call, so tests can check which methods the phone ran, with which
	/// arguments and in what order.
	/// </summary>
	public class Client
	{
		public List<string> calls = new List<string>();

		public void SetScore(int score, string player) { calls.Add("SetScore " + score + " " + player); }
		/// <summary>
		/// The return value becomes the parameters of the answer the phone sends back: Add(2, 3) is
		/// answered with { 5 }.
		/// </summary>
		public int Add(int a, int b) { calls.Add("Add"); return a + b; }
		public void OnName(string name) { calls.Add("OnName " + name); }
	}

	/// <summary>
	/// Encodes with ToStream and reads the bytes back with ReadObject, so a message passes only if
	/// it survives the wire format.
	/// </summary>
	private static Packet Wire(Packet packet)
	{
		byte[] bytes = packet.ToStream().ToArray();
		return (Packet)new BMStream(bytes).ReadObject();
	}

	private static Packet NewPacket(int channel, object message)
	{
		Packet packet = new Packet();
		packet.Channel = channel;
		packet.PacketType = PacketType.DATA;
		packet.Message = message;
		return packet;
	}

	/// <summary>
	/// Order matters: channels exist before the connection is set, and sends only go out once the
	/// state is CONNECTED (see the calls test).
	/// </summary>
	private static iPhone ConnectedPhone(RecordingConnection connection)
	{
		iPhone phone = new iPhone("phone", "p1");
		phone.CreateChannels(new BMAddress(IPAddress.Loopback, 0, 0));
		phone.SetConnection(connection);
		phone.UpdateConnectionState(ConnectionState.CONNECTED);
		return phone;
	}

	// Two touches as the phone sends them: positions as floats.
	private static TouchSet PhoneTouches()
	{
		// The count is written first, then each touch, which is the layout ReadExternal reads. A
		// 320x480 screen with y 120 gives a normalised y of 120 / 480 = 0.25, which the touch test
		// asserts.
		BMStream stream = new BMStream();
		stream.WriteInt(2);
		new TouchState { ScreenWidth = 320, ScreenHeight = 480, position = new Point(160, 120), touchID = 1 }.WriteExternal(stream);
		new TouchState { ScreenWidth = 320, ScreenHeight = 480, position = new Point(32, 48), touchID = 2, phase = (TouchPhase)3 }.WriteExternal(stream);
		TouchSet set = new TouchSet();
		set.ReadExternal(stream);
		return set;
	}

	/// <summary>
	/// Fills every header field, including a non-ASCII device name, so string encoding and each
	/// header field are covered.
	/// </summary>
	private static Packet RoundTrip(object message)
	{
		Packet packet = NewPacket(3, message);
		packet.Sequence = 7;
		packet.TimeStamp = 123.5;
		packet.DeviceType = DeviceType.Android;
		packet.DeviceId = "id-1";
		packet.DeviceName = "héllo";
		byte[] bytes = packet.ToStream().ToArray();
		Packet read = (Packet)new BMStream(bytes).ReadObject();
		// Encoding the read packet must give the same bytes again, which catches a field that is
		// read but not written, or the reverse.
		Assert.Equal(bytes, read.ToStream().ToArray());
		Assert.Equal(packet.ToString(), read.ToString());
		Assert.IsType(message.GetType(), read.Message);
		return read;
	}

	[Fact]
	public void PacketCarriesEachMessageKindAndReadsItBackEqual()
	{
		BMAddress address = new BMAddress(IPAddress.Loopback, 9049, 9050);

		// Params mix int, string, bool and float so that each value kind must come back with its
		// type and value.
		BMInvoke invoke = new BMInvoke(4, "move", new object[] { 7, "héllo", true, 1.5f });
		invoke.ReturnMethod = "onMove";
		BMInvoke readInvoke = (BMInvoke)RoundTrip(invoke).Message;
		Assert.Equal(new object[] { 7, "héllo", true, 1.5f }, readInvoke.Params);
		Assert.Equal("onMove", readInvoke.ReturnMethod);

		Assert.Equal("uid", ((PingMessage)RoundTrip(new PingMessage("uid", address)).Message).UID);

		TouchSet touches = (TouchSet)RoundTrip(PhoneTouches()).Message;
		Assert.Equal(32f, touches.Touches[1].position.x);
		Assert.Equal((TouchPhase)3, touches.Touches[1].phase);

		Assert.Equal(-0.5, ((AccelerationState)RoundTrip(new AccelerationState { x = 0.25, y = -0.5, z = 1 }).Message).y);

		// The host's maxPlayers of 4 comes back as 4.
		BMRegistryInfo host = new BMRegistryInfo { device = new iPhone("host", "h1"), address = address, appID = "app", slotID = 2, currentPlayers = 1, maxPlayers = 4 };
		BMRegistryInfo readHost = (BMRegistryInfo)RoundTrip(host).Message;
		Assert.Equal(4, readHost.maxPlayers);
		Assert.Equal("h1", readHost.device.GetDeviceId());
		Assert.Equal(9050, readHost.address.reliablePort);
		BMRegistryInfo guest = new BMRegistryInfo { device = new UnityDevice("guest", "g1"), address = address, appID = "app", slotID = 0, currentPlayers = 1, maxPlayers = 4 };
		// For the UnityDevice guest the same 4 is written but 0 is read back; the test pins that
		// behaviour.
		Assert.Equal(0, ((BMRegistryInfo)RoundTrip(guest).Message).maxPlayers);

		BMAddressList list = (BMAddressList)RoundTrip(new BMAddressList(new[] { address, new BMAddress(IPAddress.Loopback, 1, 2) })).Message;
		Assert.Equal(2, list.Get(1).reliablePort);

		BMByteChunk chunk = (BMByteChunk)RoundTrip(new BMByteChunk("set", 10, 3, 13, new byte[] { 1, 2, 3 })).Message;
		Assert.Equal(new byte[] { 1, 2, 3 }, chunk.bytes);
	}

	[Fact]
	public void ConnectedPhoneTakesTouchesAndAccelerationAndDropsTheRest()
	{
		iPhone phone = ConnectedPhone(new RecordingConnection());
		List<TouchChangedEventArgs> touched = new List<TouchChangedEventArgs>();
		List<AccelerationChangedEventArgs> accelerated = new List<AccelerationChangedEventArgs>();
		phone.TouchChanged += (sender, e) => touched.Add(e);
		phone.AccelerationChanged += (sender, e) => accelerated.Add(e);

		// One touch packet on channel 2 raises TouchChanged once and replaces phone.touches with
		// the event's own array.
		phone.ProcessPacket(Wire(NewPacket(2, PhoneTouches())));
		Assert.Single(touched);
		Assert.Equal(2, phone.touchCount);
		Assert.Same(touched[0].TouchSet.Touches, phone.touches);
		Assert.Equal(160f, phone.touches[0].position.x);
		Assert.Equal(0.25f, phone.touches[0].NormalisedPosition.y);
		Assert.Equal(2, phone.touches[1].touchID);
		// The clone keeps the normalised position but gets its own Point, so changing the clone
		// leaves the phone's touch alone.
		TouchState moved = phone.touches[0].clone(1);
		Assert.Equal(0.25f, moved.NormalisedPosition.y);
		Assert.NotSame(phone.touches[0].position, moved.position);

		Packet acceleration = NewPacket(1, new AccelerationState { x = 0.5, y = -1, z = 0.25 });
		// Sequence 5 makes the later packet with sequence 4 the older one.
		acceleration.Sequence = 5;
		phone.ProcessPacket(Wire(acceleration));
		Assert.Single(accelerated);
		Assert.Equal(new Vector3(0.5f, -1, 0.25f), phone.acceleration);
		// A channel that nobody listens to yet takes an acceleration message too.
		new AccelerationChannel(1).HandleInternalMessage(null, "AccelerationEvent", new AccelerationState());

		// The acceleration channel is unreliable: an older packet is dropped.
		Packet late = NewPacket(1, new AccelerationState { x = 9 });
		// 4 is below the last seen 5, so the packet is dropped and acceleration.x stays 0.5.
		late.Sequence = 4;
		phone.ProcessPacket(Wire(late));
		// No channel 9.
		phone.ProcessPacket(Wire(NewPacket(9, PhoneTouches())));
		// After disconnecting, a touch packet no longer raises events, so touchCount stays 2.
		phone.UpdateConnectionState(ConnectionState.DISCONNECTED);
		phone.ProcessPacket(Wire(NewPacket(2, PhoneTouches())));
		Assert.Single(touched);
		Assert.Single(accelerated);
		Assert.Equal(2, phone.touchCount);
		Assert.Equal(0.5f, phone.acceleration.x);
	}

	[Fact]
	public void CallsToThePhoneGoOutAsInvokesOnlyWhileConnected()
	{
		RecordingConnection connection = new RecordingConnection();
		iPhone phone = new iPhone("phone", "p1");
		phone.CreateChannels(new BMAddress(IPAddress.Loopback, 0, 0));
		phone.SetConnection(connection);
		// Before CONNECTED none of these three calls reaches the connection.
		phone.SendMessage("hello", 1, "x");
		phone.SetControlMode(ControlMode.MONKEY_PAD);
		phone.Vibrate();
		Assert.Empty(connection.sent);

		phone.UpdateConnectionState(ConnectionState.CONNECTED);
		phone.SendMessage("hello", 1, "x");
		// With a name, the enum goes out as its int value followed by the name.
		phone.SetControlMode(ControlMode.MenuControls, "menu");
		phone.Vibrate();
		Assert.Equal(3, connection.sent.Count);
		Assert.Equal("p1", connection.sent[0].DeviceId);
		Assert.Equal(DeviceType.iPhone, connection.sent[0].DeviceType);
		Assert.Equal("hello", connection.Invoke(0).Method);
		Assert.Equal(new object[] { 1, "x" }, connection.Invoke(0).Params);
		// A call with no responder goes out with Id -1 and an empty ReturnMethod.
		Assert.Equal(-1, connection.Invoke(0).Id);
		Assert.Equal("", connection.Invoke(0).ReturnMethod);
		Assert.Equal("setControlMode", connection.Invoke(1).Method);
		Assert.Equal(new object[] { (int)ControlMode.MenuControls, "menu" }, connection.Invoke(1).Params);
		Assert.Equal("vibrate", connection.Invoke(2).Method);
		Assert.Empty(connection.Invoke(2).Params);

		// Disconnecting stops sends again: the count stays at 3.
		phone.UpdateConnectionState(ConnectionState.DISCONNECTED);
		phone.Vibrate();
		Assert.Equal(3, connection.sent.Count);
	}

	[Fact]
	public void ReplyRunsItsResponderOnce()
	{
		RecordingConnection connection = new RecordingConnection();
		iPhone phone = ConnectedPhone(connection);
		Client target = new Client();
		// A Responder makes the invoke carry an Id of 0 or more and a ReturnMethod equal to the
		// method name.
		phone.SendMessage("getName", new Responder(target, "OnName"));
		BMInvoke call = connection.Invoke(0);
		Assert.Equal("getName", call.ReturnMethod);
		Assert.True(call.Id >= 0);

		Packet reply = NewPacket(3, new BMInvoke(call.Id, "getName", new object[] { "Bob" }));
		phone.ProcessPacket(Wire(reply));
		// The second identical reply finds no responder for that Id, so OnName runs once.
		phone.ProcessPacket(Wire(reply));
		Assert.Equal(new[] { "OnName Bob" }, target.calls);
	}

	[Fact]
	public void InvokeFromThePhoneCallsTheClientAndAnswersItsReturnMethod()
	{
		RecordingConnection connection = new RecordingConnection();
		iPhone phone = ConnectedPhone(connection);
		Client client = new Client();
		phone.Client = client;

		// Id -1 with no ReturnMethod: the client method runs and nothing is sent back.
		phone.ProcessPacket(Wire(NewPacket(3, new BMInvoke(-1, "SetScore", new object[] { 3, "left" }))));
		Assert.Equal(new[] { "SetScore 3 left" }, client.calls);
		Assert.Empty(connection.sent);

		// With a ReturnMethod, the answer goes out as an invoke named after it, with the same Id
		// and the client's return value.
		BMInvoke add = new BMInvoke(5, "Add", new object[] { 2, 3 });
		add.ReturnMethod = "onAdd";
		phone.ProcessPacket(Wire(NewPacket(3, add)));
		BMInvoke answer = connection.Invoke(0);
		Assert.Equal("onAdd", answer.Method);
		Assert.Equal(5, answer.Id);
		Assert.Equal(new object[] { 5 }, answer.Params);
	}

	[Fact]
	public void ByteChannelSplitsBytesIntoOrderedChunksThatReassemble()
	{
		RecordingConnection connection = new RecordingConnection();
		iPhone phone = ConnectedPhone(connection);
		ByteChannel channel = new ByteChannel();
		phone.AddChannel(channel);
		iPhone target = new iPhone("other", "p2");
		byte[] bytes = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();

		// 250 bytes at 100 per chunk gives three packets at index 0, 100 and 200, with sizes 100,
		// 100 and 50.
		channel.SendBytes(target, "layout", bytes, 100);

		Assert.Equal(3, connection.sent.Count);
		Assert.All(connection.to, d => Assert.Same(target, d));
		byte[] whole = new byte[bytes.Length];
		int sequence = -1;
		for (int i = 0; i < 3; i++)
		{
			Packet packet = connection.sent[i];
			BMByteChunk chunk = (BMByteChunk)packet.Message;
			Assert.Equal(5, packet.Channel);
			// Sequences must strictly rise so the receiver can order the chunks.
			Assert.True(packet.Sequence > sequence);
			sequence = packet.Sequence;
			Assert.Equal("layout", chunk.setId);
			Assert.Equal(i * 100, chunk.index);
			Assert.Equal(bytes.Length, chunk.total);
			// Copying by chunk.size rebuilds the array; the last chunk holds only 50 bytes.
			Array.Copy(chunk.bytes, 0, whole, chunk.index, chunk.size);
		}
		Assert.Equal(50, ((BMByteChunk)connection.sent[2].Message).size);
		Assert.Equal(bytes, whole);
	}

	[Fact]
	public void ThreadSafeChannelDeliversOnlyWhenMessagesAreProcessed()
	{
		BMMessengerService service = BMMessengerService.getInstance();
		iPhone phone = ConnectedPhone(new RecordingConnection());
		NetChannel touchChannel = phone.GetChannel(2);
		// A thread-safe channel queues packets instead of dispatching them on the caller's thread.
		touchChannel.ThreadSafe = true;
		List<int> threads = new List<int>();
		phone.TouchChanged += (sender, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
		try
		{
			Packet packet = Wire(NewPacket(2, PhoneTouches()));
			// ProcessPacket on another thread only queues: after Join, no event has run and
			// touchCount is still 0.
			Thread network = new Thread(() => phone.ProcessPacket(packet));
			network.Start();
			network.Join();
			Assert.Empty(threads);
			Assert.Equal(0, phone.touchCount);

			// ProcessMessages delivers the queued packet on the calling thread, which is the test
			// thread here.
			service.ProcessMessages();
			Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, threads);
			Assert.Equal(2, phone.touchCount);
		}
		finally
		{
			// The channel's handler sits on the singleton service; left attached, later tests
			// would keep sending messages to this channel.
			service.InternalMessage -= touchChannel.HandleInternalMessage;
		}
	}
}
