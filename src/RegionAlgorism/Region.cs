/*
 * Maintains a planar graph of points and edges and finds the faces it bounds. AddEdges splits new
 * and stored edges where they cross, and at endpoints that were snapped onto an edge. Each stored
 * edge is indexed as two half-edges, sorted by angle around their start points. CalcWeges turns
 * that index into a next-step table, and CalcRegion walks the table to trace closed faces and sort
 * them by signed area. Faces are only current after CalcWeges and then CalcRegion have run, and
 * the lookups and Attach snapping read the stored points, edges and faces.
 */
using System;
using System.Collections.Generic;
using AnalyticGeometry2D;
using ClassDef;
using Enums;
using System.Linq;
using UnityEngine;

namespace RegionAlgorism
{
    public class Region : INewPoint
    {
        /// <summary>
        /// These switches turn off the axis alignment and edge snapping steps of Attach, and every
        /// Region shares them.
        /// </summary>
        public static bool axisAttach = true;
        public static bool edgeAttach = true;

        /// <summary>
        /// These events are raised only when an edge or point actually enters or leaves the
        /// collections. They are protected, so only this class or a subclass can assign them.
        /// </summary>
        protected Action<Edge> AddEdgeEvt;
        protected Action<Edge> DelEdgeEvt;
        protected Action<Point> AddPointEvt;
        protected Action<Point> DelPointEvt;

        public static bool orthogonal = false;
        
        /// <summary>
        /// Maps each point to its stored instance, so looking up any equal point returns the one
        /// object that edges share.
        /// </summary>
        public Dictionary<Point, Point> allPoints = new Dictionary<Point, Point>();
        
        public Dictionary<Edge, Edge> allEdges = new Dictionary<Edge, Edge>();

        /// <summary>
        /// For each point, holds the half-edges leaving it, keyed by angle to the x axis in
        /// ascending order. An edge is entered twice, once from each end.
        /// </summary>
        protected Dictionary<Point, SortedDictionary<float, Edge>> sortedVectors =
            new Dictionary<Point, SortedDictionary<float, Edge>>();

        /// <summary>
        /// wedges[prev][current] gives the next point of a face walk: a walk that arrives at
        /// current from prev continues to the returned point.
        /// </summary>
        private Dictionary<Point, Dictionary<Point, Point>> wedges = new Dictionary<Point, Dictionary<Point, Point>>();

        /// <summary>
        /// Holds the faces with signed area above 0.00005, each listed in walk order.
        /// </summary>
        public List<List<Point>> regions = new List<List<Point>>();

        /// <summary>
        /// Holds the same faces keyed by their vertex sets. HashSet keys compare by reference, so
        /// the lookups scan the keys rather than hash into them.
        /// </summary>
        public Dictionary<HashSet<Point>, List<Point>> regionsHash = new Dictionary<HashSet<Point>, List<Point>>();

        /// <summary>
        /// Holds the closed walks with signed area below -0.00005, which is the orientation
        /// opposite to regions. Walks with near-zero area land in neither list.
        /// </summary>
        public List<List<Point>> outlineRegions = new List<List<Point>>();

        public Dictionary<HashSet<Point>, List<Point>> outlineRegionsHash =
            new Dictionary<HashSet<Point>, List<Point>>();
        
        public Region()
        {
        }

        /// <summary>
        /// Empties everything without raising the delete events.
        /// </summary>
        public virtual void Clear()
        {
            allPoints.Clear();
            allEdges.Clear();
            sortedVectors.Clear();
            wedges.Clear();
            regions.Clear();
            regionsHash.Clear();
            outlineRegions.Clear();
            outlineRegionsHash.Clear();
        }

        /// <summary>
        /// Returns true only when the number of bounded faces changed, so a change that keeps the
        /// count reports false. Endpoints must be RegPoint instances, because their attachEdge is
        /// read through a cast.
        /// </summary>
        public bool AddEdges(List<Edge> edges)
        {
            int origCount = regions.Count;
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsPoint || allEdges.ContainsKey(edges[i]))
                    continue;

