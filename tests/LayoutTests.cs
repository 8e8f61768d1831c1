/*
 * Tests the layout a connected phone receives and the devices panel, using real host components
 * stepped frame by frame through Engine.Step and Phone objects running in this process on the
 * loopback address. Each test builds one GameObject that carries BMControlScheme,
 * BMDevicesAvailable and BMConnection. Found starts a phone and waits until the host stores it
 * with a connection. Received waits for the n-th layout message the phone logged and parses it.
 * Click turns a drawn GUI line into a mouse press. Settings and the DeviceStore singleton are
 * static and shared, so the constructor sets them and Dispose writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ObtaNo.Devices;
using ObtaNo.Utility;
using UnityEngine;
using Xunit;
using static Steps;

/// <summary>
/// Issue 5: the controller layout sent to the phone, and the devices panel. The host is the SDK's
/// objects in a scene stepped by Engine.Step; the phones are in-process phone stand-ins on 127.0.0.1.
/// </summary>
public class LayoutTests : IDisposable
{
	/// <summary>
	/// Every phone Found starts, kept so Dispose can quit each one.
	/// </summary>
	private readonly List<Phone> phones = new List<Phone>();
	private BMConnection bm;
	private BMControlScheme scheme;
	private BMDevicesAvailable panel;

	public LayoutTests()
	{
		Engine.Reset();
		// Binding a UDP socket to port 0 makes the OS pick a free port. The socket closes at once,
		// and the host then listens on that number rather than on a fixed port that may be taken.
		using (UdpClient free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			SettingsManager.UNRELIABLE_PORT = ((IPEndPoint)free.Client.LocalEndPoint).Port;
		SettingsManager.PING_TIMER_FREQ = 50;
		DeviceLabel.selectedID = "";
		GameObject go = new GameObject("ObtaNo");
		// Inactive until the panel's textures are set, as a scene has them before Awake.
		go.SetActive(false);
		scheme = go.AddComponent<BMControlScheme>();
		panel = go.AddComponent<BMDevicesAvailable>();
		panel.connectButton = new Texture2D("connect");
		panel.cancelButton = new Texture2D("cancel");
		panel.disconnectButton = new Texture2D("disconnect");
		panel.closeButton = new Texture2D("close");
		// Components added to an inactive object get their Awake only on activation, so the
		// scheme, the panel with its textures and BMConnection are all in place before any of them
		// wakes.
		bm = go.AddComponent<BMConnection>();
		go.SetActive(true);
	}

	public void Dispose()
	{
		// The statics below are written back to fixed values because the next test reads them at
		// construction.
		Engine.Reset();
		foreach (Phone phone in phones) phone.Quit();
		((DeviceStore)DeviceStore.GetInstance()).Dispose();
		SettingsManager.UNRELIABLE_PORT = 9050;
		SettingsManager.PING_TIMER_FREQ = 1000;
		SettingsManager.SetRequiredVersion(new Version(1, 0, 0));
	}

	/// <summary>A phone of that screen size, once the host has found it.</summary>
	private TouchDevice Found(string id, short width, short height, out Phone phone)
	{
		// The id doubles as the phone's name. The host's own UID is used, because a phone pinging
		// with another UID is never added to the store.
		phone = new Phone("127.0.0.1", SettingsManager.UNRELIABLE_PORT, id, id, DeviceType.iPhone, SettingsManager.UID, width, height);
		phones.Add(phone);
		phone.Start();
		// Being stored is not enough. The wait goes on until the host has also attached a
		// connection to the device.
		StepUntil(() => DeviceStore.GetInstance().GetDevice(id) != null && DeviceStore.GetInstance().GetDevice(id).GetConnection() != null);
		return (TouchDevice)DeviceStore.GetInstance().GetDevice(id);
	}

	/// <summary>The n-th byte set the phone received, as XML.</summary>
	private static XElement Received(Phone phone, int n)
	{
		// Read under the lock on phone.Lines, since another thread may append to it. Only lines
		// starting with "bytes layout" count.
		Func<List<string>> sets = () => { lock (phone.Lines) return phone.Lines.Where(l => l.StartsWith("bytes layout")).ToList(); };
		StepUntil(() => sets().Count >= n);
		// n is 1-based: Received(phone, 2) waits for two layout lines and takes the one at index
		// 1.
		string line = sets()[n - 1];
		// The XML is everything after the first ": " in the line. A leading byte-order-mark
		// character is trimmed before parsing.
		return XDocument.Parse(line.Substring(line.IndexOf(": ") + 2).TrimStart('\uFEFF')).Root;
	}

	/// <summary>Clicks the middle of the last item drawn whose line ends with the text.</summary>
	private static void Click(string text)
	{
		// The last match wins, so the latest drawn item with that label is used. The leading space
		// keeps "A" from matching a label ending in "BA".
		string line = GUI.Drawn.Last(l => l.EndsWith(" " + text));
		Match m = Regex.Match(line, @"x:(-?\d+), y:(-?\d+), w:(\d+), h:(\d+)");
		// This is the centre of the rectangle: for x:10, y:20, w:100, h:30 the click lands at (60,
		// 35).
		float x = float.Parse(m.Groups[1].Value) + float.Parse(m.Groups[3].Value) / 2;
		float y = float.Parse(m.Groups[2].Value) + float.Parse(m.Groups[4].Value) / 2;
		// GUI rectangles count y from the top, while Input.mousePosition counts from the bottom,
		// so y is flipped against Screen.height.
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		Input.Press("mouse0");
		// Ten frames of 0.02 s are stepped so the press is handled before the caller reads
		// GUI.Drawn again.
		for (int i = 0; i < 10; i++) Engine.Step(0.02f);
	}

	[Fact]
	public void ConnectingPhoneGetsItsLayoutAndTheFullXml()
	{
		List<string> created = new List<string>();
		// Records each device the scheme makes a layout for, so the assertion can check that this
		// happened exactly once, for p1.
		scheme.OnDeviceLayoutCreated += (d, l) => created.Add(d.GetDeviceId());
		Phone phone;
		TouchDevice device = Found("p1", 480, 320, out phone);
		bm.ConnectDevice(device);

		XElement root = Received(phone, 1);
		Assert.Equal(new[] { "p1" }, created);
		Assert.NotNull(scheme.GetLayoutForDevice(device));
		// The first message carries root attributes, compared in document order as one joined
		// string.
		Assert.Equal("0.1 landscape yes yes 480 320", string.Join(" ", root.Attributes().Select(a => a.Value)));
		byte[] png = Convert.FromBase64String(root.Element("Resources").Element("Resource").Element("data").Value);
		// The first resource's data is base64. Only its first four bytes are compared with a fixed
		// prefix.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		Assert.Equal(new[] { "up:0", "down:1" }, root.Element("Layout").Element("DisplayObject").Elements("Asset")
			.Select(a => a.Attribute("name").Value + ":" + a.Attribute("resourceRef").Value));

		bm.DisconnectDevice(device);
		StepUntil(() => !BMConnection.ControllerDevices.Contains(device));
		// After the disconnect the scheme no longer holds the device's layout, so the lookup
		// throws instead of returning null.
		Assert.Throws<KeyNotFoundException>(() => scheme.GetLayoutForDevice(device));
	}

	[Fact]
	public void ChangedLayoutIsSentWithOnlyTheLayout()
	{
		Phone phone;
		TouchDevice device = Found("p1", 480, 320, out phone);
		bm.ConnectDevice(device);
		Received(phone, 1);

		// Changing the stored layout in place is what UpdateLayout then sends.
		scheme.GetLayoutForDevice(device).DisplayObjects[0].hidden = true;
		bm.UpdateLayout(device);

		XElement root = Received(phone, 2);
		// An update has no root attributes and no Resources, only the Layout element.
		Assert.Empty(root.Attributes());
		Assert.Equal(new[] { "Layout" }, root.Elements().Select(e => e.Name.LocalName));
		Assert.Equal("yes", root.Element("Layout").Element("DisplayObject").Attribute("hidden").Value);
	}

	[Fact]
	public void LargePhoneGetsTheFirstResolution()
	{
		BMResolution small = new BMResolution("Default (480 x 320)", new BMVector2Int(480, 320));
		small.displayObjects.Add(new BMDisplayObject { type = BMDisplayObjectType.text, text = "Go" });
		// The scheme's resolutions are replaced by this single entry, so it is the only candidate
		// for a phone of any size.
		scheme.resolutions = new List<BMResolution> { small };
		Phone phone;
		bm.ConnectDevice(Found("p1", 1024, 768, out phone));

		XElement root = Received(phone, 1);
		Assert.Equal("480 320", root.Attribute("width").Value + " " + root.Attribute("height").Value);
		Assert.Equal("Go", root.Element("Layout").Element("DisplayObject").Attribute("text").Value);
	}

	[Fact]
	public void PanelListsPhonesConnectsUpToTheLimitAndCloses()
	{
		// A limit of one device, which the panel reports as "0 of 1" and "1 of 1".
		bm.devicesAllowed = 1;
		Phone phoneA, phoneB;
		TouchDevice a = Found("A", 480, 320, out phoneA);
		TouchDevice b = Found("B", 480, 320, out phoneB);
		// The panel draws each found phone by its name, and both must be listed before clicking.
		StepUntil(() => GUI.Drawn.Any(l => l.EndsWith(" 0 of 1 devices connected")) && GUI.Drawn.Any(l => l.EndsWith(" B")));
		Assert.Contains(GUI.Drawn, l => l.EndsWith(" A"));

		Click("A");
		Click("connect");
		// Right after the click the handshake may still be running, so either state passes.
		Assert.Contains(a.GetConnectionState(), new[] { ConnectionState.CONNECTING, ConnectionState.CONNECTED });
		Assert.Contains(GUI.Drawn, l => l.EndsWith(" 1 of 1 devices connected"));

		Click("B");
		Click("connect");
		// With the limit already reached, the connect click leaves B AVAILABLE.
		Assert.Equal(ConnectionState.AVAILABLE, b.GetConnectionState());

		StepUntil(() => a.GetConnectionState() == ConnectionState.CONNECTED);
		Click("A");
		Click("disconnect");
		StepUntil(() => a.GetConnectionState() == ConnectionState.DISCONNECTED && GUI.Drawn.Any(l => l.EndsWith(" 0 of 1 devices connected")));

		Click("close");
		// Twenty frames are stepped before checking that the panel is hidden and nothing is drawn.
		for (int i = 0; i < 20; i++) Engine.Step(0.02f);
		Assert.False(panel.showing);
		Assert.Empty(GUI.Drawn);
	}

	[Fact]
	public void AVersionRefusalShowsOnThePanel()
	{
		// Requiring version 9.0.0 makes the handshake refuse the phone's app.
		SettingsManager.SetRequiredVersion(new Version(9, 0, 0));
		Phone phone;
		bm.ConnectDevice(Found("p1", 480, 320, out phone));
		// The phone stand-in runs in this process, so its own refusal of the host may be the one shown.
		StepUntil(() => GUI.Drawn.Any(l => l.StartsWith("box ") && (l.EndsWith(" You must update your iPhone App to play this game.") || l.EndsWith(" Old Game Version Detected. Contact Game Developer."))));
	}
}
