/*
 * Groups a mesh's unwrapped polygons into UV islands, sets of polygons whose texture coordinates
 * meet along shared edges, and keeps those islands in line with an EditableMesh. UVIsland holds
 * its polygons and caches their UV bounds until a change clears them; it tests whether a polygon
 * joins it in UV space, and it moves or scales all of its coordinates. UVIslandManager puts each
 * new polygon into the first island it joins, or into a new island. Refresh prunes islands against
 * the mesh's polygon list and adds unwrapped polygons not yet placed. ArrangeUVIslands packs every
 * island into the unit UV square.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A group of unwrapped polygons whose texture coordinates are joined along shared edges,
    /// moved and scaled together in the UV editor.
    /// </summary>
    [Serializable]
    public class UVIsland : PolygonGroup
    {
        /// <summary>
        /// Cached UV bounds; null means stale. Every method here that changes membership or
        /// coordinates sets it to null, and the aabb getter rebuilds it on the next read. It is
        /// skipped by serialization, so a deserialized island rebuilds it on first use.
        /// </summary>
        [NonSerialized] AABB aabb_;
        public bool selected;

        /// <summary>
        /// Null and already-held polygons are ignored. An added polygon is marked unwrapped, and
        /// the bounds are cleared so they include its coordinates.
        /// </summary>
        public void AddPolygon(SimplePolygon polygon)
        {
            if (polygon == null || polygons_.Contains(polygon))
                return;
            polygons_.Add(polygon);
            polygon.EnableUnwrapped(true);
            aabb_ = null;
        }

        public void RemovePolygon(SimplePolygon polygon)
        {
            // The bounds are cleared only if the polygon was actually held.
            if (polygons_.Remove(polygon))
                aabb_ = null;
        }

        /// <summary>
        /// Bounds of the texture coordinates (cached until Invalidate).
        /// </summary>
        public AABB aabb
        {
            get
            {
                // Recomputed only while the cache is null, so UVs changed outside Translate, Scale
                // and the membership methods leave the old bounds here until Invalidate is called.
                if (aabb_ == null)
                    aabb_ = ComputeUVBoundary();
                return aabb_;
            }
        }

        public void Invalidate()
        {
            aabb_ = null;
        }

        /// <summary>
        /// Drops polygons that were emptied and recomputes the bounds.
        /// </summary>
        public void Refresh()
        {
            // Drops null entries as well as polygons that report IsEmpty.
            polygons_.RemoveAll(p => p == null || p.IsEmpty());
            aabb_ = null;
        }

        /// <summary>
        /// Always rebuilds from every vertex UV of every polygon, whatever the cache holds, so
        /// callers that move islands get fresh bounds.
        /// </summary>
        public AABB ComputeUVBoundary()
        {
            AABB box = new AABB();
            for (int i = 0; i < polygons_.Count; i++)
                for (int k = 0; k < polygons_[i].GetVertexCount(); k++)
                    box.Add(polygons_[i].GetVertex(k).uv);
            return box;
        }

        /// <summary>
        /// Area-weighted average of the polygon normals.
        /// </summary>
        public Vector3 ComputeAverageNormal()
        {
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < polygons_.Count; i++)
            {
                // Polygons without a Plane add nothing to the sum.
                if (polygons_[i].Plane != null)
                    sum += polygons_[i].Plane.Normal * Mathf.Max(polygons_[i].GetArea(), 1e-6f);
            }
            // If the normals cancel or there are none, for example two equal faces pointing
            // opposite ways, Vector3.up is returned rather than normalizing a zero vector.
            return sum.sqrMagnitude > 1e-12f ? sum.normalized : Vector3.up;
        }

        /// <summary>
        /// True when the polygon shares an edge with a polygon of the island and has the same
        /// texture coordinates at both ends of it.
        /// </summary>
        public bool IsUVAdjacent(SimplePolygon polygon)
        {
            for (int i = 0; i < polygons_.Count; i++)
            {
                SimplePolygon q = polygons_[i];
                // Skipped so that a polygon already in the island does not match itself.
                if (q == polygon)
                    continue;
                for (int e = 0; e < q.GetEdgeCount(); e++)
                {
                    Edge edge = q.GetPureEdge(e);
                    // The neighbour usually runs the shared edge the other way, so the reversed
                    // edge is tried first and the same direction second.
                    Edge inverted = edge.Clone().Invert();
                    int index = polygon.FindEdgeIndex(inverted);
                    if (index < 0)
                        index = polygon.FindEdgeIndex(edge);
                    if (index < 0)
                        continue;
                    Edge other = polygon.GetPureEdge(index);
                    // If the two edges start at the same position, the UVs must match end for end;
                    // otherwise they are compared crosswise. For example, if q runs A→B with UVs
                    // (0,0)→(1,0) and polygon runs B→A, polygon's Uv0 must be (1,0) and its Uv1
                    // (0,0). A shared edge with different UVs is a seam and does not count.
                    bool matches = Comparer.IsEquivalent(other.p0, edge.p0)
                        ? Comparer.IsEquivalent(other.Uv0, edge.Uv0) && Comparer.IsEquivalent(other.Uv1, edge.Uv1)
                        : Comparer.IsEquivalent(other.Uv0, edge.Uv1) && Comparer.IsEquivalent(other.Uv1, edge.Uv0);
                    if (matches)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves every texture coordinate by offset.
        /// </summary>
        public void Translate(Vector2 offset)
        {
            for (int i = 0; i < polygons_.Count; i++)
            {
                for (int k = 0; k < polygons_[i].GetVertexCount(); k++)
                    polygons_[i].GetVertex(k).uv += offset;
                // Each polygon is told its data changed once all of its vertex UVs have moved.
                polygons_[i].InvalidateCacheData();
            }
            aabb_ = null;
        }

        /// <summary>
        /// Scales every texture coordinate about pivot.
        /// </summary>
        public void Scale(Vector2 pivot, float scale)
        {
            for (int i = 0; i < polygons_.Count; i++)
            {
                for (int k = 0; k < polygons_[i].GetVertexCount(); k++)
                {
                    Vertex v = polygons_[i].GetVertex(k);
                    // For example, with pivot (0.5,0.5), scale 2 and uv (1,0), the result is
                    // (0.5,0.5)+(0.5,−0.5)·2 = (1.5,−0.5). A scale of 0 collapses every coordinate
                    // onto the pivot.
                    v.uv = pivot + (v.uv - pivot) * scale;
                }
                polygons_[i].InvalidateCacheData();
            }
            aabb_ = null;
        }

        internal UVIsland CloneFor(Dictionary<SimplePolygon, SimplePolygon> map)
        {
            // CopyInto receives the polygon map; the selected flag is then copied here.
            UVIsland island = CopyInto(new UVIsland(), map);
            island.selected = selected;
            return island;
        }
    }

    /// <summary>
    /// The UV islands of a mesh's model canvas.
    /// </summary>
    [Serializable]
    public class UVIslandManager
    {
        List<UVIsland> islands_ = new List<UVIsland>();
        /// <summary>
        /// Set only by the constructor and skipped by serialization. A deserialized manager
        /// therefore has a null mesh, and Refresh can then only prune islands that are emptied.
        /// </summary>
        [NonSerialized] EditableMesh mesh_;

        public UVIslandManager(EditableMesh mesh)
        {
            mesh_ = mesh;
        }

        public int GetUVIslandCount()
        {
            return islands_.Count;
        }

        public UVIsland GetUVIsland(int index)
        {
            return islands_[index];
        }

        public void Clear()
        {
            islands_.Clear();
        }

        /// <summary>
        /// Adds an island; its polygons leave any island they were in.
        /// </summary>
        public void AddUVIsland(UVIsland island)
        {
            if (island == null || islands_.Contains(island))
                return;
            // The incoming island's polygons are taken out of every island already held, which
            // keeps each polygon in at most one island. This must happen before the island is
            // appended, or it would strip itself.
            for (int i = 0; i < island.GetPolygonCount(); i++)
            {
                SimplePolygon p = island.GetPolygon(i);
                for (int k = 0; k < islands_.Count; k++)
                    islands_[k].RemovePolygon(p);
            }
            // Islands that lost all their polygons this way are discarded.
            islands_.RemoveAll(x => x.GetPolygonCount() == 0);
            islands_.Add(island);
        }

        /// <summary>
        /// Puts an unwrapped polygon into the island it is joined to in UV space, or into a new
        /// island of its own.
        /// </summary>
        public void AddPolygon(SimplePolygon polygon)
        {
            // A polygon that already has an island is left where it is.
            if (polygon == null || FindUVIsland(polygon) != null)
                return;
            // The first island in list order that the polygon joins in UV space receives it, and
            // the search stops there.
            for (int i = 0; i < islands_.Count; i++)
            {
                if (islands_[i].IsUVAdjacent(polygon))
                {
                    islands_[i].AddPolygon(polygon);
                    return;
                }
            }
            UVIsland island = new UVIsland();
            island.AddPolygon(polygon);
            islands_.Add(island);
        }

        public void RemovePolygon(SimplePolygon polygon)
        {
            for (int i = 0; i < islands_.Count; i++)
                islands_[i].RemovePolygon(polygon);
            // An island that becomes empty is removed from the list.
            islands_.RemoveAll(x => x.GetPolygonCount() == 0);
        }

        public UVIsland FindUVIsland(SimplePolygon polygon)
        {
            // A null polygon skips the loop and returns null.
            for (int i = 0; polygon != null && i < islands_.Count; i++)
                if (islands_[i].Contains(polygon))
                    return islands_[i];
            return null;
        }

        public UVIsland FindUVIsland(ulong instanceID)
        {
            for (int i = 0; i < islands_.Count; i++)
                if (islands_[i].instanceID == instanceID)
                    return islands_[i];
            return null;
        }

        /// <summary>
        /// The island of this manager standing for the given one (same ID, else one holding the
        /// same polygons).
        /// </summary>
        public UVIsland FindEquivalentIsland(UVIsland island)
        {
            if (island == null)
                return null;
            // A matching instanceID wins, even if that island's polygons differ from the given
            // island's.
            UVIsland byID = FindUVIsland(island.instanceID);
            if (byID != null)
                return byID;
            for (int i = 0; i < islands_.Count; i++)
            {
                // Without an ID match, an island qualifies only if it has the same polygon count
                // and every polygon of the given island has an IsEquivalent polygon here. One
                // polygon here may match several given polygons.
                if (islands_[i].GetPolygonCount() != island.GetPolygonCount())
                    continue;
                bool all = true;
                for (int k = 0; k < island.GetPolygonCount() && all; k++)
                {
                    SimplePolygon p = island.GetPolygon(k);
                    bool found = false;
                    for (int m = 0; m < islands_[i].GetPolygonCount() && !found; m++)
                        found = islands_[i].GetPolygon(m).IsEquivalent(p);
                    all = found;
                }
                if (all)
                    return islands_[i];
            }
            return null;
        }

        /// <summary>
        /// The match is directed: uv0 must sit at the edge's I0 vertex and uv1 at its I1 vertex, so
        /// the reversed edge is not found. The first matching edge index is returned, or −1 if none
        /// matches.
        /// </summary>
        static int FindUVEdgeIndex(SimplePolygon polygon, Vector2 uv0, Vector2 uv1)
        {
            for (int e = 0; e < polygon.GetEdgeCount(); e++)
            {
                IndexPair pair = polygon.GetEdge(e);
                if (Comparer.IsEquivalent(polygon.GetVertex(pair.I0).uv, uv0) && Comparer.IsEquivalent(polygon.GetVertex(pair.I1).uv, uv1))
                    return e;
            }
            return -1;
        }

        /// <summary>
        /// A polygon of material matID with an edge running from uv0 to uv1 in UV space.
        /// </summary>
        public SimplePolygon FindPolygon(Vector2 uv0, Vector2 uv1, int matID)
        {
            for (int i = 0; i < islands_.Count; i++)
                for (int k = 0; k < islands_[i].GetPolygonCount(); k++)
                {
                    SimplePolygon p = islands_[i].GetPolygon(k);
                    // The material ID must match as well as the UVs; the first such polygon, in
                    // island and polygon order, is returned.
                    if (p.MatID == matID && FindUVEdgeIndex(p, uv0, uv1) >= 0)
                        return p;
                }
            return null;
        }

        /// <summary>
        /// A polygon of an island having the edge (either direction), and that island.
        /// </summary>
        public SimplePolygon FindPolygon(Edge edge, out UVIsland island)
        {
            // island stays null when no polygon has the edge.
            island = null;
            for (int i = 0; i < islands_.Count; i++)
                for (int k = 0; k < islands_[i].GetPolygonCount(); k++)
                {
                    SimplePolygon p = islands_[i].GetPolygon(k);
                    if (p.HasEdge(edge))
                    {
                        island = islands_[i];
                        return p;
                    }
                }
            return null;
        }

        public IndexPair FindUVEdge(Vector2 uv0, Vector2 uv1, int matID)
        {
            for (int i = 0; i < islands_.Count; i++)
                for (int k = 0; k < islands_[i].GetPolygonCount(); k++)
                {
                    SimplePolygon p = islands_[i].GetPolygon(k);
                    if (p.MatID != matID)
                        continue;
                    int e = FindUVEdgeIndex(p, uv0, uv1);
                    // The returned pair indexes vertices of the polygon that matched, which is not
                    // returned to the caller. Null means no polygon of matID has the edge.
                    if (e >= 0)
                        return p.GetEdge(e);
                }
            return null;
        }

        /// <summary>
        /// Brings the islands in line with the model: polygons no longer in it leave their
        /// islands, unwrapped polygons in no island join one, empty islands go.
        /// </summary>
        public void Refresh()
        {
            // Without a mesh, inModel stays null, so no polygon is dropped for being absent and
            // none is added.
            List<SimplePolygon> model = mesh_ != null ? mesh_.GetPolygons(0) : null;
            HashSet<SimplePolygon> inModel = model != null ? new HashSet<SimplePolygon>(model) : null;
            for (int i = 0; i < islands_.Count; i++)
            {
                UVIsland island = islands_[i];
                // Runs backwards so that removing a polygon does not shift the indices still to be
                // visited.
                for (int k = island.GetPolygonCount() - 1; k >= 0; k--)
                {
                    SimplePolygon p = island.GetPolygon(k);
                    if (inModel != null && !inModel.Contains(p))
                        island.RemovePolygon(p);
                }
                // Also drops polygons that are null or empty, and clears the island's bounds.
                island.Refresh();
            }
            islands_.RemoveAll(x => x.GetPolygonCount() == 0);
            for (int i = 0; model != null && i < model.Count; i++)
            {
                // Only unwrapped, closed polygons that have no island yet are placed, each through
                // AddPolygon.
                if (model[i].IsUnwrapped() && !model[i].IsOpen() && FindUVIsland(model[i]) == null)
                    AddPolygon(model[i]);
            }
        }

        public void Invalidate()
        {
            for (int i = 0; i < islands_.Count; i++)
                islands_[i].Invalidate();
        }

        /// <summary>
        /// Packs the islands side by side into the unit UV square, keeping their proportions:
        /// rows of islands sorted by height, then one uniform scale to fit.
        /// </summary>
        public void ArrangeUVIslands()
        {
            // Refresh runs first so that stale and empty islands are not packed.
            Refresh();
            if (islands_.Count == 0)
                return;
            const float padding = 0.01f;
            List<UVIsland> sorted = new List<UVIsland>(islands_);
            // Sorted by UV height, tallest first, so each row starts with its tallest island.
            sorted.Sort((a, b) => b.ComputeUVBoundary().GetSize().y.CompareTo(a.ComputeUVBoundary().GetSize().y));
            float totalArea = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                Vector3 s = sorted[i].ComputeUVBoundary().GetSize();
                // Each island counts with padding added to both sides, so that rows come out
                // roughly square.
                totalArea += (s.x + padding) * (s.y + padding);
            }
            // The row width is the square root of that area, and never less than the widest island
            // plus its padding. For example, islands of 0.5×0.5 and 0.3×0.2 give an area of
            // 0.51·0.51 + 0.31·0.21 = 0.3252, so the row width is about 0.570.
            float rowWidth = Mathf.Max(Mathf.Sqrt(totalArea), 1e-4f);
            for (int i = 0; i < sorted.Count; i++)
                rowWidth = Mathf.Max(rowWidth, sorted[i].ComputeUVBoundary().GetSize().x + padding);
            float x = 0, y = 0, rowHeight = 0, usedWidth = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                AABB box = sorted[i].ComputeUVBoundary();
                Vector3 size = box.GetSize();
                // A new row starts only when the row already has an island and this one would pass
                // the row width. In the example, the second island at x = 0.51 would reach 0.81,
                // so it moves to y = 0.5 + 0.01 = 0.51.
                if (x > 0 && x + size.x > rowWidth)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                // Shifts the island so that its minimum corner lands on the current cursor
                // position.
                sorted[i].Translate(new Vector2(x - box.min.x, y - box.min.y));
                x += size.x + padding;
                usedWidth = Mathf.Max(usedWidth, x);
                rowHeight = Mathf.Max(rowHeight, size.y);
            }
            // The larger of the width used and the total height, with usedWidth including its
            // trailing padding. In the example this is max(0.51, 0.51 + 0.2) = 0.71.
            float extent = Mathf.Max(usedWidth, y + rowHeight);
            if (extent > 1e-6f)
            {
                // Scaling about the origin by 1/extent (1/0.71 ≈ 1.41 in the example) fits the
                // whole layout inside 0..1 while keeping proportions.
                float scale = 1.0f / extent;
                for (int i = 0; i < sorted.Count; i++)
                    sorted[i].Scale(Vector2.zero, scale);
            }
        }

        public void ArrangeUVIslandsFast()
        {
            ArrangeUVIslands();
        }

        internal UVIslandManager CloneFor(EditableMesh mesh, Dictionary<SimplePolygon, SimplePolygon> map)
        {
            UVIslandManager manager = new UVIslandManager(mesh);
            for (int i = 0; i < islands_.Count; i++)
            {
                UVIsland island = islands_[i].CloneFor(map);
                // Islands left without polygons after the copy are dropped.
                if (island.GetPolygonCount() > 0)
                    manager.islands_.Add(island);
            }
            return manager;
        }
    }
}