                //解耦，如果点在线上，那么就删除线，并分成两段线段
                if (((RegPoint)edges[i].p1).attachEdge != null)
                {
                    // Both halves are passed the split edge as their sample. attachEdge is still
                    // needed for the overlap check below, so it is cleared only afterwards.
                    DelEdge(((RegPoint)edges[i].p1).attachEdge);
                    AddEdge(((RegPoint)edges[i].p1).attachEdge.p1, (RegPoint)edges[i].p1,((RegPoint)edges[i].p1).attachEdge);
                    AddEdge((RegPoint)edges[i].p1, ((RegPoint)edges[i].p1).attachEdge.p2,((RegPoint)edges[i].p1).attachEdge);

                    // If the other end of the new edge is an end of the split edge, the new edge
                    // lies along it and is already covered by the two halves, so faces are
                    // recomputed and the loop moves on to the next edge in the list.
                    if (((RegPoint)edges[i].p1).attachEdge.p1 == edges[i].p2 ||
                        ((RegPoint)edges[i].p1).attachEdge.p2 == edges[i].p2)
                    {
                        ((RegPoint)edges[i].p1).attachEdge = null;
                        CalcWeges();
                        CalcRegion();
                        continue;
                    }
                    else
                    {
                        ((RegPoint)edges[i].p1).attachEdge = null;
                    }
                }
                // Applies the same split when p2 was snapped onto an edge, with the mirror-image
                // overlap check.
                if (((RegPoint)edges[i].p2).attachEdge != null)
                {
                    DelEdge(((RegPoint)edges[i].p2).attachEdge);
                    AddEdge(((RegPoint)edges[i].p2).attachEdge.p1, (RegPoint)edges[i].p2,((RegPoint)edges[i].p2).attachEdge);
                    AddEdge((RegPoint)edges[i].p2, ((RegPoint)edges[i].p2).attachEdge.p2,((RegPoint)edges[i].p2).attachEdge);

                    if (((RegPoint)edges[i].p2).attachEdge.p1 == edges[i].p1 ||
                        ((RegPoint)edges[i].p2).attachEdge.p2 == edges[i].p1)
                    {
                        ((RegPoint)edges[i].p2).attachEdge = null;
                        CalcWeges();
                        CalcRegion();
                        continue;
                    }
                    else
                    {
                        ((RegPoint)edges[i].p2).attachEdge = null;
                    }
                }
                // Collects every stored edge that Edge.IsCross reports against the new edge,
                // including the halves created just above.
                List<Edge> crossEdges = new List<Edge>();
                foreach (var val in allEdges)
                {
                    if (Edge.IsCross(edges[i], val.Value, true))
                    {
                        crossEdges.Add(val.Key);
                    }
                }

                if (crossEdges.Count == 0)
                {
                    AddEdge(edges[i].p1, edges[i].p2, null);
                }
                else
                {
                    // Keys the crossing points by their distance from p1, so enumeration yields
                    // them in order along the new edge.
                    SortedDictionary<float, Point> crossPoints = new SortedDictionary<float, Point>();
                    for (int j = 0; j < crossEdges.Count; j++)
                    {
                        Point crossPoint = Edge.CrossPoint(edges[i], crossEdges[j]);
                        if (crossPoint == null)
                        {
                            // A null crossing point means the edges overlap, so a tip is shown and
                            // that edge is ignored.
                            CommonUtils.SetTips(true,"<color='red'> 重叠边 </color>");
                            continue;
                        }

                        // Lets a subclass substitute its own point; the base version returns the
                        // crossing point itself.
                        Point newPoint = NewPoint(crossPoint);
                        // A crossing at an existing endpoint needs no split of that edge; the new
                        // edge is still cut there.
                        if (newPoint.Equals(crossEdges[j].p1) || newPoint.Equals(crossEdges[j].p2))
                        {
                            // The stored endpoint instance is used so the pieces join the existing
                            // vertex. The indexer lets a second hit at the same distance replace
                            // the first.
                            crossPoints[Point.Distance(edges[i].p1, newPoint)] = newPoint.Equals(crossEdges[j].p1) ? crossEdges[j].p1 : crossEdges[j].p2;
                            continue;
                        }
                        crossPoints.Add(Point.Distance(edges[i].p1, newPoint), newPoint);
                        // The crossed edge is split into two halves at the new point, and each
                        // half is passed the original as its sample.
                        DelEdge(crossEdges[j]);
                        AddEdge(crossEdges[j].p1, newPoint, crossEdges[j]);
                        AddEdge(newPoint, crossEdges[j].p2, crossEdges[j]);
                    }

                    // If every crossing was an overlap, the edge itself is not added.
                    if(crossPoints.Count == 0)
                        continue;

                    // Chains the new edge through its crossing points in order. Example:
                    // (0,0)-(4,0) crossed at (1,0) and (3,0) gives the pieces (0,0)-(1,0),
                    // (1,0)-(3,0) and (3,0)-(4,0). A crossing at an end adds no zero-length piece.
                    var values = crossPoints.GetEnumerator();
                    values.MoveNext();
                    Point val = values.Current.Value;

                    if (!val.Equals(edges[i].p1))
                    {
                        AddEdge(edges[i].p1, val, null);
                    }

                    while (values.MoveNext())
                    {
                        AddEdge(val,values.Current.Value, null);
                        val = values.Current.Value;
                    }

                    if (!val.Equals(edges[i].p2))
                    {
                        AddEdge(val,edges[i].p2, null);
                    }
                }
            }

