/*
 * Tests the host side of discovery, the connection handshake and the message traffic, using Phone
 * objects running in this process on the loopback address. Connect makes one BMConnection the
 * first time a test calls it and logs each device state change as "id STATE" in states. It then
 * starts a phone and waits until the handshake ends in a state the log shows. The tests drive the
 * phone with touches, tilt, named calls or silence, and step the engine until the host reflects it
 * or the phone prints the host's call. Ports and timer periods are static settings that the
 * constructor shortens and Dispose writes back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;
using ObtaNo.Util;
using Xunit;
using static Steps;

/// <summary>
/// The host (BMConnection in a scene stepped by Engine.Step) with in-process phone stand-ins on
/// 127.0.0.1.
/// </summary>
public class NetworkTests : IDisposable
{
	/// <summary>
	/// Gets OnPowerShot once it is made a message handler's client. shots keeps each state it is
	/// passed.
	/// </summary>
	public class Client
	{
		public List<string> shots = new List<string>();
		public void OnPowerShot(string state) { shots.Add(state); }
	}

	private readonly List<Phone> phones = new List<Phone>();
	private readonly List<string> states = new List<string>();
	private BMConnection bm;

	public NetworkTests()
	{
		Engine.Reset();
		// A free loopback port chosen by the OS, so the host does not bind a port already in use.
		using (UdpClient free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			SettingsManager.UNRELIABLE_PORT = ((IPEndPoint)free.Client.LocalEndPoint).Port;
		SettingsManager.PING_TIMER_FREQ = 50;
		// Short ping and alive periods keep the waits below short. Dispose restores the longer
		// values.
		SettingsManager.ALIVE_TIMER_FREQ = 100;
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (Phone phone in phones) phone.Quit();
		((DeviceStore)DeviceStore.GetInstance()).Dispose();
		SettingsManager.UNRELIABLE_PORT = 9050;
		SettingsManager.PING_TIMER_FREQ = 1000;
		SettingsManager.ALIVE_TIMER_FREQ = 1000;
		SettingsManager.MAX_KEEPALIVE_TIMER = 5000;
		SettingsManager.SetRequiredVersion(new Version(1, 0, 0));
	}

	private Phone StartPhone(string id, string uid)
	{
		Phone phone = new Phone("127.0.0.1", SettingsManager.UNRELIABLE_PORT, id, id, DeviceType.iPhone, uid, 480, 320);
		phones.Add(phone);
		phone.Start();
		return phone;
	}

	/// <summary>
	/// The host, and a phone it found and asked to connect.
	/// </summary>
	private TouchDevice Connect(string id, out Phone phone)
	{
		// The host is made on the first Connect of a test and then reused, so a second phone joins
		// the same BMConnection and the same states log.
		if (bm == null)
		{
			bm = new GameObject("BM").AddComponent<BMConnection>();
			bm.DeviceStateChange += (connection, d, from, to) => states.Add(d.GetDeviceId() + " " + to);
		}
		phone = StartPhone(id, SettingsManager.UID);
		StepUntil(() => DeviceStore.GetInstance().GetDevice(id) != null && DeviceStore.GetInstance().GetDevice(id).GetConnection() != null);
		TouchDevice device = (TouchDevice)DeviceStore.GetInstance().GetDevice(id);
		bm.ConnectDevice(device);
		// Ends once the handshake has left CONNECTING and the log holds the final state. This
		// makes it return for a refused phone as well as a connected one.
		StepUntil(() => device.GetConnectionState() != ConnectionState.CONNECTING && states.Contains(id + " " + device.GetConnectionState()));
		return device;
	}

	[Fact]
	public void APingingPhoneIsAddedOnceAndAnotherAppsPingIsIgnored()
	{
		// A discovery service on its own, without BMConnection, so the loop below pumps
		// BMMessengerService itself.
		AbstractDiscoveryService discovery = new UDPDiscoveryService(SettingsManager.UNRELIABLE_PORT, 0);
		int added = 0;
		discovery.DeviceAdded += device => added++;
		discovery.StartDiscovery();
		try
		{
			StartPhone("p1", SettingsManager.UID);
			StartPhone("p2", "another-app");
			// Until p1 is added, then a few more pings of both.
			DateTime end = DateTime.Now.AddSeconds(5);
			while (DateTime.Now < end)
			{
				BMMessengerService.getInstance().ProcessMessages();
				// Once p1 is added, the deadline shrinks to 300 ms from now, and only once, since
				// a shorter end fails the check: an add at 1.0 s gives an end at 1.3 s.
				if (added > 0 && end > DateTime.Now.AddMilliseconds(300)) end = DateTime.Now.AddMilliseconds(300);
				Thread.Sleep(10);
			}
			Assert.Equal(1, added);
			Assert.Equal(ConnectionState.AVAILABLE, DeviceStore.GetInstance().GetDevice("p1").GetConnectionState());
			// p2 pings with another app's UID, so it never reaches the store.
			Assert.Null(DeviceStore.GetInstance().GetDevice("p2"));
		}
		finally
		{
			discovery.Dispose();
		}
	}

	[Fact]
	public void ConnectingGoesThroughTheHandshakeToConnected()
	{
		Phone phone;
		TouchDevice device = Connect("p1", out phone);
		// The log holds exactly these two transitions, in this order.
		Assert.Equal(new[] { "p1 CONNECTING", "p1 CONNECTED" }, states);
		Assert.Equal(new BMDevice[] { device }, BMConnection.ControllerDevices);
		Assert.True(phone.Connected);
	}

	[Fact]
	public void AnOldPhoneAppIsRefused()
	{
		SettingsManager.SetRequiredVersion(new Version(9, 0, 0));
		Phone phone;
		TouchDevice device = Connect("p1", out phone);
		Assert.Equal(new[] { "p1 CONNECTING", "p1 DISCONNECTED" }, states);
		Assert.Empty(BMConnection.ControllerDevices);
		// The refused device object is no longer the one stored under p1.
		Assert.NotSame(device, DeviceStore.GetInstance().GetDevice("p1"));
	}

	[Fact]
	public void TouchesAndTiltReachTheDeviceOnTheMainLoopAndCallsReachThePhone()
	{
		Phone phone;
		TouchDevice device = Connect("p1", out phone);
		phone.Touch(10, 20, 1);
		phone.Tilt(1, 2, 3);
		// Input waits for the main loop: with no stepping, the device still shows no touch after
		// 200 ms.
		Thread.Sleep(200);
		Assert.Equal(0, device.touchCount);
		StepUntil(() => device.touchCount == 1 && device.acceleration.z == 3);
		Assert.Equal(20f, device.touches[0].position.y);
		// The phase is the number passed as Touch's third argument.
		Assert.Equal(1, (int)device.touches[0].phase);

		bm.SetControlMode(device, ControlMode.MenuControls, "menu");
		bm.SetTouchInterval(device, 0.5f);
		// The phone prints each call it receives. MenuControls shows there as mode 2.
		StepUntil(() => Printed(phone, "call setControlMode(2, menu)") && Printed(phone, "call setTouchInterval(0.5)"));
	}

	[Fact]
	public void ThePhonesStatusCallsReachTheGameAndTheOverrideMakesTheGameTheClient()
	{
		Phone phone;
		TouchDevice device = Connect("p1", out phone);
		List<string> statuses = new List<string>();
		Client client = new Client();
		bm.BMStatusChange += (status, d) =>
		{
			statuses.Add(status + " " + d.GetDeviceId());
			// Making the test's Client the handler's client routes the later OnPowerShot call to
			// Client.OnPowerShot.
			if (status == BMStatusEvent.CONFIGURATION_OVERRIDE) d.MessageHandler.Client = client;
		};
		phone.Call("bmPause");
		phone.Call("RequestData");
		phone.Call("onControlSchemeParsed");
		phone.Call("OnPowerShot", "up");
		phone.Call("GetPortalId");
		// The answer to the last call is awaited as the sign that the earlier calls have been
		// handled too.
		StepUntil(() => Printed(phone, "answer GetPortalId: " + SocketDiscoveryService.slotId));
		Assert.Equal(new[] { "LOSS_OF_FOCUS p1", "FOCUS_REGAIN p1", "CONFIGURATION_OVERRIDE p1" }, statuses);
		Assert.Equal(new[] { "up" }, client.shots);

		phone.Call("onKillEvent");
		StepUntil(() => states.Contains("p1 DISCONNECTED"));
		// onKillEvent adds APPLICATION_SUSPENDED as the fourth status, and the device ends
		// DISCONNECTED.
		Assert.Equal("APPLICATION_SUSPENDED p1", statuses[3]);
	}

	[Fact]
	public void ASilentPhoneIsKilledAndReportedDisconnected()
	{
		// A 300 ms keep-alive limit lets the silent phone time out within the wait.
		SettingsManager.MAX_KEEPALIVE_TIMER = 300;
		Phone phone;
		TouchDevice device = Connect("p1", out phone);
		phone.Silent();
		StepUntil(() => states.Contains("p1 DISCONNECTED"));
		Assert.Empty(BMConnection.ControllerDevices);
		// A timed-out device leaves the store as well as ControllerDevices.
		Assert.Null(DeviceStore.GetInstance().GetDevice("p1"));
	}

	[Fact]
	public void TwoPhonesAtOnceEachGetTheirOwnTraffic()
	{
		Phone phone1, phone2;
		TouchDevice device1 = Connect("p1", out phone1);
		TouchDevice device2 = Connect("p2", out phone2);
		Assert.Equal(2, BMConnection.ControllerDevices.Count);

		phone2.Touch(5, 6, 0);
		bm.SetControlMode(device1, ControlMode.MONKEY_PAD, "");
		// One wait covers both directions: phone2's touch reaching device2, and the host's call
		// reaching phone1.
		StepUntil(() => device2.touchCount == 1 && Printed(phone1, "call setControlMode(1, )"));
		Assert.Equal(0, device1.touchCount);
		// Neither the touch nor the mode call crosses over to the other phone.
		Assert.False(Printed(phone2, "call setControlMode(1, )"));
	}
}
