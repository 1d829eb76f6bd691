/*
 * Stores a selection as a ScriptableObject: elements_ holds selected islands, polygons, edges and
 * single UVs, and sharedElements_ holds shared edges kept apart from them. Add methods copy the
 * vertices they are given, and adding or removing islands and polygons also sets selection flags
 * on the polygons and islands themselves. Every change calls Invalidate, which drops the cached
 * bounding box and calls Invalidate on each element of elements_. FindEdgeSelectionIslands groups
 * the selected edges into chains that meet head to tail.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{

public class UVElementSet : ScriptableObject
{
	public UVElementSet()
	{
	}

	public AABB aabb
	{
		get
		{
            // Built lazily over the uv of every vertex in elements_; shared elements are not
            // included. With no elements the box stays as Reset left it and is still cached.
            if (aabb_ == null)
            {
                aabb_ = new AABB();
                aabb_.Reset();
                if (elements_.Count > 0)
                {
                    for (int i = 0; i < elements_.Count; i++)
                    {
                        for (int j = 0; j < elements_[i].uvs.Count; j++)
                        {
                            aabb_.Add(elements_[i].uvs[j].uv);
                        }
                    }
                    return aabb_;
                }
            }
            return aabb_;
		}
	}
	
	public void Invalidate()
	{
		aabb_ = null;
		for (int i = 0; i < elements_.Count; i++)
		{
			elements_[i].Invalidate();
		}
	}

	public void Clear()
	{
        // Island selected flags are cleared before the list is emptied; polygon selection is not
        // changed here.
        for (int i = 0; i < elements_.Count; i++)
        {
            if (elements_[i].uvisland != null)
            {
                elements_[i].uvisland.selected = false;
            }
        }
        elements_.Clear();
        sharedElements_.Clear();
        Invalidate();
	}

	/// <summary>
	/// Deep copy: every element and its vertices are cloned, while island and polygon references
	/// are shared.
	/// </summary>
	public UVElementSet Clone()
	{
		UVElementSet uelementSet = CreateInstance<UVElementSet>();
		for (int i = 0; i < elements_.Count; i++)
		{
			uelementSet.elements_.Add(elements_[i].Clone());
		}
		for (int i = 0; i < sharedElements_.Count; i++)
		{
			uelementSet.sharedElements_.Add(sharedElements_[i].Clone());
		}
		return uelementSet;
	}

	/// <summary>
	/// Clones first so the sets share no elements; the cached box is cleared here.
	/// </summary>
	public void ReplaceWith(UVElementSet elementSet)
	{
		UVElementSet uelementSet = elementSet.Clone();
		this.elements_       = uelementSet.elements_;
		this.sharedElements_ = uelementSet.sharedElements_;
		Invalidate();
	}

	public int GetElementCount()
	{
		return elements_.Count;
	}

	public int GetElementCount(UVElementType type)
	{
		int num = 0;
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i].type == type)
			{
				num++;
			}
		}
		return num;
	}

	public UVElement GetElement(int idx)
	{
		return elements_[idx];
	}

	public int GetSharedElementCount()
	{
		return sharedElements_.Count;
	}

	public UVElement GetSharedElement(int idx)
	{
		return sharedElements_[idx];
	}

	public bool ContainsIsland(UVIsland island)
	{
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i].uvisland == island)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Averages vertices, not elements, so an island with many vertices weighs more. Example: an
	/// edge (0,0)-(1,0) and a UV at (1,1) give (2,1)/3 = (0.67, 0.33).
	/// </summary>
	public Vector2 ComputeAveragePos()
	{
		Vector2 vector = Vector2.zero;
		if (elements_.Count > 0)
		{
			int num = 0;
			for (int i = 0; i < elements_.Count; i++)
			{
				for (int j = 0; j < elements_[i].uvs.Count; j++)
				{
					vector += elements_[i].uvs[j].uv;
					num++;
				}
			}
			vector /= (float)num;
		}
		return vector;
	}

	public Vector2 ComputeCenterPos()
	{
        if (aabb == null) return Vector2.zero;
		return aabb.GetCenter();
	}

	public Vector2 FindMin()
	{
		// With no vertices the result stays at this sentinel; FindMax mirrors it with -3e10.
		Vector2 result = new Vector2(3e+10f, 3e+10f);
		for (int i = 0; i < GetElementCount(); i++)
		{
			UVElement element = GetElement(i);
			for (int j = 0; j < element.uvs.Count; j++)
			{
				result.x = Mathf.Min(result.x, element.uvs[j].uv.x);
				result.y = Mathf.Min(result.y, element.uvs[j].uv.y);
			}
		}
		return result;
	}

	public Vector2 FindMax()
	{
		Vector2 result = new Vector2(-3e+10f, -3e+10f);
		for (int i = 0; i < GetElementCount(); i++)
		{
			UVElement element = GetElement(i);
			for (int j = 0; j < element.uvs.Count; j++)
			{
				result.x = Mathf.Max(result.x, element.uvs[j].uv.x);
				result.y = Mathf.Max(result.y, element.uvs[j].uv.y);
			}
		}
		return result;
	}

    public void AddIsland(UVIsland island)
    {
        UVElement uelement = new UVElement();
        // Collects every vertex of every polygon, so a corner shared by polygons appears once per
        // polygon. The element's polygon is left unset.
        for (int i = 0; i < island.GetPolygonCount(); i++)
        {
            SimplePolygon simplePolygon     = island.GetPolygon(i);
            simplePolygon.EnableSelection(true);

            for (int j = 0; j < simplePolygon.GetVertexCount(); j++)
                uelement.uvs.Add(simplePolygon.GetVertex(j).Clone());
        }
        uelement.type = UVElementType.Island;
        uelement.uvisland = island;
        uelement.uvisland.selected = true;
        Invalidate();
        elements_.Add(uelement);
    }

	public void AddPolygon(SimplePolygon polygon, UVIsland uvisland)
	{
		UVElement uelement = new UVElement();
		uelement.type = UVElementType.Polygon;
		for (int i = 0; i < polygon.GetVertexCount(); i++)
		{
			uelement.uvs.Add(polygon.GetVertex(i).Clone());
		}
		polygon.EnableSelection(true);
		uvisland.selected = true;
		uelement.uvisland = uvisland;
		uelement.polygon = polygon;
		Invalidate();
		elements_.Add(uelement);
	}

	public void AddEdge(VertexEdge uvEdge)
	{
		// The match is by direction: the same edge given as (v1, v0) counts as a different element
		// and is added again.
		if (FindEdgeElement(uvEdge.v0.uv, uvEdge.v1.uv) != null)
		{
			return;
		}
		UVElement uelement = new UVElement();
		uelement.type = UVElementType.Edge;
		uelement.uvs.Add(uvEdge.v0.Clone());
		uelement.uvs.Add(uvEdge.v1.Clone());
		Invalidate();
		elements_.Add(uelement);
	}

	public void AddSharedEdge(Vertex uv0, Vertex uv1)
	{
		// The duplicate test looks in elements_, so a shared edge is not added when the same
		// directed edge is already a normal selected edge.
		if (FindEdgeElement(uv0.uv, uv1.uv) != null)
		{
			return;
		}
		UVElement uelement = new UVElement();
		uelement.type = UVElementType.Edge;
		uelement.uvs.Add(uv0.Clone());
		uelement.uvs.Add(uv1.Clone());
		Invalidate();
		sharedElements_.Add(uelement);
	}

	/// <summary>
	/// Adds the other set's element objects themselves, without cloning, so both sets then hold the
	/// same instances.
	/// </summary>
	public void AddRange(UVElementSet elements)
	{
		for (int i = 0; i < elements.GetElementCount(); i++)
		{
			elements_.Add(elements.GetElement(i));
		}
		Invalidate();
	}

	public void RemoveAllSharedEdge()
	{
		sharedElements_.Clear();
		Invalidate();
	}

	public void AddUV( Vertex uv )
	{
        for( int i = 0; i < elements_.Count; ++i ) {
            // A UV already present as a UV element at an equivalent position is not added again.
            if( elements_[ i ].type == UVElementType.UV &&  Comparer.IsEquivalent(  elements_[ i ].uvs[0].uv, uv.uv ) ) {
                return;
            }
        }
        UVElement uelement = new UVElement();
        uelement.type   = UVElementType.UV;
        uelement.uvs.Add( uv.Clone() );            
        Invalidate();
        elements_.Add( uelement );
	}

	public UVElement FindUVElement(Vector2 uv)
	{
        for (int i = 0; i < elements_.Count; i++)
        {
            if (elements_[i].type == UVElementType.UV && Comparer.IsEquivalent(elements_[i].uvs[0].uv, uv))
            {
                return elements_[i];
            }
        }
		return null;
	}

	public UVElement FindEdgeElement(Vector2 uv0, Vector2 uv1)
	{
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i].type == UVElementType.Edge && 
				Comparer.IsEquivalent(elements_[i].uvs[0].uv, uv0) &&
				Comparer.IsEquivalent(elements_[i].uvs[1].uv, uv1))
			{
				return elements_[i];
			}
		}
		return null;
	}

	public UVElement FindSharedEdgeElement(Vector2 uv0, Vector2 uv1)
	{
		for (int i = 0; i < sharedElements_.Count; i++)
		{
			if (Comparer.IsEquivalent(sharedElements_[i].uvs[0].uv, uv0) && 
				Comparer.IsEquivalent(sharedElements_[i].uvs[1].uv, uv1))
			{
				return sharedElements_[i];
			}
		}
		return null;
	}

	public UVElement FindPolygonElement(SimplePolygon polygon)
	{
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i].type == UVElementType.Polygon && elements_[i].polygon == polygon)
			{
				return elements_[i];
			}
		}
		return null;
	}

	public UVElement FindIslandElement(UVIsland island)
	{
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i].type == UVElementType.Island && elements_[i].uvisland == island)
			{
				return elements_[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by reference and removes only the first match. A polygon element deselects its
	/// polygon, and an island element deselects every polygon of its island.
	/// </summary>
	public void RemoveElement(UVElement element)
	{
		for (int i = 0; i < elements_.Count; i++)
		{
			if (elements_[i] == element)
			{
				elements_.RemoveAt(i);
				Invalidate();
				if (element.type == UVElementType.Polygon)
				{
					element.polygon.EnableSelection(false);
					return;
				}
				if (element.type == UVElementType.Island)
				{
					for (int j = 0; j < element.uvisland.GetPolygonCount(); j++)
					{
						element.uvisland.GetPolygon(j).EnableSelection(false);
					}
				}
				return;
			}
		}
		Invalidate();
	}

	/// <summary>
	/// Removes the first shared element that matches in the same direction. The cache is
	/// invalidated even when nothing matches.
	/// </summary>
	public void RemoveSharedEdge(Vector2 uv0, Vector2 uv1)
	{
		for (int i = 0; i < sharedElements_.Count; i++)
		{
			if (Comparer.IsEquivalent(sharedElements_[i].uvs[0].uv, uv0) && 
				Comparer.IsEquivalent(sharedElements_[i].uvs[1].uv, uv1))
			{
				sharedElements_.RemoveAt(i);
				Invalidate();
				return;
			}
		}
		
		Invalidate();
	}

	/// <summary>
	/// Reads UVEditor.selectedElements, not this instance. Returns null when that set has no edges,
	/// otherwise one list per chain; the dictionary serves as the set of edges already placed.
	/// </summary>
	public List< List<VertexEdge> > FindEdgeSelectionIslands()
	{
        List <VertexEdge> vEdgeList = new List <VertexEdge>();
        
        for( int i = 0; i < UVEditor.selectedElements.GetElementCount(); i++ ) {
            UVElement element = UVEditor.selectedElements.GetElement( i );
            if( element.type == UVElementType.Edge ) {
                vEdgeList.Add( new VertexEdge( element.uvs[ 0 ].Clone(), element.uvs[ 1 ].Clone()) );
            }
        }
        if (vEdgeList.Count == 0) return null;
        List < List<VertexEdge> > islandList = null;

        Dictionary<VertexEdge, VertexEdge> adjacency = new Dictionary<VertexEdge, VertexEdge>();

        while (adjacency.Count < vEdgeList.Count) {
            //新しい島を Count しはじめる
            List<VertexEdge> island = new List<VertexEdge>();
            bool added;
            do {
                added = false;
                // Each pass takes the first unplaced edge that joins the chain, or any edge when
                // the chain is empty, then restarts from index 0, and a pass that adds nothing
                // closes the chain. Joining is head to tail: a→b joins b→c, but a→b does not join
                // c→b.
                for (int current_index = 0; current_index < vEdgeList.Count; ++current_index) {
                    VertexEdge tmp;
                    if (!adjacency.TryGetValue(vEdgeList[current_index], out tmp)) { //まだこの辺がカウントされていない
                        var cur_vedge = vEdgeList[current_index];

                        bool IsedgeConnected = false;
                        for (int i = 0; i < island.Count; i++) {
                            if (Comparer.IsEquivalent(cur_vedge.v0.uv, island[i].v1.uv) || Comparer.IsEquivalent(cur_vedge.v1.uv, island[i].v0.uv)) {
                                IsedgeConnected = true;
                                break;
                            }
                        }
                        if (IsedgeConnected || island.Count == 0) {
                            island.Add(cur_vedge);
                            adjacency.Add(cur_vedge, cur_vedge);
                            added = true;
                            break;
                        }
                    }
                }
            } while (added);
            if (island.Count > 0) {
                if (islandList == null) islandList = new List<List<VertexEdge>>();
                islandList.Add(island);
            }
        }
		return islandList;
	}
			
	[SerializeField]
	private List<UVElement> elements_       = new List<UVElement>();
	[SerializeField]
	private List<UVElement> sharedElements_ = new List<UVElement>();
	/// <summary>
	/// Not serialized. The aabb getter rebuilds it after Invalidate clears it.
	/// </summary>
	private AABB aabb_;
}

}
