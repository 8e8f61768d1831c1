// Stand-in for the registry server: the web registry (a device list per app), its app verification
// page (which refuses every app) and the socket registry that hosts register with.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;

namespace Registry
{
	/// <summary>
	/// Serves /bmregistry/BMRegistry (list, add, remove, connect) and /bmregistry/BMVerify over HTTP,
	/// and takes the hosts' registry invokes on its socket port. Everything listens on 127.0.0.1 only.
	/// </summary>
	public class RegistryServer
	{
		public const string REFUSAL = "This application could not be verified";

		private readonly int port;
		private readonly int socketPort;
		private readonly object sync = new object();
		// The web registry's devices by app id.
		private readonly Dictionary<string, List<ResponseDeviceNode>> devices = new Dictionary<string, List<ResponseDeviceNode>>();
		private readonly List<Host> hosts = new List<Host>();
		private HttpListener http;
		private TcpListener tcp;
		private Thread httpThread;
		private Thread tcpThread;

		public RegistryServer(int port, int socketPort)
		{
			this.port = port;
			this.socketPort = socketPort;
		}

		public void Start()
		{
			http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + port + "/bmregistry/");
			http.Start();
			tcp = new TcpListener(IPAddress.Loopback, socketPort);
			tcp.Start();
			httpThread = new Thread(ServeHttp);
			httpThread.Start();
			tcpThread = new Thread(AcceptHosts);
			tcpThread.Start();
			Console.WriteLine("[Registry] web on http://127.0.0.1:{0}/bmregistry/, socket on 127.0.0.1:{1}", port, socketPort);
		}

		public void Stop()
		{
			http.Close();
			tcp.Stop();
			List<Host> open;
			lock(sync) open = new List<Host>(hosts);
			foreach(Host h in open) h.Close();
			httpThread.Join();
			tcpThread.Join();
			Console.WriteLine("[Registry] stopped");
		}

		/// <summary>
		/// What the registered hosts last sent (register or update), with the slots they were given.
		/// </summary>
		public List<BMRegistryInfo> Hosts()
		{
			lock(sync) return hosts.FindAll(h => h.info != null).ConvertAll(h => h.info);
		}

		private void ServeHttp()
		{
			while(true)
			{
				HttpListenerContext context;
				try
				{
					context = http.GetContext();
				}
				catch(Exception)
				{
					return;
				}
				Handle(context);
			}
		}

