using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;
using ObtaNo.Utility;
using Registry;
using UnityEngine;
using Xunit;
using static Steps;

// Registry discovery (web and socket) and app verification against the registry stand-in (issue 6).
public class RegistryTests : IDisposable
{
	/// <summary>
	/// The registry's web page. Tests add, remove, list or connect phones through its query string.
	/// </summary>
	private const string WEB = "http://127.0.0.1:8080/bmregistry/BMRegistry";
	/// <summary>
	/// One phone entry. Its reliablePort of 9053 is later checked on the stored device.
	/// </summary>
	private const string PHONE = "type=0&id=p1&name=Phone&localAddress=127.0.0.1&unreliablePort=9052&reliablePort=9053";

	/// <summary>
	/// The second port is the socket one, matching RegistryServiceAddress as set in the
	/// constructor.
	/// </summary>
	private readonly RegistryServer registry = new RegistryServer(8080, 8088);
	/// <summary>
	/// Field initializers run before the constructor body, so these fields hold the values from
	/// before this test changed them.
	/// </summary>
	private readonly string uid = SettingsManager.UID;
	private readonly string hostURL = UnityWebDiscoveryService.HostURL;
	private readonly BMAddress registryAddress = SocketDiscoveryService.RegistryServiceAddress;
	// A second host next to the one BMConnection makes.
	private SocketDiscoveryService second;
	private Phone phone;

	public RegistryTests()
	{
		Engine.Reset();
		// The UID matches the app=app1 used in every registry query below.
		SettingsManager.UID = "app1";
		SettingsManager.RegistryURL = "127.0.0.1";
		SocketDiscoveryService.RegistryServiceAddress = new BMAddress("127.0.0.1", 8088, 8088);
		registry.Start();
	}

	public void Dispose()
	{
		if(second != null) second.Dispose();
		if(phone != null) phone.Quit();
		Engine.Reset();
		registry.Stop();
		SettingsManager.UID = uid;
		UnityWebDiscoveryService.HostURL = hostURL;
		SocketDiscoveryService.RegistryServiceAddress = registryAddress;
		SettingsManager.DISCOVERY = DiscoveryKind.UDP;
		// slotId is static and shared by every socket host, so it is written back for the next
		// test.
		SocketDiscoveryService.slotId = 1;
		ObtaNoAuthenticationModule.instance = null;
		((DeviceStore)DeviceStore.GetInstance()).Clear();
	}

	/// <summary>The host as the program makes it: BMConnection on the web registry.</summary>
	private static UnityWebDiscoveryService WebHost()
	{
		// The kind is set before the component is added. GetComponent then finds the
		// UnityWebDiscoveryService that BMConnection put on the same object.
		SettingsManager.DISCOVERY = DiscoveryKind.Web;
		return new GameObject("BMConnection").AddComponent<BMConnection>().GetComponent<UnityWebDiscoveryService>();
	}

	/// <summary>The host as the program makes it: BMConnection on the socket registry.</summary>
	private static void Host()
	{
		SettingsManager.DISCOVERY = DiscoveryKind.Socket;
		new GameObject("BMConnection").AddComponent<BMConnection>();
	}

	private static bool Found(string id)
	{
		BMDevice device = DeviceStore.GetInstance().GetDevice(id);
		// A device counts as found only when it is stored and given a connection, which
		// BMConnection does after DeviceAdded.
		return device != null && device.GetConnection() != null;
	}

	private static string Get(string query)
	{
		using(HttpClient client = new HttpClient())
			return client.GetStringAsync(WEB + "?" + query).Result;
	}

	[Fact]
	public void WebPollMakesAListedPhoneAvailableAndAnEmptyListGivesAnEmptyEvent()
	{
		Get("action=add&app=app1&" + PHONE);
		UnityWebDiscoveryService service = WebHost();
		List<List<BMDevice>> found = new List<List<BMDevice>>();
		// Every poll's list is recorded, including empty ones.
		service.DiscoveryComplete += found.Add;

		StepUntil(() => found.Count == 1);
		iPhone phone = Assert.IsType<iPhone>(Assert.Single(found[0]));
		Assert.Equal("p1", phone.GetDeviceId());
		Assert.Equal("Phone", phone.GetDeviceName());
		Assert.Equal(ConnectionState.AVAILABLE, phone.GetConnectionState());
		// The reliable port comes from the registry entry's reliablePort.
		Assert.Equal(9053, phone.GetAddress().reliablePort);
		// BMConnection stores it and gives it its connection.
		Assert.Same(phone, DeviceStore.GetInstance().GetDevice("p1"));
		Assert.NotNull(phone.GetConnection());

		// Gone from the list: the next poll, a check period later, gives an empty event.
		Get("action=remove&app=app1&id=p1");
		// Stepping a full check period makes the next poll due.
		Engine.Step(UnityWebDiscoveryService.CheckUpdateDuration);
		StepUntil(() => found.Count == 2);
		Assert.Empty(found[1]);
	}

