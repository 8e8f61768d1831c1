/*
 * Checks four parts that run without a match: the preferences store, the control scheme's XML for
 * a device, the device store and the queued message service. Most facts start and end with
 * Engine.Reset so objects and saved values from one fact do not reach the next. The preferences
 * fact calls Init more than once to act out separate launches against the same saved values. The
 * device fact clears the shared store in finally. The message fact shows that handling happens
 * only inside ProcessMessages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObtaNo.Devices;
using ObtaNo.IO;
using ObtaNo.Util;
using UnityEngine;
using Xunit;

// Jobs that run on the first commit's code once it builds (issue 2).
public class FirstJobsTests
{
	[Fact]
	public void PrefManagerSeedsDefaultsOnceAndKeepsCpuRecordPerDifficulty()
	{
		// Reset first so saved prefs left by another fact cannot hide the first-run defaults
		// checked below.
		Engine.Reset();
		// Adding the component is enough to seed the defaults; the asserts read them through the
		// static properties without calling Init.
		new GameObject("prefs").AddComponent<PrefManager>();

		Assert.Equal(Constants.DIFF_MEDIUM, PrefManager.Difficulty);
		Assert.Equal(5, PrefManager.MatchLength);
		Assert.Equal(1, PrefManager.SoundOn);
		Assert.Equal(1, PrefManager.ModifiersOn);
		Assert.Equal(1, PrefManager.EffectsOn);
		Assert.Equal(1, PrefManager.ControlsAreMouse);
		Assert.Equal(0, PrefManager.PowerShotMessageShown);
		// A zero sum means no difficulty starts with a stored win or loss.
		Assert.Equal(0, PrefManager.GetTotalCPUWins() + PrefManager.GetTotalCPULosses());

		// As GameManager records a won and a lost match on the chosen difficulty.
		PrefManager.SetCPUWins(PrefManager.Difficulty, PrefManager.GetCPUWins(PrefManager.Difficulty) + 1);
		// Switching difficulty between the calls puts the win on medium and both losses on insane,
		// so the totals below show that counts add across difficulties while each keeps its own.
		PrefManager.Difficulty = Constants.DIFF_INSANE;
		PrefManager.SetCPULosses(PrefManager.Difficulty, PrefManager.GetCPULosses(PrefManager.Difficulty) + 1);
		PrefManager.SetCPULosses(PrefManager.Difficulty, PrefManager.GetCPULosses(PrefManager.Difficulty) + 1);
		PrefManager.SoundOn = 0;

		// A later run keeps them and applies the saved sound choice.
		PrefManager.Init();
		// Init here acts as a fresh launch: 1 win on medium and 2 losses on insane come back,
		// giving totals of 1 and 2.
		Assert.Equal(1, PrefManager.GetCPUWins(Constants.DIFF_MEDIUM));
		Assert.Equal(0, PrefManager.GetCPUWins(Constants.DIFF_INSANE));
		Assert.Equal(2, PrefManager.GetCPULosses(Constants.DIFF_INSANE));
		Assert.Equal(0, PrefManager.GetCPULosses(Constants.DIFF_MEDIUM));
		Assert.Equal(1, PrefManager.GetTotalCPUWins());
		Assert.Equal(2, PrefManager.GetTotalCPULosses());
		Assert.Equal(Constants.DIFF_INSANE, PrefManager.Difficulty);
		// The saved SoundOn of 0 is applied on load as a listener volume of 0.
		Assert.Equal(0f, AudioListener.volume);

		// Clearing the prefs makes the next run a first run again.
		PrefManager.ClearAllPrefs();
		// After ClearAllPrefs, Init must seed again: losses back to 0, difficulty back to medium,
		// volume back to 1.
		PrefManager.Init();
		Assert.Equal(0, PrefManager.GetTotalCPULosses());
		Assert.Equal(Constants.DIFF_MEDIUM, PrefManager.Difficulty);
		Assert.Equal(1f, AudioListener.volume);
		Engine.Reset();
	}

	[Fact]
	public void ControlSchemeWritesFullAndUpdateXmlForADevice()
	{
		Engine.Reset();
		BMControlScheme scheme = new GameObject("scheme").AddComponent<BMControlScheme>();
		// The two textures become the default resolution's button images, so the default layout
		// carries exactly two image resources.
		scheme.EnsureDefaultResolution(new Texture2D("up"), new Texture2D("down"));
		iPhone phone = new iPhone("phone", "p1");
		// No 1024 x 768 resolution: the default one is used.
		BMControlLayout layout = scheme.CreateLayoutForDevice(phone, 1024, 768);
		// Creating a layout registers it for that device, so the lookup returns the same instance.
		Assert.Same(layout, scheme.GetLayoutForDevice(phone));

		XElement full = Parse(scheme.GetXmlForDevice(phone));
		Assert.Equal("BMApplicationScheme", full.Name.LocalName);
		Assert.Equal("0.1", (string)full.Attribute("version"));
		Assert.Equal("landscape", (string)full.Attribute("orientation"));
		Assert.Equal("yes", (string)full.Attribute("touchEnabled"));
		Assert.Equal("yes", (string)full.Attribute("accelerometerEnabled"));
		// 480 by 320 come from the default resolution, used because no 1024 by 768 one exists.
		Assert.Equal("480", (string)full.Attribute("width"));
		Assert.Equal("320", (string)full.Attribute("height"));
		Assert.Equal(new[] { "Resources", "Layout" }, full.Elements().Select(e => e.Name.LocalName));

		List<XElement> resources = full.Element("Resources").Elements("Resource").ToList();
		// Resource ids count from 0 in the order the textures were passed: up, then down.
		Assert.Equal(new[] { "0", "1" }, resources.Select(r => (string)r.Attribute("id")));
		foreach (XElement r in resources)
		{
			Assert.Equal("image", (string)r.Attribute("type"));
			// The data element holds base64. Only the first four decoded bytes are compared, not
			// whole images.
			byte[] png = Convert.FromBase64String(r.Element("data").Value);
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		}

		XElement button = full.Element("Layout").Element("DisplayObject");
		Assert.Equal("1", (string)button.Attribute("id"));
		Assert.Equal("button", (string)button.Attribute("type"));
		Assert.Equal("no", (string)button.Attribute("hidden"));
		// A button with no handler writes no functionHandler attribute at all.
		Assert.Null(button.Attribute("functionHandler"));
		Assert.Equal(new[] { "up:0", "down:1" },
			button.Elements("Asset").Select(a => a.Attribute("name").Value + ":" + a.Attribute("resourceRef").Value));

		XElement update = Parse(scheme.GetUpdateXmlForDevice(phone));
		// The update document has no root attributes and no Resources, only a Layout identical to
		// the full one.
		Assert.Empty(update.Attributes());
		Assert.Equal(new[] { "Layout" }, update.Elements().Select(e => e.Name.LocalName));
		Assert.Equal(full.Element("Layout").ToString(), update.Element("Layout").ToString());

		// A device that never had a layout created gets null.
		Assert.Null(scheme.GetUpdateXmlForDevice(new iPhone("other", "p2")));
		Engine.Reset();
	}

	[Fact]
	public void ControlSchemePicksTheMatchingResolution()
	{
		Engine.Reset();
		BMControlScheme scheme = new GameObject("scheme").AddComponent<BMControlScheme>();
		// This resolution matches the 1024 by 768 passed to CreateLayoutForDevice, so it is chosen
		// over the default.
		BMResolution tablet = new BMResolution("tablet", new BMVector2Int(1024, 768));
		tablet.displayObjects.Add(new BMDisplayObject { type = BMDisplayObjectType.text, text = "Go" });
		scheme.resolutions = new List<BMResolution> { tablet };
		scheme.EnsureDefaultResolution(new Texture2D(), new Texture2D());
		iPhone phone = new iPhone("phone", "p1");
		scheme.CreateLayoutForDevice(phone, 1024, 768);

		XElement full = Parse(scheme.GetXmlForDevice(phone));
		Assert.Equal("1024", (string)full.Attribute("width"));
		// A text object uses no images, so Resources is present but empty.
		Assert.Empty(full.Element("Resources").Elements());
		XElement text = full.Element("Layout").Element("DisplayObject");
		Assert.Equal("text", (string)text.Attribute("type"));
		Assert.Equal("Go", (string)text.Attribute("text"));
		// No color was set on the display object, yet the XML carries FFFFFF.
		Assert.Equal("FFFFFF", (string)text.Attribute("color"));
		Assert.Empty(text.Elements());
		Engine.Reset();
	}

	private static XElement Parse(byte[] xml)
	{
		return XDocument.Load(new MemoryStream(xml)).Root;
	}

	[Fact]
	public void DeviceStoreAddsReplacesAndRemovesByTypeAndId()
	{
		((DeviceStore)DeviceStore.GetInstance()).Clear();
		// The store is a shared instance, cleared before use and again in finally, so devices
		// added here never reach other facts even when an assertion fails.
		DeviceStore store = (DeviceStore)DeviceStore.GetInstance();
		try
		{
			iPhone phone = new iPhone("phone", "a");
			Android android = new Android("android", "a");
			store.AddDevice(phone);
			store.AddDevice(android);
			Assert.Equal(2, store.Size());
			Assert.Same(phone, store.GetDevice(DeviceType.iPhone, "a"));
			Assert.Same(android, store.GetDevice(DeviceType.Android, "a"));
			Assert.True(store.ContainsDevice("a"));

			// An iPhone with the same id replaces the first: size stays 2 and lookups return the
			// new object.
			iPhone again = new iPhone("phone 2", "a");
			store.AddDevice(again);
			Assert.Equal(2, store.Size());
			Assert.Same(again, store.GetDevice(DeviceType.iPhone, "a"));
			Assert.Equal(new BMDevice[] { again }, store.GetDevicesOfType(DeviceType.iPhone));

			// Removing the old phone object still clears the iPhone entry for id a, so removal
			// goes by type and id, not by reference.
			store.RemoveDevice(phone);
			Assert.Null(store.GetDevice(DeviceType.iPhone, "a"));
			Assert.Same(android, store.GetDevice("a"));
			Assert.Equal(new BMDevice[] { android }, store.ToArray());
			Assert.False(store.ContainsDevice(phone));

			// A null id is rejected with an exception.
			Assert.ThrowsAny<Exception>(() => store.AddDevice(new iPhone("no id", null)));
		}
		finally
		{
			store.Clear();
		}
	}

	/// <summary>
	/// Raises and handles messages itself, recording each handled one as its id followed by its
	/// first parameter, so first with 1 becomes first1.
	/// </summary>
	private class Messenger : BMInternalMessenger
	{
		public event BMInternalMessageEvent BMInternalMessage;
		public List<string> handled = new List<string>();

		public void Raise(string messageId, params object[] parameters)
		{
			// The event is invoked directly, so the service must subscribe through AddMessenger
			// before any Raise.
			BMInternalMessage(this, messageId, parameters);
		}

		public void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
		{
			handled.Add(messageId + parameters[0]);
			// A message queued while handling waits for the next pass.
			if (messageId == "first") Raise("late", 0);
		}
	}

	[Fact]
	public void MessengerServiceDeliversQueuedMessagesInOrderOnProcessMessages()
	{
		BMMessengerService service = BMMessengerService.getInstance();
		Messenger messenger = new Messenger();
		service.AddMessenger(messenger);

		messenger.Raise("first", 1);
		messenger.Raise("second", 2);
		messenger.Raise("third", 3);
		// Raising only queues; nothing is handled until ProcessMessages runs.
		Assert.Empty(messenger.handled);

		service.ProcessMessages();
		// One pass delivers the three queued messages in raise order; late, queued while first was
		// handled, is left for the next pass.
		Assert.Equal(new[] { "first1", "second2", "third3" }, messenger.handled);
		service.ProcessMessages();
		Assert.Equal(new[] { "first1", "second2", "third3", "late0" }, messenger.handled);
	}
}
