// Stand-in for the phone controller app (a device). It speaks the SDK's wire format through the
// SDK's own classes: pings the host's discovery port with a PingMessage, accepts the host's
// connection and answers its handshake (ReliableSocket), prints every call and byte set it
// receives, and sends touches, tilt and calls typed on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.IO;

public class Phone : ISocketListener
{
	// The message channels the host's TouchDevice reads: acceleration 1, touch 2, calls 3.
	private const int ACCELERATION_CHANNEL = 1;
	private const int TOUCH_CHANNEL = 2;
	private const int MESSAGE_CHANNEL = 3;

	/// <summary>
	/// Every line the phone printed, for a test to read.
	/// </summary>
	public readonly List<string> Lines = new List<string>();

	private string name;
	private string id;
	private DeviceType type;
	private string uid;
	private short width;
	private short height;
	private BMAddress hostAddress;

	private BMBroadcastSocket udp = new BMBroadcastSocket();
	private TcpListener listener;
	private ReliableSocket socket;
	private Timer timer;
	private int sequence;
	private int callId;
	private volatile bool silent;
	private bool registered;
	private Dictionary<string, byte[]> byteSets = new Dictionary<string, byte[]>();
	private Dictionary<string, int> byteCounts = new Dictionary<string, int>();

	public Phone(string host, int port, string name, string id, DeviceType type, string uid, short width, short height)
	{
		this.name = name;
		this.id = id;
		this.type = type;
		this.uid = uid;
		this.width = width;
		this.height = height;
		hostAddress = new BMAddress(host, port, 0);
	}

	/// <summary>
	/// Opens the phone's ports on 127.0.0.1 and starts pinging (or, once connected, keeping the
	/// connection alive) every SettingsManager.PING_TIMER_FREQ milliseconds.
	/// </summary>
	public void Start()
	{
		udp.BindSocket(new BMAddress(IPAddress.Loopback, 0, 0));
		udp.AddListener(this);
		udp.BeginWaitingForData();
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Thread accept = new Thread(Accept);
		accept.IsBackground = true;
		accept.Start();
		timer = new Timer(Tick, null, 0, SettingsManager.PING_TIMER_FREQ);
	}

	public bool Connected
	{
		get { return socket != null; }
	}

	public void Touch(float x, float y, int phase)
	{
		// A TouchSet is read from the bytes the phone app writes: one touch, position as floats.
		BMStream touch = new BMStream();
		touch.WriteInt(1);
		touch.WriteFloat(x);
		touch.WriteFloat(y);
		touch.WriteShort(width);
		touch.WriteShort(height);
		touch.WriteInt(phase);
		touch.WriteInt(0);
		TouchSet set = new TouchSet();
		set.ReadExternal(new BMStream(touch.ToArray()));
		SendData(NewPacket(PacketType.DATA, TOUCH_CHANNEL, set));
	}

	public void Tilt(double x, double y, double z)
	{
		AccelerationState tilt = new AccelerationState();
		tilt.x = x;
		tilt.y = y;
		tilt.z = z;
		SendData(NewPacket(PacketType.DATA, ACCELERATION_CHANNEL, tilt));
	}

	/// <summary>
	/// Invokes a method on the game's side; the host answers with its result.
	/// </summary>
	public void Call(string method, params object[] args)
	{
		BMInvoke invoke = new BMInvoke(Interlocked.Increment(ref callId), method, args);
		invoke.ReturnMethod = method;
		if (!SendOnSocket(NewPacket(PacketType.DATA, MESSAGE_CHANNEL, invoke))) Print("not connected");
	}

	/// <summary>
	/// Stops pinging and keeping the connection alive; the connection stays open.
	/// </summary>
	public void Silent()
	{
		silent = true;
	}

	public void Quit()
	{
		silent = true;
		if (timer != null) timer.Dispose();
		if (listener != null) listener.Stop();
		ReliableSocket current = socket;
		if (current != null) current.Dispose();
		udp.Dispose();
	}