	[Fact]
	public void AKilledDeviceIsRemovedFromTheWebRegistry()
	{
		Get("action=add&app=app1&" + PHONE);
		UnityWebDiscoveryService service = WebHost();
		StepUntil(() => DeviceStore.GetInstance().ContainsDevice("p1"));

		// KillDevice removes the device from the store at once, while the registry entry goes only
		// later.
		service.KillDevice(DeviceStore.GetInstance().GetDevice("p1"));
		Assert.False(DeviceStore.GetInstance().ContainsDevice("p1"));
		StepUntil(() => Get("action=list&app=app1") == "[]");
	}

	[Fact]
	public void WebGetDevicesOperationLeavesOutType5()
	{
		// An Android entry of type=1 and an entry of type 5, which the operation must leave out.
		Get("action=add&app=app1&type=1&id=a1&name=Droid&localAddress=127.0.0.1&unreliablePort=9054&reliablePort=9055");
		Get("action=add&app=app1&type=5&id=pc&name=PC&localAddress=127.0.0.1&unreliablePort=9056&reliablePort=9057");
		List<BMDevice> found = null;
		Action<string> discover = url =>
		{
			WebGetDevicesOperation operation = new WebGetDevicesOperation(url);
			// No engine steps happen here, so a wait handle with a five-second limit catches the
			// completion event.
			using(ManualResetEventSlim done = new ManualResetEventSlim())
			{
				operation.DiscoveryComplete += list => { found = list; done.Set(); };
				operation.Execute();
				Assert.True(done.Wait(5000));
			}
		};
		discover(WEB);
		Android droid = Assert.IsType<Android>(Assert.Single(found));
		Assert.Equal("a1", droid.GetDeviceId());
		Assert.Equal(ConnectionState.AVAILABLE, droid.GetConnectionState());

		// A page the registry does not have completes the discovery with no list.
		discover("http://127.0.0.1:8080/bmregistry/none");
		// found is replaced by null rather than keeping the first call's list.
		Assert.Null(found);
	}

	[Fact]
	public void VerificationIsRefusedWithThePagesMessage()
	{
		ObtaNoAuthenticationModule module = new GameObject("auth").AddComponent<ObtaNoAuthenticationModule>();
		// The registry refuses app1, and the error carries the server's REFUSAL text.
		module.appID = "app1";
		string error = null;
		bool completed = false;
		module.AuthenticationErrorEvent += message => error = message;
		module.AuthenticationCompleteEvent += verified => completed = true;

		StepUntil(() => error != null);
		Assert.Equal(RegistryServer.REFUSAL, error);
		Assert.False(module.IsAppVerified);
		// A refusal raises only the error event, never the complete event.
		Assert.False(completed);
	}

	[Fact]
	public void HostRegistersWithSlotAndPlayerCountsAndTakesTheSlotItIsGiven()
	{
		// Starting from slot 0 lets the wait below see the registry's answer set it to 1.
		SocketDiscoveryService.slotId = 0;
		Host();

		StepUntil(() => SocketDiscoveryService.slotId == 1);
		BMRegistryInfo info = Assert.Single(registry.Hosts());
		Assert.Equal(DeviceManager.GetInstance().LocalDevice.GetDeviceId(), info.device.GetDeviceId());
		Assert.Equal("app1", info.appID);
		Assert.Equal(1, info.slotID);
		Assert.Equal(0, info.currentPlayers);
		// Registration reports no players yet and a maximum of 2.
		Assert.Equal(2, info.maxPlayers);
	}

	[Fact]
	public void UpdateAndRemoveReachTheRegistry()
	{
		SocketDiscoveryService.slotId = 0;
		Host();
		StepUntil(() => SocketDiscoveryService.slotId == 1);
		// A second host in this process with its own device id. It shares the static slotId, which
		// the wait below reads.
		second = new SocketDiscoveryService(new UnityDevice("Second", "h2"));
		second.StartDiscovery();
		// The app's slot 1 is taken, so the registry gives this host slot 2.
		StepUntil(() => SocketDiscoveryService.slotId == 2);

		// After one device is added to ControllerDevices, update reports 1 player. The list is
		// cleared again so no later step sees the device.
		BMConnection.ControllerDevices.Add(new iPhone("Phone", "p1"));
		second.update();
		StepUntil(() => registry.Hosts().Exists(h => h.device.GetDeviceId() == "h2" && h.slotID == 2 && h.currentPlayers == 1));
		BMConnection.ControllerDevices.Clear();

		second.remove();
		// remove takes the second host off, leaving only the first.
		StepUntil(() => registry.Hosts().Count == 1);
	}

