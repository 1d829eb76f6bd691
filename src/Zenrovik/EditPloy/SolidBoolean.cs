/*
 * Apply clones the closed polygons of each mesh into a Node tree, runs a fixed series of clip,
 * invert and rebuild steps, then merges what is left in the first tree with MergeCoplanar and
 * writes it to the target. Split is the only place where geometry is classified or cut, for both
 * building and clipping. The trees flip and cut polygons in place, so the meshes stay untouched
 * until the final write.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Boolean operations between two closed polygon meshes (constructive solid geometry with BSP
    /// trees): each solid is split by the planes of the other and the pieces inside or outside
    /// are kept. Afterwards the pieces lying on one plane with one material are merged back into
    /// faces.
    /// </summary>
    public static class SolidBoolean
    {
        public enum Op
        {
            Union,
            Subtract,
            Intersect
        }

        /// <summary>
        /// A vertex within 0.0001 of a plane counts as lying on it, and a polygon whose vertices
        /// all lie in this band is treated as coplanar.
        /// </summary>
        const float Eps = 0.0001f;

        /// <summary>
        /// One BSP node: polygons lie on plane, and front and back hold the two half-spaces. A
        /// piece that reaches a missing back child is inside the solid; one that reaches a missing
        /// front child is outside.
        /// </summary>
        class Node
        {
            public PlaneEx plane;
            public Node front;
            public Node back;
            public List<SimplePolygon> polygons = new List<SimplePolygon>();

            public Node(List<SimplePolygon> list)
            {
                if (list != null)
                    Build(list);
            }

            /// <summary>
            /// Makes the tree describe the complement solid. Every polygon flips, each plane
            /// becomes an inverted copy, and front and back swap to match.
            /// </summary>
            public void Invert()
            {
                for (int i = 0; i < polygons.Count; i++)
                    polygons[i].Invert();
                if (plane != null)
                    plane = plane.Clone().Invert();
                if (front != null)
                    front.Invert();
                if (back != null)
                    back.Invert();
                Node t = front;
                front = back;
                back = t;
            }

            /// <summary>
            /// Returns the parts of list that lie outside this tree's solid. Coplanar pieces follow
            /// their facing: the same direction goes to front, the opposite to back. Pieces that
            /// reach a missing back child are dropped by the Clear. A node without a plane returns
            /// an unchanged copy.
            /// </summary>
            public List<SimplePolygon> ClipPolygons(List<SimplePolygon> list)
            {
                if (plane == null)
                    return new List<SimplePolygon>(list);
                List<SimplePolygon> f = new List<SimplePolygon>();
                List<SimplePolygon> b = new List<SimplePolygon>();
                for (int i = 0; i < list.Count; i++)
                    Split(plane, list[i], f, b, f, b);
                if (front != null)
                    f = front.ClipPolygons(f);
                if (back != null)
                    b = back.ClipPolygons(b);
                else
                    b.Clear();
                f.AddRange(b);
                return f;
            }

            /// <summary>
            /// Drops, in every node, the polygons that lie inside bsp's solid; the planes stay as
            /// they are and only the polygon lists shrink.
            /// </summary>
            public void ClipTo(Node bsp)
            {
                polygons = bsp.ClipPolygons(polygons);
                if (front != null)
                    front.ClipTo(bsp);
                if (back != null)
                    back.ClipTo(bsp);
            }

            public List<SimplePolygon> AllPolygons()
            {
                List<SimplePolygon> list = new List<SimplePolygon>(polygons);
                if (front != null)
                    list.AddRange(front.AllPolygons());
                if (back != null)
                    list.AddRange(back.AllPolygons());
                return list;
            }

            /// <summary>
            /// An empty node takes a copy of the first polygon's plane. Coplanar polygons stay on
            /// this node and the rest go to new or existing subtrees, which lets Apply insert
            /// polygons into a finished tree. An empty list changes nothing.
            /// </summary>
            public void Build(List<SimplePolygon> list)
            {
                if (list.Count == 0)
                    return;
                if (plane == null)
                    plane = list[0].Plane.Clone();
                List<SimplePolygon> f = new List<SimplePolygon>();
                List<SimplePolygon> b = new List<SimplePolygon>();
                for (int i = 0; i < list.Count; i++)
                    Split(plane, list[i], polygons, polygons, f, b);
                if (f.Count > 0)
                {
                    if (front == null)
                        front = new Node(null);
                    front.Build(f);
                }
                if (b.Count > 0)
                {
                    if (back == null)
                        back = new Node(null);
                    back.Build(b);
                }
            }
        }

        /// <summary>
        /// Sorts the polygon by the plane into the four lists, cutting it when it spans the plane.
        /// </summary>
        static void Split(PlaneEx plane, SimplePolygon polygon, List<SimplePolygon> coplanarFront, List<SimplePolygon> coplanarBack, List<SimplePolygon> front, List<SimplePolygon> back)
        {
            // Example: distances 0.00005, 0.3 and 0.2 set only hasFront, so the whole polygon goes
            // to front.
            bool hasFront = false, hasBack = false;
            for (int i = 0; i < polygon.GetVertexCount(); i++)
            {
                float d = plane.GetDistanceToPoint(polygon.GetVertex(i).pos);
                if (d > Eps)
                    hasFront = true;
                else if (d < -Eps)
                    hasBack = true;
            }
            if (!hasFront && !hasBack)
            {
                // A dot of zero or less (opposite or perpendicular normals) sends a coplanar
                // polygon to coplanarBack.
                if (Vector3.Dot(plane.Normal, polygon.Plane.Normal) > 0)
                    coplanarFront.Add(polygon);
                else
                    coplanarBack.Add(polygon);
                return;
            }
            if (!hasBack)
            {
                front.Add(polygon);
                return;
            }
            if (!hasFront)
            {
                back.Add(polygon);
                return;
            }
            // Here the polygon spans the plane; a null output half adds nothing.
            EditableMesh above, below;
            polygon.ClipByPlane(plane, out above, out below, null);
            for (int i = 0; above != null && i < above.GetPolygonCount(); i++)
                front.Add(above.GetPolygon(i));
            for (int i = 0; below != null && i < below.GetPolygonCount(); i++)
                back.Add(below.GetPolygon(i));
        }

        /// <summary>
        /// Reads polygon set 0 only and skips open, planeless and empty polygons; the clones keep
        /// the trees' in-place changes off the mesh.
        /// </summary>
        static List<SimplePolygon> Faces(EditableMesh mesh)
        {
            List<SimplePolygon> list = new List<SimplePolygon>();
            List<SimplePolygon> model = mesh.GetPolygons(0);
            for (int i = 0; i < model.Count; i++)
            {
                if (model[i].IsOpen() || model[i].Plane == null || model[i].IsEmpty())
                    continue;
                list.Add(model[i].Clone());
            }
            return list;
        }

        /// <summary>
        /// target becomes target op other (model canvases; both are read as closed solids).
        /// </summary>
        public static void Apply(EditableMesh target, EditableMesh other, Op op)
        {
            if (target == null || other == null)
                return;
            Node a = new Node(Faces(target));
            Node b = new Node(Faces(other));
            switch (op)
            {
                // Each solid loses the surface it has inside the other. The invert, clip, invert
                // on b then removes b's faces that lie on same-facing faces of a, so a shared
                // surface is kept once.
                case Op.Union:
                    a.ClipTo(b);
                    b.ClipTo(a);
                    b.Invert();
                    b.ClipTo(a);
                    b.Invert();
                    a.Build(b.AllPolygons());
                    break;
                // The union steps run on the complement of a, and the result is inverted back,
                // which leaves a without b's volume.
                case Op.Subtract:
                    a.Invert();
                    a.ClipTo(b);
                    b.ClipTo(a);
                    b.Invert();
                    b.ClipTo(a);
                    b.Invert();
                    a.Build(b.AllPolygons());
                    a.Invert();
                    break;
                // b keeps its parts inside a; then, with b inverted, a keeps its parts inside b.
                // The final inversion restores outward facing.
                case Op.Intersect:
                    a.Invert();
                    b.ClipTo(a);
                    b.Invert();
                    a.ClipTo(b);
                    b.ClipTo(a);
                    a.Build(b.AllPolygons());
                    a.Invert();
                    break;
            }
            target.SetModelPolygons(MergeCoplanar(a.AllPolygons()));
        }

        /// <summary>
        /// Joins pieces of one plane and one material that touch along their edges.
        /// </summary>
        public static List<SimplePolygon> MergeCoplanar(List<SimplePolygon> pieces)
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            // Each piece ends up in exactly one group, either as its seed or merged into it.
            bool[] used = new bool[pieces.Count];
            for (int i = 0; i < pieces.Count; i++)
            {
                if (used[i])
                    continue;
                used[i] = true;
                SimplePolygon group = pieces[i];
                bool grown = true;
                // A merge can make a piece scanned earlier touch the group, so passes repeat until
                // one adds nothing. Example: seed A, then order C, B, where C touches only B: pass
                // one adds B and pass two adds C.
                while (grown)
                {
                    grown = false;
                    for (int j = 0; j < pieces.Count; j++)
                    {
                        if (used[j])
                            continue;
                        SimplePolygon p = pieces[j];
                        if (p.MatID != group.MatID || !p.Plane.IsEquivalent(group.Plane))
                            continue;
                        if (SimplePolygon.IntersectionTest(group, p) == EIntersection.None)
                            continue;
                        SimplePolygon merged = group.Clone();
                        merged.Unite(p);
                        // A piece whose union comes out empty stays unused, so it can still seed
                        // or join a later group.
                        if (merged.IsEmpty())
                            continue;
                        group = merged;
                        used[j] = true;
                        grown = true;
                    }
                }
                // A group may come back as several polygons, and all of them are kept.
                result.AddRange(group.SplitIntoPieces());
            }
            return result;
        }
    }
}
