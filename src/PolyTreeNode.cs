/*
 * Builds a containment tree from the closed regions of an EditRegion: a node's children are the
 * polygons directly inside its own, and a node without a polygon accepts everything. ReLoadAllPoly
 * closes each region, clears the tree, inserts every region, then walks the tree asking the region
 * which outline region each child polygon lies in, storing one distinct answer per child in
 * holesHash. tempHoles mirrors childs index for index, holding each child's polygon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PolyTreeNode
{
    public List<AnalyticGeometry2D.Point> poly;
    public List<PolyTreeNode> childs = new List<PolyTreeNode>();
    List<List<AnalyticGeometry2D.Point>> tempHoles = new List<List<AnalyticGeometry2D.Point>>(5);
    /// <summary>
    /// HashSet keys compare by reference, so RecalcHoles finds duplicate regions with SetEquals
    /// rather than through the dictionary.
    /// </summary>
    public Dictionary<HashSet<AnalyticGeometry2D.Point>, List<AnalyticGeometry2D.Point>> holesHash = new Dictionary<HashSet<AnalyticGeometry2D.Point>, List<AnalyticGeometry2D.Point>>();

    public PolyTreeNode() { }

    public PolyTreeNode(List<AnalyticGeometry2D.Point> poly)
    {
        this.poly = poly;
    }

    public PolyTreeNode(List<Vector2> _poly)
    {
        poly = new List<AnalyticGeometry2D.Point>();
        for (int i = 0; i < _poly.Count; i++)
        {
            poly.Add(new EdPoint(_poly[i].x, _poly[i].y));
        }
    }

    public void ReLoadAllPoly(EditRegion region)
    {
        for (int i = 0; i < region.regions.Count; i++)
        {
            // Appends the first point when the list does not already end with it; the region lists
            // are changed in place.
            if (region.regions[i][0] != region.regions[i][region.regions[i].Count - 1])
            {
                region.regions[i].Add(region.regions[i][0]);
            }
        }

        this.Clear();
        
        for (int i = 0; i < region.regions.Count; i++)
        {
            this.Insert(region.regions[i]);
        }
        

        RecalcHoles(this, region);
    }


    public bool Insert(List<AnalyticGeometry2D.Point> _poly)
    {
        // A node with no polygon, such as the root, skips the containment test.
        if (poly != null && poly.Count != 0)
        {
            if (!Polygon.Contains(poly, _poly, false))
            {
                return false;
            }
        }

        if (childs.Count == 0)
        {
            childs.Add(new PolyTreeNode(_poly));
            tempHoles.Add(_poly);
        }
        else
        {
            for (int t = 0; t < childs.Count; t++)
            {
                // The first child that contains the polygon takes it, descending as deep as
                // containment allows.
                if (childs[t].Insert(_poly))
                {
                    return true;
                }
            }

            childs.Add(new PolyTreeNode(_poly));
            tempHoles.Add(_poly);
            PolyTreeNode newChild = childs.Last();
            List<int> delHashIdx = new List<int>(5);
            // The new polygon may enclose polygons inserted earlier at this level; those become
            // its children.
            for (int k = 0; k < childs.Count - 1; k++)
            {
                if (childs[k].poly != null && Polygon.Contains(_poly, childs[k].poly, false))
                {
                    newChild.childs.Add(childs[k]);
                    newChild.tempHoles.Add(childs[k].poly);
                    delHashIdx.Add(k);
                }
            }

            // Removing from the highest index down keeps the pending indices valid.
            for (int i = delHashIdx.Count - 1; i > -1; i--)
            {
                childs.RemoveAt(delHashIdx[i]);
                tempHoles.RemoveAt(delHashIdx[i]);
            }
        }

        // Past the containment check, insertion always succeeds.
        return true;
    }

    static void RecalcHoles(PolyTreeNode treeNode, EditRegion region)
    {
        for (int i = 0; i < treeNode.tempHoles.Count; i++)
        {
            for (int j = 0; j < treeNode.tempHoles[i].Count; j++)
            {
                // Points of the hole are tried in order until one yields a region not yet stored,
                // so each hole adds at most one entry and adds none if every region found is
                // already a key.
                ClassDef.HashAndList<AnalyticGeometry2D.Point> temp = region.CheckInOutlineRegion(treeNode.tempHoles[i][j]);
                if (temp != null)
                {
                    bool flag = true;
                    foreach (var item in treeNode.holesHash)
                    {
                        if (item.Key.SetEquals(temp.hashTable))
                        {
                            flag = false;     //区域重复
                        }
                    }
                    if (flag)
                    {
                        treeNode.holesHash.Add(temp.hashTable, temp.list);
                        break;
                    }
                }
            }
        }

        for (int k = 0; k < treeNode.childs.Count; k++)
        {
            RecalcHoles(treeNode.childs[k], region);
        }
    }

    /// <summary>
    /// Empties the lists in place, recurses into children and then detaches them.
    /// </summary>
    public void Clear()
    {
        // A node built with the parameterless constructor has a null poly. Since poly is cleared
        // in place, a list handed to the list constructor, such as a region inserted by
        // ReLoadAllPoly, is emptied too.
        if (poly == null)
        {

        }
        else
        {
            poly.Clear();
        }

        if (tempHoles == null)
        {

        }
        else
        {
            tempHoles.Clear();
        }

        if (holesHash == null)
        {

        }
        else
        {
            holesHash.Clear();
        }
 

        if (childs != null)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                childs[i].Clear();
            }
            childs.Clear();
        }
    }


    public override bool Equals(object obj)
    {
        PolyTreeNode node = obj as PolyTreeNode;
        // List<T> keeps reference equality, so nodes are equal only when they share the same poly
        // and childs list instances.
        return node != null &&
               EqualityComparer<List<AnalyticGeometry2D.Point>>.Default.Equals(poly, node.poly) &&
               EqualityComparer<List<PolyTreeNode>>.Default.Equals(childs, node.childs);
    }

    public override int GetHashCode()
    {
        // Combines the same two reference-based list hashes that Equals compares, so equal nodes
        // hash alike.
        var hashCode = -182853021;
        hashCode = hashCode * -1521134295 + EqualityComparer<List<AnalyticGeometry2D.Point>>.Default.GetHashCode(poly);
        hashCode = hashCode * -1521134295 + EqualityComparer<List<PolyTreeNode>>.Default.GetHashCode(childs);
        return hashCode;
    }
}
