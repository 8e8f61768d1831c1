/*
 * Holds one serializable on-screen element whose position and size are fractions, scaled into
 * pixels by a caller-supplied vector for hit-testing and offsets. Textures live in named assets,
 * so images are read and written by name, and colour is exported as a hex string.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class BMDisplayObject {
	[System.NonSerializedAttribute]
	internal int id;
	public string name = "Button"; // BM Button Type
    public BMDisplayObjectType type = BMDisplayObjectType.button;

	public float top = 0.1f;
	public float left = 0.1f;
	public float width = 0.2f;
	public float height = 0.2f;
	public string functionHandler = string.Empty;
	public bool hidden = false;
	public List<BMAsset> assets = new List<BMAsset>();

	// Text Only
	public float textSize = 0.2f;
	public string text = string.Empty;
	public Color color = Color.white;

    public bool ContainsVector(Vector2 vector, Vector2 scale)
    {
        // Edges count as inside; with left 0.1, width 0.2 and scale.x 1000, x from 100 to 300
        // inclusive passes.
        return vector.x >= left * scale.x && vector.x <= left * scale.x + width * scale.x
            && vector.y >= top * scale.y && vector.y <= top * scale.y + height * scale.y;
    }

    public Vector2 getVectorOffset(Vector2 vector, Vector2 scale)
    {
        return new Vector2(vector.x - (left * scale.x), vector.y - (top * scale.y));
    }
	
	public BMDisplayObject Copy() {
		BMDisplayObject obj = (BMDisplayObject)MemberwiseClone();
		// MemberwiseClone shares the list, so each asset is copied to keep the clone's assets
		// separate.
		obj.assets = assets.ConvertAll<BMAsset>(a => a.Copy());
		
		return obj;
	}

	private BMAsset AssetWithName(string name)
	{
		foreach (var asset in assets)
		{
			// The first asset with a matching name wins; null means none matched.
			if (asset.name == name)
			{
				return asset;
			}
		}
		return null;
	}

	private void SetResourceForAsset(string name, UnityEngine.Object resource)
	{
		var asset = AssetWithName(name);
		if (asset != null)
		{
			asset.obj = resource;
		}
		else
		{
			// Writing needs an existing asset, but reading a missing one just returns null.
			throw new System.ArgumentException("Could not find asset with name " + name);
		}
	}

	private UnityEngine.Object GetResourceForAsset(string name)
	{
		var asset = AssetWithName(name);
		return asset != null ? asset.obj : null;
	}

	public Texture2D UpImage
	{
		get { return (Texture2D)GetResourceForAsset("up"); }
		set { SetResourceForAsset("up", value); }
	}

	public Texture2D DownImage
	{
		get { return (Texture2D)GetResourceForAsset("down"); }
		set { SetResourceForAsset("down", value); }
	}

	private static string floatAsHex(float channel)
	{
		// Truncates rather than rounds: 0.5 gives 127, written "7F".
		var integerChannel = (int) (channel * 255);
		return integerChannel.ToString("X2");
	}

	internal string ColorString
	{
		get
		{
			// Alpha is left out; white gives "FFFFFF".
			return floatAsHex(color.r) + floatAsHex(color.g) + floatAsHex(color.b);
		}
	}
}