            // Faces are rebuilt once after all edges are processed; the early-continue branches
            // above rebuild them as well.
            CalcWeges();
            CalcRegion();
            if (origCount != regions.Count)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copying the dictionaries re-adds every key with its current hash, which is needed after
        /// point coordinates were changed in place. The angle index is rebuilt from the edges too,
        /// but wedges and faces are left as they are.
        /// </summary>
        public virtual void RefreshHashTable()
        {
            allPoints = new Dictionary<Point, Point>(allPoints);
            allEdges = new Dictionary<Edge, Edge>(allEdges);
            sortedVectors.Clear();
            var val = allEdges.GetEnumerator();
            while (val.MoveNext())
            {
                AddVector(val.Current.Value);
            }
        }

        /// <summary>
        /// A subclass can override this to replace a crossing point before it is used.
        /// </summary>
        public virtual Point NewPoint(Point p)
        {
            return p;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate, so callers check allPoints first.
        /// </summary>
        private void AddPoint(Point p)
        {
            allPoints.Add(p, p);
            AddPointEvt?.Invoke(p);
        }

        public void DelPoint(Point p)
        {
            if (allPoints.Remove(p))
            {
                DelPointEvt?.Invoke(p);
            }
        }

        /// <summary>
        /// sampleEdge is the edge being split, or null for pieces of a new edge. The base version
        /// ignores it and goes through the angle check in AddNonCrossEdge.
        /// </summary>
        protected virtual void AddEdge(Point p1, Point p2,Edge sampleEdge)
        {
            AddNonCrossEdge(new Edge(p1, p2));
        }

        /// <summary>
        /// Both half-edges leave the angle index even when the edge is not in allEdges; the event
        /// fires only if it was there.
        /// </summary>
        protected void DelEdge(Edge edge)
        {
            RemoveVector(edge);
            RemoveVector(new Edge(edge.p2, edge.p1));
            if (allEdges.Remove(edge))
            {
                DelEdgeEvt?.Invoke(edge);
            }
        }

        /// <summary>
        /// The edge is stored only if both half-edges fit in the angle index, meaning no stored
        /// edge leaves either endpoint in the same direction. Endpoints are swapped for the stored
        /// instances of equal points, so edges meeting at a point share one object.
        /// </summary>
        protected void AddNonCrossEdge(Edge edge)
        {
            if (AddVector(edge))
            {
                if(allEdges.ContainsKey(edge))
                    return;
                allEdges.Add(edge, edge);
                if (allPoints.ContainsKey(edge.p1))
                {
                    edge.p1 = allPoints[edge.p1];
                }
                else
                {
                    AddPoint(edge.p1);
                }

                if (allPoints.ContainsKey(edge.p2))
                {
                    edge.p2 = allPoints[edge.p2];
                }
                else
                {
                    AddPoint(edge.p2);
                }
                AddEdgeEvt?.Invoke(edge);
            }
        }

        /// <summary>
        /// Removes whatever half-edge leaves p1 at this edge's angle. Once a point's map is empty
        /// it is dropped, so CalcWeges never sees an empty vertex.
        /// </summary>
        private void RemoveVector(Edge edge)
        {
            var deg = edge.AngleToX();
            if (sortedVectors.ContainsKey(edge.p1) && sortedVectors[edge.p1].ContainsKey(deg))
            {
                if (sortedVectors[edge.p1].Remove(deg) && sortedVectors[edge.p1].Count == 0)
                {
                    sortedVectors.Remove(edge.p1);
                }
            }
        }

        /// <summary>
        /// Fewer than three edges cannot bound a face, so only the index is rebuilt and faces are cleared.
        /// </summary>
        public void CalcWithEdges()
        {
            if (allEdges.Count < 3)
            {
                sortedVectors.Clear();
                foreach (var e in allEdges.Values)
                    AddVector(e);
                wedges.Clear();
                CalcRegion();
                return;
            }

            // Rebuilds the angle index from scratch before recomputing wedges and faces.
            sortedVectors.Clear();
            var val = allEdges.GetEnumerator();
            while (val.MoveNext())
            {
                AddVector(val.Current.Value);
            }
            CalcWeges();
            CalcRegion();
        }

        /// <summary>
        /// Returns false on an angle clash at either end. If the clash is at p2, the p1 half is
        /// removed from the index again.
        /// </summary>
        protected bool AddVector(Edge edge)
        {
            // Angles are float keys, so only an exact match counts as a clash.
            var deg = edge.AngleToX();
            if (sortedVectors.ContainsKey(edge.p1))
            {
                if (sortedVectors[edge.p1].ContainsKey(deg))
                {
                    return false;
                }

                sortedVectors[edge.p1].Add(deg, edge);
            }
            else
            {
                sortedVectors.Add(edge.p1, new SortedDictionary<float, Edge> {{deg, edge}});
            }

            var edge1 = new Edge(edge.p2, edge.p1);
            var deg1 = edge1.AngleToX();
            if (sortedVectors.ContainsKey(edge1.p1))
            {
                if (sortedVectors[edge1.p1].ContainsKey(deg1))
                {
                    RemoveVector(edge);
                    return false;
                }

                sortedVectors[edge1.p1].Add(deg1, edge1);
            }
            else
            {
                sortedVectors.Add(edge1.p1, new SortedDictionary<float, Edge> {{deg1, edge1}});
            }

            return true;
        }

        /// <summary>
        /// For every vertex V, pairs each outgoing half-edge with the next one up in angle order,
        /// wrapping round, and stores wedges[that neighbour's far end][V] = this half-edge's far
        /// end. Example: V with half-edges at angles 0, 90 and 180 toward E, N and W gives
        /// wedges[N][V]=E, wedges[W][V]=N and wedges[E][V]=W.
        /// </summary>
        protected void CalcWeges()
        {
            wedges.Clear();
            var val = sortedVectors.GetEnumerator();
            while (val.MoveNext())
            {
                for (int i = 0; i < val.Current.Value.Count; i++)
                {
                    // Takes index i+1, wrapping to 0 after the last half-edge.
                    var pre = (i + 1) % val.Current.Value.Count;
                    var origKV = val.Current.Value.ElementAt(i);
                    var neighborKV = val.Current.Value.ElementAt(pre);
                    if (wedges.ContainsKey(neighborKV.Value.p2))
                        wedges[neighborKV.Value.p2].Add(origKV.Value.p1, origKV.Value.p2);
                    else
                        wedges.Add(neighborKV.Value.p2, new Dictionary<Point, Point> {{origKV.Value.p1, origKV.Value.p2}});
                }
            }
        }

        /// <summary>
        /// Each walk starts from the first remaining wedge, consumes every wedge it follows, and
        /// closes when the next point would be the starting one. Closed walks are sorted by signed
        /// area, and walks that hit a missing wedge are dropped. Every start removes a wedge, so
        /// the outer loop ends.
        /// </summary>
        protected void CalcRegion()
        {
            regions.Clear();
            regionsHash.Clear();
            outlineRegions.Clear();
            outlineRegionsHash.Clear();
            // A closed walk needs wedges keyed by at least two different points, so fewer than
            // that leaves no faces.
            if (wedges.Count < 2)
            {
                return;
            }

            while (wedges.Count > 0)
            {
                var region = new List<Point>();
                var region2 = new HashSet<Point>();
                // Seeds the walk with prev, current and next from the first remaining wedge, then
                // removes that wedge.
                var val = wedges.First();
                region.Add(val.Key);
                region2.Add(val.Key);
                region.Add(val.Value.First().Key);
                region2.Add(val.Value.First().Key);
                region.Add(val.Value.First().Value);
                region2.Add(val.Value.First().Value);

                val.Value.Remove(val.Value.First().Key);


                if (val.Value.Count == 0)
                {
                    wedges.Remove(val.Key);
                }

                do
                {
                    var pre = region[region.Count - 2];
                    if (wedges.ContainsKey(pre))
                    {
                        if (wedges[pre].ContainsKey(region[region.Count - 1]))
                        {
                            if (wedges[pre][region[region.Count - 1]] == region[0])
                            {
                                var area = CalArea(region);
                                // Near-zero areas are dropped, so collinear or degenerate walks
                                // are recorded nowhere.
                                if (area > 0.000050)
                                {
                                    regions.Add(region);
                                    regionsHash.Add(region2, region);
                                }
                                else if (area < -0.000050)
                                {
                                    outlineRegions.Add(region);
                                    outlineRegionsHash.Add(region2, region);
                                }

                                wedges[pre].Remove(region[region.Count - 1]);
                                if (wedges[pre].Count == 0)
                                {
                                    wedges.Remove(pre);
                                }

                                break;
                            }

                            var cur = wedges[pre][region[region.Count - 1]];
                            region.Add(cur);
                            region2.Add(cur);
                            // After the Add, region[Count-2] is the previous last point, so this
                            // deletes the wedge just used.
                            wedges[pre].Remove(region[region.Count - 2]);

                            if (wedges[pre].Count == 0)
                            {
                                wedges.Remove(pre);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
        }

        /// <summary>
        /// Returns the first bounded face, in dictionary order, that has p as a vertex by value
        /// equality, or null if none does. It does not test whether p lies inside a face.
        /// </summary>
        public List<Point> CheckInRegion(Point p)
        {
            List<Point> region = null;
            var val = regionsHash.GetEnumerator();
            while (val.MoveNext())
            {
                if (val.Current.Key.Contains(p))
                {
                    region = val.Current.Value;
                    break;
                }
            }

            return region;
        }

        /// <summary>
        /// Gives the axis-aligned bounding box of all stored points, or the 12 by 12 square centred
        /// on the origin when there are none. Example: points (1,2) and (4,-1) give x 1, y -1,
        /// width 3 and height 3.
        /// </summary>
        public Rect Rect()
        {
            var val = allPoints.GetEnumerator();

            float minX = 0,
                maxX = 0,
                minY = 0,
                maxY = 0;
            if (val.MoveNext())
            {
                minX = maxX = val.Current.Value.x;
                minY = maxY = val.Current.Value.y;
            }
            else
            {
                return new Rect(-6,-6,12,12);
            }

            while (val.MoveNext())
            {
                minX = Math.Min(minX, val.Current.Value.x);
                maxX = Math.Max(maxX, val.Current.Value.x);
                minY = Math.Min(minY, val.Current.Value.y);
                maxY = Math.Max(maxY, val.Current.Value.y);
            }

            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// The box centre's 2D y becomes the Vector3 z, and the given y sets the height.
        /// </summary>
        public Vector3 Center(float y = 0)
        {
            Rect val = Rect();
            return new Vector3(val.center.x, y, val.center.y);
        }

        /// <summary>
        /// Does the same vertex lookup as CheckInRegion over the outline walks, and returns both
        /// the vertex set and the ordered list.
        /// </summary>
        public HashAndList<Point> CheckInOutlineRegion(Point p)
        {
            var val = outlineRegionsHash.GetEnumerator();
            while (val.MoveNext())
            {
                if (val.Current.Key.Contains(p))
                {
                    return new HashAndList<Point>(val.Current.Key, val.Current.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the shoelace formula in double, which is positive for counterclockwise order in
        /// a y-up frame. Example: (0,0),(1,0),(1,1),(0,1) sums 0+1+1+0=2, giving 1.
        /// </summary>
        private double CalArea(List<Point> points)
        {
            var sum = 0d;
            if (points.Count < 3)
                return 0;
            for (int i = 0; i < points.Count; i++)
            {
                var end = (i + 1) % points.Count;
                sum += (double) points[i].x * points[end].y;
                sum -= (double) points[i].y * points[end].x;
            }

            return sum * 0.5;
        }

        /// <summary>
        /// Snaps p in priority order: origPoint if within pointThreshold, then the first stored
        /// point not being dragged, then, if edgeAttach is on, the foot of p on the first edge
        /// within axisThreshold, then axis alignment. flag is true for a point or edge snap and
        /// false for an axis snap. Stored points and edges must be RegPoint and RegEdge.
        /// </summary>
        public AttachPoint Attach(RegPoint p, float axisThreshold,float pointThreshold,Point fstHitPoint = null,RegPoint origPoint = null)
        {
            if (origPoint  != null && Point.Distance(p, origPoint) < pointThreshold)
                return new AttachPoint(){p = origPoint,flag = true};
            //点吸附 
            var val = allPoints.GetEnumerator();
            while (val.MoveNext())
            {
                if (((RegPoint)val.Current.Value).isDrag) continue;
                if (Point.Distance(val.Current.Value, p) < pointThreshold)
                    return new AttachPoint {p = (RegPoint)val.Current.Value, flag = true};
            }

            //点在线上
            if (edgeAttach)
            {
                var val2 = allEdges.GetEnumerator();
                while (val2.MoveNext())
                {
                    if(((RegEdge)val2.Current.Value).isDrag)continue;
                    if ((val2.Current.Value.DisToPoint(p) < axisThreshold))
                    {
                        // The foot point remembers its edge so AddEdges can later split it. It is
                        // used only if PointOnEdge accepts it within 0.00001.
                        var point = new RegPoint(val2.Current.Value.FootPoint(p)){attachEdge = (RegEdge)val2.Current.Value};
                        if (val2.Current.Value.PointOnEdge(point, 0.00001))
                        {
                            // An axis snap from the foot point takes priority but keeps the edge
                            // reference; otherwise the foot point itself is returned.
                            var fPoint = AxisAttach(point,axisThreshold,fstHitPoint);
                            if (fPoint == null)
                                return new AttachPoint { p = point, flag = true };
                            else
                            {
                                fPoint.p.attachEdge = point.attachEdge;
                                return fPoint;
                            }
                        }
                    }
                }
            }

            return AxisAttach(p, axisThreshold, fstHitPoint);
        }

        //点坐标轴吸附
        private AttachPoint AxisAttach(RegPoint p,float axisThreshold,Point fstHitPoint = null)
        {
            if (axisAttach)
            {
                float attachX = float.MinValue;
                float attachZ = float.MinValue;

                if (fstHitPoint != null)
                {
                    if (Mathf.Abs(fstHitPoint.x - p.x) < axisThreshold)
                    {
                        attachX = fstHitPoint.x;
                    }

                    if (Mathf.Abs(fstHitPoint.y - p.y) < axisThreshold)
                    {
                        attachZ = fstHitPoint.y;
                    }
                }

                var val = allPoints.GetEnumerator();
                while (val.MoveNext())
                {
                    if(((RegPoint)val.Current.Value).isDrag)continue;
                    if (Mathf.Abs(val.Current.Value.x - p.x) < axisThreshold)
                    {
                        attachX = val.Current.Value.x;
                        if (attachZ != float.MinValue)
                        {
                            return new AttachPoint
                            {
                                p = new RegPoint(attachX, attachZ),
                                flag = false,
                                Axis = Axis.XY
                            };
                        }
                    }

                    if (Mathf.Abs(val.Current.Value.y - p.y) < axisThreshold)
                    {
                        attachZ = val.Current.Value.y;
                        if (attachX != float.MinValue)
                        {
                            return new AttachPoint
                            {
                                p = new RegPoint(attachX, attachZ),
                                flag = false,
                                Axis = Axis.XY
                            };
                        }
                    }
                }

                // With only one axis matched, the other coordinate comes from p. Example: p (2.05,
                // 7), threshold 0.1 and one stored point (2, 3) give (2, 7), labelled Axis.Y.
                if (attachX == float.MinValue && attachZ == float.MinValue)
                    return null;
                if (attachX == float.MinValue)
                {
                    return new AttachPoint
                    {
                        p = new RegPoint(p.x, attachZ),
                        flag = false,
                        Axis = Axis.X
                    };
                }

                if (attachZ == float.MinValue)
                {
                    return new AttachPoint
                    {
                        p = new RegPoint(attachX, p.y),
                        flag = false,
                        Axis = Axis.Y
                    };
                }
            }
            return null;
        }
    }
}