	public void ProcessPacket(Packet packet)
	{
		BMInvoke invoke = packet.Message as BMInvoke;
		BMByteChunk chunk = packet.Message as BMByteChunk;
		if (invoke != null && invoke.Id >= 0 && invoke.ReturnMethod == "")
		{
			if (invoke.Params.Length > 0) Print("answer " + invoke.Method + ": " + Text(invoke.Params));
		}
		else if (invoke != null)
		{
			Print("call " + invoke.Method + "(" + Text(invoke.Params) + ")");
		}
		else if (chunk != null)
		{
			ReadChunk(chunk);
		}
		else if (packet.PacketType != PacketType.ACK)
		{
			Print("packet " + packet);
		}
	}

	public void SocketConnected(BMSocket connected, bool isConnected)
	{
		socket = (ReliableSocket)connected;
		Print("connected");
		// Like the phone app: once connected, ask for the game's controller layout for this screen.
		Call("RequestXML", id, (int)width, (int)height);
	}

	public void SocketFailed(BMSocketException e)
	{
		socket = null;
		Print("disconnected: " + e.Message);
	}

	private void Accept()
	{
		try
		{
			while (true)
			{
				ReliableSocket accepted = new ReliableSocket(listener.AcceptTcpClient());
				// The oldest game the phone app plays with.
				accepted.socketVersion = new Version(1, 0, 0);
				accepted.AddListener(this);
				accepted.BeginWaitingForData();
			}
		}
		catch (SocketException)
		{
			// The listener was stopped.
		}
	}

	/// <summary>
	/// Puts the phone on a registry: "web" adds it to the registry's list, "socket" asks the
	/// registry to pass its connect request to the host. "remove" takes it off the list.
	/// </summary>
	public void Register(string registry, string kind)
	{
		string action = kind == "socket" ? "connect" : kind == "remove" ? "remove" : "add";
		registered = true;
		string url = "http://" + registry + "/bmregistry/BMRegistry?action=" + action + "&app=" + Uri.EscapeDataString(uid)
			+ "&type=" + (int)type + "&id=" + Uri.EscapeDataString(id) + "&name=" + Uri.EscapeDataString(name)
			+ "&localAddress=127.0.0.1&unreliablePort=" + udp.Port + "&reliablePort=" + ((IPEndPoint)listener.LocalEndpoint).Port;
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Net.Http.HttpResponseMessage reply = client.GetAsync(url).Result;
			Print("registry " + action + ": " + (int)reply.StatusCode);
		}
	}

	private void Tick(object state)
	{
		if (silent) return;
		if (socket != null)
		{
			SendOnSocket(NewPacket(PacketType.ACK, 0, null));
		}
		else
		{
			int reliablePort = ((IPEndPoint)listener.LocalEndpoint).Port;
			PingMessage ping = new PingMessage(uid, new BMAddress(IPAddress.Loopback, udp.Port, reliablePort));
			udp.Send(NewPacket(PacketType.PING, 0, ping), hostAddress);
		}
	}

	/// <summary>
	/// Puts a byte set's chunks together; a whole layout is printed and reported parsed, as the
	/// phone app does.
	/// </summary>
	private void ReadChunk(BMByteChunk chunk)
	{
		byte[] bytes;
		if (!byteSets.TryGetValue(chunk.setId, out bytes) || bytes.Length != chunk.total)
		{
			bytes = new byte[chunk.total];
			byteSets[chunk.setId] = bytes;
			byteCounts[chunk.setId] = 0;
		}
		Array.Copy(chunk.bytes, 0, bytes, chunk.index, chunk.size);
		byteCounts[chunk.setId] += chunk.size;
		if (byteCounts[chunk.setId] < chunk.total) return;

		byteSets.Remove(chunk.setId);
		Print("bytes " + chunk.setId + " (" + chunk.total + "): " + Encoding.UTF8.GetString(bytes));
		Call("onControlSchemeParsed");
	}

	/// <summary>
	/// Touches and tilts go by UDP to the host's discovery port; a phone that came through a
	/// registry, where nothing listens on that port, sends them on the host's connection.
	/// </summary>
	private void SendData(Packet packet)
	{
		if (registered) SendOnSocket(packet);
		else udp.Send(packet, hostAddress);
	}

	private bool SendOnSocket(Packet packet)
	{
		ReliableSocket current = socket;
		if (current == null) return false;
		current.SendOnSocket(packet, hostAddress);
		return true;
	}

	private Packet NewPacket(PacketType packetType, int channel, object message)
	{
		Packet packet = new Packet();
		packet.PacketType = packetType;
		packet.Channel = channel;
		packet.Sequence = Interlocked.Increment(ref sequence);
		packet.DeviceType = type;
		packet.DeviceId = id;
		packet.DeviceName = name;
		packet.Message = message;
		return packet;
	}

	private static string Text(object[] values)
	{
		return string.Join(", ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
	}

	private void Print(string line)
	{
		lock (Lines)
		{
			Lines.Add(line);
		}
		Console.WriteLine(id + ": " + line);
	}
}