	[Fact]
	public void APhonesConnectRequestAddsItAvailableAndLeavesAConnectedOneAlone()
	{
		Host();
		StepUntil(() => registry.Hosts().Count == 1);
		// A connect request sent to the web page reaches the host that registered over the socket.
		Get("action=connect&app=app1&" + PHONE);
		// BMConnection hears DeviceAdded and gives the device its connection.
		StepUntil(() => Found("p1"));
		iPhone phone = Assert.IsType<iPhone>(DeviceStore.GetInstance().GetDevice("p1"));
		INetConnection connection = phone.GetConnection();
		Assert.Equal(ConnectionState.AVAILABLE, phone.GetConnectionState());
		Assert.Equal(9053, phone.GetAddress().reliablePort);

		// Asked again while only available: the stored device keeps its address and its connection.
		Get("action=connect&app=app1&" + PHONE.Replace("9053", "9063"));
		// Waiting for a1 is the sign that the host has handled the p1 request sent before it.
		Get("action=connect&app=app1&type=1&id=a1&name=Droid&localAddress=127.0.0.1&unreliablePort=9054&reliablePort=9055");
		StepUntil(() => Found("a1"));
		Assert.Same(phone, DeviceStore.GetInstance().GetDevice("p1"));
		Assert.Equal(9053, phone.GetAddress().reliablePort);
		Assert.Same(connection, phone.GetConnection());

		// Asked again once connected: nothing changes.
		phone.UpdateConnectionState(ConnectionState.CONNECTED);
		Get("action=connect&app=app1&" + PHONE);
		Get("action=connect&app=app1&type=1&id=a2&name=Droid&localAddress=127.0.0.1&unreliablePort=9058&reliablePort=9059");
		StepUntil(() => Found("a2"));
		Assert.Same(phone, DeviceStore.GetInstance().GetDevice("p1"));
		Assert.Equal(ConnectionState.CONNECTED, phone.GetConnectionState());
	}

	[Fact]
	public void TheRegistrySocketIsRebuiltAfterStopAndStartDiscovery()
	{
		Host();
		second = new SocketDiscoveryService(new UnityDevice("Second", "h2"));
		second.StartDiscovery();
		StepUntil(() => registry.Hosts().Count == 2);

		// StopDiscovery takes the host off the registry, and StartDiscovery registers it again on
		// a new socket.
		second.StopDiscovery();
		StepUntil(() => registry.Hosts().Count == 1);
		second.StartDiscovery();
		StepUntil(() => registry.Hosts().Count == 2);
	}

	[Fact]
	public void APhoneFromTheSocketRegistryHasItsTouchesRead()
	{
		Host();
		StepUntil(() => registry.Hosts().Count == 1);
		Get("action=connect&app=app1&" + PHONE);
		StepUntil(() => Found("p1"));
		// A device from the socket registry is a TouchDevice that starts with no touches.
		Assert.Equal(0, ((TouchDevice)DeviceStore.GetInstance().GetDevice("p1")).touchCount);
	}

	[Theory]
	[InlineData("socket")]
	[InlineData("web")]
	public void ARegistryPhonesTouchesAndTiltReachItsDevice(string kind)
	{
		// The phone's name is "Phone" and its id is "p1", and it uses the registry's app id.
		phone = new Phone("127.0.0.1", SettingsManager.UNRELIABLE_PORT, "Phone", "p1", DeviceType.iPhone, "app1", 480, 320);
		phone.Start();
		// On the web, the phone registers first and the host finds it on its first poll. On the
		// socket, the host must be registered before the phone's connect can reach it.
		if(kind == "web")
		{
			phone.Register("127.0.0.1:8080", kind);
			WebHost();
		}
		else
		{
			Host();
			StepUntil(() => registry.Hosts().Count == 1);
			phone.Register("127.0.0.1:8080", kind);
		}
		StepUntil(() => Found("p1"));
		TouchDevice device = (TouchDevice)DeviceStore.GetInstance().GetDevice("p1");
		BMConnection.getInstance().ConnectDevice(device);
		// Both sides must report the connection before any input is sent.
		StepUntil(() => phone.Connected && BMConnection.ControllerDevices.Contains(device));

		phone.Touch(10, 20, 1);
		phone.Tilt(1, 2, 3);
		StepUntil(() => device.touchCount == 1 && device.acceleration.z == 3);
	}

	[Fact]
	public void AnAvailableWebPhoneNoLongerListedLeavesThePanelAndAConnectedOneStays()
	{
		// A fresh static list, so only labels made in this test are counted.
		DeviceLabel.deviceList = new List<DeviceLabel>();
		Get("action=add&app=app1&" + PHONE);
		Get("action=add&app=app1&type=1&id=a1&name=Droid&localAddress=127.0.0.1&unreliablePort=9054&reliablePort=9055");
		WebHost();
		StepUntil(() => DeviceLabel.deviceList.Count == 2);
		BMDevice connected = DeviceStore.GetInstance().GetDevice("p1");
		// Marked CONNECTED by hand, without any handshake.
		connected.UpdateConnectionState(ConnectionState.CONNECTED);

		Get("action=remove&app=app1&id=p1");
		Get("action=remove&app=app1&id=a1");
		// After one check period's poll, the unlisted AVAILABLE device leaves both the panel and
		// the store, while the CONNECTED one stays.
		Engine.Step(UnityWebDiscoveryService.CheckUpdateDuration);
		StepUntil(() => DeviceLabel.deviceList.Count == 1);
		Assert.Same(connected, DeviceLabel.deviceList[0].device);
		Assert.False(DeviceStore.GetInstance().ContainsDevice("a1"));
		Assert.Same(connected, DeviceStore.GetInstance().GetDevice("p1"));
	}
}
