using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A phone screen size and the display objects laid out for it.
/// </summary>
[Serializable]
public class BMResolution
{
	public string name;
	public BMVector2Int resolution;
	public List<BMDisplayObject> displayObjects = new List<BMDisplayObject>();

	public BMResolution(string name, BMVector2Int resolution)
	{
		this.name = name;
		this.resolution = resolution;
	}

	/// <summary>
	/// A layout of copies, so each device can change its own.
	/// </summary>
	public BMControlLayout CreateLayout()
	{
		return new BMControlLayout(displayObjects.ConvertAll(d => d.Copy()), resolution);
	}
}

[Serializable]
public struct BMVector2Int
{
	public int x;
	public int y;

	public BMVector2Int(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

/// <summary>
/// A named picture of a display object, such as its "up" and "down" faces.
/// </summary>
[Serializable]
public class BMAsset
{
	public string name;
	public UnityEngine.Object obj;

	public BMAsset(string name, UnityEngine.Object obj)
	{
		this.name = name;
		this.obj = obj;
	}

	public BMAsset Copy()
	{
		return new BMAsset(name, obj);
	}
}

public enum BMDisplayObjectType
{
	button,
	text
}

public enum StatTypes
{
}

public delegate void AuthenticationComplete(bool verified);

public delegate void AuthenticationError(string message);
