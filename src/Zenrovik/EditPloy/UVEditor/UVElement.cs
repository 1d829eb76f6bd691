/*
 * Holds one selected UV element: a typed list of copied vertices plus the island and polygon it
 * belongs to. The island is kept as a serialized ID and a cached reference, which is looked up
 * again after Invalidate or deserialization.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{

[System.Serializable]
public class UVElement
{
	public UVElement()
	{
	}

	public UVElementType type  = UVElementType.None;
	public List<Vertex> uvs    = new List<Vertex>();

	public ulong uvislandID;
	[System.NonSerialized]
	private UVIsland uvisland_;

	[SerializeField]
	private PolygonAndID polygonAndID_ = new PolygonAndID();

	public SimplePolygon polygon
	{
		get { return polygonAndID_.Polygon; }
		set { polygonAndID_.Polygon = value; }
	}

	public UVIsland uvisland
	{
		get
		{
			// An ID of 0 means no island. Setting null clears only the cache and leaves uvislandID
			// unchanged.
			if (uvisland_ == null && uvislandID > 0UL)
			{
				uvisland_ = UVEditor.uvIslandManager.FindUVIsland(uvislandID);
			}
			return uvisland_;
		}
		set
		{
			if (value != null)
			{
				uvislandID = value.instanceID;
			}
			uvisland_ = value;
		}
	}
	
	/// <summary>
	/// Vertices are cloned, but the island and polygon are shared references.
	/// </summary>
	public UVElement Clone()
	{
		UVElement uelement     = new UVElement();
		uelement.type       = type;
		uelement.uvs        = new List<Vertex>();
		for (int i = 0; i < uvs.Count; i++)
		{
			uelement.uvs.Add(uvs[i].Clone());
		}
		uelement.uvisland   = uvisland;
		uelement.polygon    = polygon;
		return uelement;
	}
	
	public void Invalidate()
	{
		polygonAndID_.Invalidate();
		uvisland_ = null;
	}
}
}
