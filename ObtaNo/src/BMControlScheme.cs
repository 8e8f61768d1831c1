/*
 * Maps each connected device to a control layout built from a list of screen resolutions, and
 * turns that layout into XML bytes for the device. CreateLayoutForDevice picks a resolution by
 * exact width and height, falling back to the first list entry. It builds a layout, stores it
 * under the device id and raises OnDeviceLayoutCreated. GetXmlForDevice later writes the full
 * scheme from that stored layout, while GetUpdateXmlForDevice writes only the layout part.
 * EnsureDefaultResolution inserts a 480 x 320 entry at index 0 when no entry has the default name,
 * which gives the fallback a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using ObtaNo;

public class BMControlScheme : MonoBehaviour
{
	public delegate void DeviceLayoutEvent(BMDevice device, BMControlLayout layout);

	private const string currentVersion = "0.1";
	private const string defaultResolutionName = "Default (480 x 320)";
	private const string layoutXmlName = "BMControllerAppLayout";
	private const string xmlExtension = ".xml";
	private const string orientation = "landscape";

	public List<BMResolution> resolutions;

	public event DeviceLayoutEvent OnDeviceLayoutCreated;

	private static ObtaNo.Util.Logging.ILogger log =
		ObtaNo.Util.Logging.LoggerFactory.GetLogger("BMControlScheme");
	/// <summary>
	/// Set in Awake, so it holds the most recently awoken component and is null before any Awake
	/// runs.
	/// </summary>
	private static BMControlScheme instance;

	/// <summary>
	/// Keyed by device id, one layout per device; creating a layout again for the same id replaces
	/// the earlier one.
	/// </summary>
	private Dictionary<string, BMControlLayout> deviceLayouts =
		new Dictionary<string, BMControlLayout>();

	public bool touchEnabled = true;

	public bool accelerometerEnabled = true;

	public static BMControlScheme Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Linear search comparing through BMVector2Int.Equals, falling back to the first entry.
	/// Example: a request for 1024 x 768 against [Default 480 x 320, 960 x 640] returns Default. An
	/// empty list throws at the index, and a null list throws in the foreach.
	/// </summary>
	public BMResolution GetInfoForResolution(int width, int height)
	{
		BMVector2Int res = new BMVector2Int(width, height);
		
		BMResolution ret = null;
		foreach (BMResolution existing in resolutions) {
			if (existing.resolution.Equals(res)) {
				ret = existing;
				break;
			}
		}
		
		if (ret == null) {
			ret = resolutions[0];
		}
		
		return ret;
	}

	public BMControlLayout GetLayoutForDevice(BMDevice device)
	{
		// The indexer throws KeyNotFoundException when no layout was created for the device or it
		// was removed.
		return deviceLayouts[device.GetDeviceId()];
	}

	internal BMControlLayout CreateLayoutForDevice(BMDevice device, int width, int height)
	{
		BMResolution resolution = GetInfoForResolution(width, height);
		BMControlLayout resultLayout = resolution.CreateLayout();

		deviceLayouts[device.GetDeviceId()] = resultLayout;

		// Copying the delegate to a local first means a handler removed between the check and the
		// call cannot turn it into a null call.
		DeviceLayoutEvent layoutEvent = OnDeviceLayoutCreated;
		if (layoutEvent != null)
		{
			layoutEvent(device, resultLayout);
		}

		return resultLayout;
	}

	internal void RemoveLayoutForDevice(BMDevice device)
	{
        deviceLayouts.Remove(device.GetDeviceId());
	}

	internal byte[] GetXmlForDevice(BMDevice device)
	{
		BMControlLayout layout = GetLayoutForDevice(device);
	
		// Prepare runs before Width and Height are read and before any layout XML is written.
		layout.Prepare();
		
		MemoryStream resultMemoryStream = new MemoryStream();
		
		XmlWriter writer = XmlWriter.Create(resultMemoryStream);
		writer.WriteStartDocument();
		
		writer.WriteStartElement("BMApplicationScheme");
		writer.WriteAttributeString("version", currentVersion);
		writer.WriteAttributeString("orientation", orientation);
		writer.WriteAttributeString("touchEnabled", this.touchEnabled ? "yes" : "no");
		writer.WriteAttributeString("accelerometerEnabled", this.accelerometerEnabled ? "yes" : "no");
		writer.WriteAttributeString("width", layout.Width.ToString());
		writer.WriteAttributeString("height", layout.Height.ToString());
		
		layout.WriteResourceXml(writer);
		layout.WriteLayoutXml(writer);
		
		writer.WriteEndElement();
		writer.WriteEndDocument();
		// Flush pushes buffered writer output into the stream; without it ToArray could return an
		// incomplete document.
		writer.Flush();
		
		return resultMemoryStream.ToArray();
	}

	/// <summary>
	/// Unlike GetXmlForDevice, a missing layout is logged and null is returned. The root element
	/// here carries no attributes or resources, only the layout.
	/// </summary>
	internal byte[] GetUpdateXmlForDevice(BMDevice device)
	{
		BMControlLayout layout;
		deviceLayouts.TryGetValue(device.GetDeviceId(), out layout);
		
		if (layout == null) {
			log.Error("Could not find layout for device",device);
			return null;
		}
		
		layout.Prepare();
		
		MemoryStream resultMemoryStream = new MemoryStream();
		
		XmlWriter writer = XmlWriter.Create(resultMemoryStream);
		writer.WriteStartDocument();
		
		writer.WriteStartElement("BMApplicationScheme");

		layout.WriteLayoutXml(writer);
		
		writer.WriteEndElement();
		writer.WriteEndDocument();
		writer.Flush();
		
		return resultMemoryStream.ToArray();
	}

	/// <summary>
	/// Only adds an entry and never removes or reorders existing ones; the two textures become the
	/// up and down assets of the default entry's single display object.
	/// </summary>
	public void EnsureDefaultResolution(Texture2D defaultButtonUpTexture, Texture2D defaultButtonDownTexture) {
		if (resolutions == null || resolutions.Count == 0) {
			resolutions = new List<BMResolution>(1);
		}
		
		// See if the default resolution actually exists.
		bool defaultResolutionFound = false;
		for (int j = 0; j < resolutions.Count; j++)
		{
			if (resolutions[j].name == defaultResolutionName)
			{
				defaultResolutionFound = true;
				break;
			}
		}
		
		// This means that we need to create a default resolution and put it first.
		if (!defaultResolutionFound)
		{
			BMResolution defaultResolution = new BMResolution(defaultResolutionName, new BMVector2Int(480, 320));
			BMDisplayObject deviceBackground = new BMDisplayObject();
			
			deviceBackground.assets.Add(new BMAsset("up", defaultButtonUpTexture));
			deviceBackground.assets.Add(new BMAsset("down", defaultButtonDownTexture));
			defaultResolution.displayObjects.Add(deviceBackground);
			
			// Putting the entry at index 0 makes it the fallback that GetInfoForResolution returns
			// for unmatched sizes.
			resolutions.Insert(0, defaultResolution);
		}
	}
}