		private void Handle(HttpListenerContext context)
		{
			Console.WriteLine("[Registry] GET " + context.Request.Url.PathAndQuery);
			int status = 200;
			string body;
			try
			{
				switch(context.Request.Url.AbsolutePath)
				{
					case "/bmregistry/BMVerify":
						body = "<html><body><h1>" + REFUSAL + "</h1></body></html>";
						break;
					case "/bmregistry/BMRegistry":
						body = Action(context.Request.QueryString, ref status);
						break;
					default:
						status = 404;
						body = "no such page";
						break;
				}
			}
			catch(Exception e)
			{
				status = 400;
				body = e.Message;
			}
			Console.WriteLine("[Registry] -> " + status + " " + body);
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = body.StartsWith("<") ? "text/html" : body.StartsWith("[") || body.StartsWith("{") ? "application/json" : "text/plain";
			// Every connection is closed after its reply, so no client keeps one open.
			context.Response.KeepAlive = false;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private string Action(NameValueCollection q, ref int status)
		{
			// An app without an id (SettingsManager.UID left empty) is listed under the empty id.
			string app = q["app"] ?? Need(q, "app");
			lock(sync)
			{
				List<ResponseDeviceNode> list;
				if(!devices.TryGetValue(app, out list)) devices[app] = list = new List<ResponseDeviceNode>();
				switch(q["action"])
				{
					case "list":
						return JsonMapper.ToJson(list.ToArray());
					case "add":
						ResponseDeviceNode node = Node(q, app);
						list.RemoveAll(n => n.id == node.id);
						list.Add(node);
						return JsonMapper.ToJson(node);
					case "remove":
						string id = Need(q, "id");
						return list.RemoveAll(n => n.id == id) > 0 ? "OK" : "OK (not listed)";
					case "connect":
						int sent = ConnectRequest(app, Node(q, app));
						if(sent > 0) return "OK: sent to " + sent + " host(s)";
						status = 404;
						return "no visible host for app " + app;
					default:
						throw new ArgumentException("unknown action " + q["action"]);
				}
			}
		}

		private static string Need(NameValueCollection q, string name)
		{
			string v = q[name];
			if(string.IsNullOrEmpty(v)) throw new ArgumentException("missing " + name);
			return v;
		}

		private static ResponseDeviceNode Node(NameValueCollection q, string app)
		{
			ResponseDeviceNode node = new ResponseDeviceNode();
			node.type = Need(q, "type");
			node.id = Need(q, "id");
			node.name = q["name"] ?? node.id;
			node.applicationId = app;
			node.localAddress = IPAddress.Parse(Need(q, "localAddress")).ToString();
			node.address = q["address"] ?? node.localAddress;
			node.unreliablePort = int.Parse(Need(q, "unreliablePort"));
			node.reliablePort = int.Parse(Need(q, "reliablePort"));
			return node;
		}

		private void AcceptHosts()
		{
			while(true)
			{
				TcpClient client;
				try
				{
					client = tcp.AcceptTcpClient();
				}
				catch(Exception)
				{
					return;
				}
				Console.WriteLine("[Registry] socket connection from " + client.Client.RemoteEndPoint);
				Host host = new Host(this, new ReliableSocket(client));
				lock(sync) hosts.Add(host);
				host.socket.AddListener(host);
				host.socket.BeginWaitingForData();
			}
		}

		/// <summary>
		/// A host's registry invoke: it is answered on its ReturnMethod, and a registration also with
		/// onHostConnected carrying the slot the host got.
		/// </summary>
		private void Invoked(Host host, Packet packet)
		{
			BMInvoke invoke = packet.Message as BMInvoke;
			Console.WriteLine("[Registry] from {0} ({1}), channel {2}: {3}", packet.DeviceName, packet.DeviceId, packet.Channel,
				invoke == null ? "" + packet.Message : invoke.Method + "(" + string.Join(", ", Array.ConvertAll(invoke.Params, Describe)) + ")");
			if(invoke == null || packet.Channel != (int)PacketChannel.REGISTRY) return;
			bool success = true;
			lock(sync)
			{
				switch(invoke.Method)
				{
					case "registry.register":
						host.info = (BMRegistryInfo)invoke.Params[0];
						host.info.slotID = FreeSlot(host);
						break;
					case "registry.update":
						host.info = (BMRegistryInfo)invoke.Params[0];
						break;
					case "registry.remove":
						success = host.info != null && host.info.device.GetDeviceId() == (string)invoke.Params[0];
						if(success) host.info = null;
						break;
					case "registry.setVisible":
						host.visible = (bool)invoke.Params[0];
						break;
					default:
						success = false;
						break;
				}
			}
			if(invoke.ReturnMethod != "") host.Call(invoke.Id, invoke.ReturnMethod, success);
			if(invoke.Method == "registry.register") host.Call(-1, "onHostConnected", host.info);
		}

		/// <summary>
		/// The lowest slot from 1 up that no other host of the app holds.
		/// </summary>
		private short FreeSlot(Host host)
		{
			short slot = 1;
			while(hosts.Exists(h => h != host && h.info != null && h.info.appID == host.info.appID && h.info.slotID == slot)) slot++;
			return slot;
		}

		/// <summary>
		/// Passes a phone's connect request to every visible host registered for the app.
		/// </summary>
		private int ConnectRequest(string app, ResponseDeviceNode node)
		{
			IDeviceFactory factory = DeviceFactory.GetFactory((DeviceType)int.Parse(node.type));
			if(factory == null) throw new ArgumentException("no device of type " + node.type);
			BMRegistryInfo info = new BMRegistryInfo();
			info.device = factory.NewDevice(node.name, node.id);
			info.address = new BMAddress(node.localAddress, node.unreliablePort, node.reliablePort);
			info.appID = app;
			int sent = 0;
			foreach(Host h in hosts)
			{
				if(h.info == null || !h.visible || h.info.appID != app) continue;
				h.Call(-1, "deviceConnectRequested", info);
				sent++;
			}
			return sent;
		}

		private void Closed(Host host, string why)
		{
			Console.WriteLine("[Registry] socket connection ended (" + why + ")" + (host.info != null ? ": removed " + Describe(host.info) : ""));
			lock(sync) hosts.Remove(host);
		}

		private static string Describe(object value)
		{
			BMRegistryInfo info = value as BMRegistryInfo;
			if(info == null) return "" + value;
			string players = info.isHost() ? ", players " + info.currentPlayers + "/" + info.maxPlayers : "";
			return "{" + info.device.GetDeviceType() + " " + info.device.GetDeviceName() + " (" + info.device.GetDeviceId() + ") at " + info.address
				+ ", app " + info.appID + ", slot " + info.slotID + players + "}";
		}

		/// <summary>
		/// One socket connection, from a host.
		/// </summary>
		private class Host : ISocketListener
		{
			private readonly RegistryServer server;
			public readonly ReliableSocket socket;
			public BMRegistryInfo info;
			public bool visible = true;

			public Host(RegistryServer server, ReliableSocket socket)
			{
				this.server = server;
				this.socket = socket;
			}

			public void Call(int id, string method, params object[] parameters)
			{
				Packet packet = new Packet();
				packet.Channel = (int)PacketChannel.REGISTRY;
				packet.PacketType = PacketType.DATA;
				packet.DeviceType = DeviceType.Unity;
				packet.DeviceId = "registry";
				packet.DeviceName = "registry";
				packet.Message = new BMInvoke(id, method, parameters);
				Console.WriteLine("[Registry] to " + (info != null ? info.device.GetDeviceName() : "host") + ": " + method + "(" + string.Join(", ", Array.ConvertAll(parameters, Describe)) + ")");
				socket.SendOnSocket(packet, null);
			}

			public void ProcessPacket(Packet packet)
			{
				server.Invoked(this, packet);
			}

			public void SocketConnected(BMSocket socket, bool connected)
			{
				Console.WriteLine("[Registry] handshake passed");
			}

			public void SocketFailed(BMSocketException e)
			{
				server.Closed(this, e.Message);
			}

			public void Close()
			{
				socket.Dispose();
			}
		}
	}
}