public static class Program
{
	/// <summary>
	/// dotnet run --project stubs/Phone -- [--host 127.0.0.1] [--port N] [--name NAME] [--id ID]
	/// [--type iPhone|Android|Palm|Native|Unity] [--uid UID] [--version X.Y.Z] [--width W] [--height H]
	/// [--registry 127.0.0.1:8080 [--registry-kind web|socket]]
	/// </summary>
	public static int Main(string[] args)
	{
		Dictionary<string, string> options = new Dictionary<string, string>();
		for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];

		if (options.ContainsKey("version")) SettingsManager.VERSION = Version.Parse(options["version"]);
		string id = Option(options, "id", "phone-" + new Random().Next(1000, 10000));
		Phone phone = new Phone(
			Option(options, "host", "127.0.0.1"),
			int.Parse(Option(options, "port", SettingsManager.UNRELIABLE_PORT.ToString())),
			Option(options, "name", id),
			id,
			(DeviceType)Enum.Parse(typeof(DeviceType), Option(options, "type", "iPhone")),
			Option(options, "uid", SettingsManager.UID),
			short.Parse(Option(options, "width", "480")),
			short.Parse(Option(options, "height", "320")));
		phone.Start();
		string registry = Option(options, "registry", null);
		if (registry != null) phone.Register(registry, Option(options, "registry-kind", "web"));
		Console.WriteLine(id + ": pinging " + Option(options, "host", "127.0.0.1") + ":" + Option(options, "port", SettingsManager.UNRELIABLE_PORT.ToString()));

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			switch (words[0])
			{
				case "touch":
					phone.Touch(Number(words[1]), Number(words[2]), words.Length > 3 ? int.Parse(words[3]) : 0);
					break;
				case "tilt":
					phone.Tilt(Number(words[1]), Number(words[2]), Number(words[3]));
					break;
				case "call":
					phone.Call(words[1], words.Skip(2).Select(Argument).ToArray());
					break;
				case "silent":
					phone.Silent();
					break;
				default:
					Console.WriteLine("commands: touch X Y [PHASE] | tilt X Y Z | call METHOD ARG... | silent | quit");
					break;
			}
		}
		if (registry != null && Option(options, "registry-kind", "web") == "web") phone.Register(registry, "remove");
		phone.Quit();
		return 0;
	}

	private static string Option(Dictionary<string, string> options, string key, string fallback)
	{
		string value;
		return options.TryGetValue(key, out value) ? value : fallback;
	}

	private static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A call argument: a whole number is an int, another number a float, true/false a bool, the
	/// rest a string.
	/// </summary>
	private static object Argument(string word)
	{
		int i;
		float f;
		bool b;
		if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(word, out b)) return b;
		return word;
	}
}
