/*
 * Collects display objects and the Unity resources they use, then writes both out as XML. Prepare
 * numbers new display objects and registers their assets' resources, giving each distinct resource
 * an integer id; AddResources can register more. WriteResourceXml emits every registered resource
 * as base64 PNG data, and WriteLayoutXml emits each display object, pointing to its assets by
 * those resource ids. Prepare must run before WriteLayoutXml, because the id lookup fails for any
 * asset that was never registered.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ObtaNo.Util.Logging;
using ObtaNo.Util;

public class BMControlLayout
{
	private static ILogger log = LoggerFactory.GetLogger("BMControlLayout");
	
	private int width;
	private int height;
	
	private List<BMDisplayObject> displayObjects;
	
	/// <summary>
	/// Maps each registered resource to its id, handed out in registration order starting at 0.
	/// </summary>
	private Dictionary<UnityEngine.Object, int> resourceIds;
	
	private int nextResourceId = 0;
	
	/// <summary>
	/// Starts at 1 because an id of 0 marks a display object that Prepare has not yet numbered.
	/// </summary>
	private int nextDisplayObjectId = 1;
	
	private bool baked = false;
	
	internal BMControlLayout (List<BMDisplayObject> _displayObjects, BMVector2Int size)
	{
		displayObjects = _displayObjects;
		resourceIds = new Dictionary<UnityEngine.Object, int> (10);
		width = size.x;
		height = size.y;
	}

	internal int Width {
		get {
			return width;
		}
	}

	internal int Height {
		get {
			return height;
		}
	}
	
	internal void AddResources (IEnumerable<UnityEngine.Object> resources)
	{
		foreach (UnityEngine.Object resource in resources) {
			PrepareResource (resource);
		}
	}
	
	public List<BMDisplayObject> DisplayObjects {
		get {
			return displayObjects;
		}
	}
	
	public BMDisplayObject GetDisplayObject (string name){
		foreach (BMDisplayObject displayObject in displayObjects){
			if(displayObject.name == name)
				return displayObject;
		}
		return null;
	}
	
	private void PrepareResource (UnityEngine.Object resource)
	{
		// Nulls and already-registered resources are skipped, so each resource keeps one id. After
		// baking, an error is logged but the resource is still added.
		if (resource != null && !resourceIds.ContainsKey (resource)) {
			if (baked) {
				log.Error ("Cannot add new resources to control layout after it has been sent.");
			}
			
			resourceIds.Add (resource, nextResourceId++);
		}
	}
	
	public void Prepare ()
	{
		foreach (BMDisplayObject obj in displayObjects) {
			// Already-numbered objects are skipped along with their assets, so a repeat call does
			// not renumber. For example, three new objects get ids 1, 2 and 3, and a fourth added
			// later gets 4.
			if (obj.id == 0) {
				obj.id = nextDisplayObjectId++;
				
				foreach (BMAsset asset in obj.assets) {
					PrepareResource (asset.obj);
				}
			}
		}
		
		baked = true;
	}
	
	private int ResourceIdForAsset (BMAsset asset)
	{
		// Indexes the dictionary directly, so an unregistered asset throws KeyNotFoundException.
		return resourceIds [asset.obj];
	}
	
	internal void WriteResourceXml (XmlWriter xw)
	{
		xw.WriteStartElement ("Resources");
		
		foreach (KeyValuePair<UnityEngine.Object, int> resource in resourceIds) {
			xw.WriteStartElement ("Resource");
			xw.WriteAttributeString ("id", resource.Value.ToString ());
			xw.WriteAttributeString ("type", "image");
			
			UnityEngine.Texture2D texture = resource.Key as UnityEngine.Texture2D;
			byte[] bytes = new byte[0];
			// If encoding throws, bytes stays empty and the Resource element is still written with
			// empty data, so its id remains available to resourceRef.
			try{
				bytes = texture.EncodeToPNG();
			}catch(Exception e){
				log.Error("The texture: " + texture.name + " should have Read/Write Enabled set to true in import settings.");
				log.Error(e.ToString());
			}

			xw.WriteStartElement ("data");
			xw.WriteBase64(bytes, 0, bytes.Length);
			xw.WriteEndElement();
			
			xw.WriteEndElement ();
		}
		
		xw.WriteEndElement ();
	}
	
	internal void WriteLayoutXml (XmlWriter xw)
	{
		xw.WriteStartElement ("Layout");
		
		foreach (BMDisplayObject obj in displayObjects) {
			xw.WriteStartElement ("DisplayObject");
			xw.WriteAttributeString ("id", obj.id.ToString ());
			xw.WriteAttributeString ("type", obj.type.ToString ());
			xw.WriteAttributeString ("top", obj.top.ToString ());
			xw.WriteAttributeString ("left", obj.left.ToString ());
			xw.WriteAttributeString ("width", obj.width.ToString ());
			xw.WriteAttributeString ("height", obj.height.ToString ());
			xw.WriteAttributeString ("hidden", obj.hidden?"yes":"no");
			// The attribute is left out entirely when the handler is empty.
			if(obj.functionHandler != string.Empty)
			{
				xw.WriteAttributeString ("functionHandler", obj.functionHandler);
			}
			// Text objects carry their content as attributes and write no Asset children; every
			// other type lists its assets.
			if(obj.type == BMDisplayObjectType.text){
				xw.WriteAttributeString ("textSize", obj.textSize.ToString ());
				xw.WriteAttributeString ("text", obj.text);
				xw.WriteAttributeString ("color", obj.ColorString);
			}else{
				foreach (BMAsset asset in obj.assets) {
					// Null assets are skipped, matching PrepareResource, which never registers
					// null and so has no id to look up.
					if (asset.obj == null) {
						continue;
					}
					
					xw.WriteStartElement ("Asset");
					xw.WriteAttributeString ("name", asset.name);
					
					
					int id = ResourceIdForAsset (asset);
					xw.WriteAttributeString ("resourceRef", id.ToString ());
					
					xw.WriteEndElement ();
				}
			}
			
			xw.WriteEndElement ();
		}
		
		xw.WriteEndElement ();
	}
}
