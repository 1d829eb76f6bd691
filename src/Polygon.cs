/*
 * Wraps a vertex list as a 2D polygon and supplies geometry helpers around it: bounding-box
 * centers, signed shoelace areas, ray-cast point and polygon containment, corner-bisector
 * offsetting, intersection by splitting edges at crossings, merging polygons that share vertices,
 * and wall-edge offsetting. Each constructor copies the vertices and then runs CalcEdges,
 * CalcMaxSize and CalcCenter in that order, because CalcCenter reads the bounds that CalcMaxSize
 * fills in. PolygonOffset uses the sign of Area to put the ring in counter-clockwise order, moves
 * each vertex along its corner direction, and reverses the result back for clockwise input.
 * CalcIntersection builds candidate regions through RegionAlgorism.Region and keeps the first
 * region whose slightly offset vertices pass Contains against both inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AnalyticGeometry2D;
using DG.Tweening;
using Newtonsoft.Json;

/// <summary>
/// An instance's edges, bounds and center are computed once in the constructor, so later edits to
/// the public vectors list do not refresh them.
/// </summary>
public class Polygon
{
    /// <summary>
    /// The List&lt;Vector2&gt; constructor copies its argument, so the caller's list and this one
    /// are separate objects.
    /// </summary>
    public List<Vector2> vectors;
    /// <summary>
    /// Holds one edge per consecutive vertex pair, so n vertices give n-1 edges; the closing edge
    /// exists only when the last vertex repeats the first.
    /// </summary>
    private List<PolygonEdge> edges;
    private float xyMaxWidth;//2D多边形体块最大宽度为xy
    /// <summary>
    /// Filled from the largest |dx| over all vertex pairs, which equals xMax - xMin.
    /// </summary>
    private float xMaxWidth;//多边形在x方向上的最大宽度
    private float yMaxWidth;//多边形在y方向上的最大宽度
    /// <summary>
    /// The bounds stay 0 for an empty vertex list because CalcMaxSize returns before setting them.
    /// </summary>
    private float xMax;
    private float xMin;
    private float yMax;
    private float yMin;
    /// <summary>
    /// Midpoint of the bounding box, not the area centroid.
    /// </summary>
    private Vector2 polygonCenter;

    /// <summary>
    /// CalcMaxSize must run before CalcCenter, since the center is built from xMin, xMax, yMin and
    /// yMax.
    /// </summary>
    public Polygon(List<Vector2> vertex2D)
    {
        vectors = new List<Vector2>(vertex2D);

        CalcEdges();
        CalcMaxSize();
        CalcCenter();
    }

    /// <summary>
    /// Only x and y of each Point are copied into new Vector2 values.
    /// </summary>
    public Polygon(List<Point> vertex2D)
    {
        vectors = new List<Vector2>();
        for (int i = 0; i < vertex2D.Count; i++)
        {
            vectors.Add(new Vector2(vertex2D[i].x, vertex2D[i].y));
        }

        CalcEdges();
        CalcMaxSize();
        CalcCenter();
    }

    public Polygon(Vector2[] vertex2D)
    {
        vectors = new List<Vector2>();
        for (int i = 0; i < vertex2D.Length; i++)
        {
            vectors.Add(vertex2D[i]);
        }

        CalcEdges();
        CalcMaxSize();
        CalcCenter();
    }
    
    public Vector2 PolygonCenter
    {
        get { return polygonCenter; }
    }
    
    public float XMaxWidth
    {
        get { return xMaxWidth; }
    }

    public float YMaxWidth
    {
        get { return yMaxWidth; }
    }

    public float XyMaxWidth
    {
        get { return xyMaxWidth; }
    }
    
    public float XMin
    {
        get { return xMin; }
    }

    public float YMax
    {
        get { return yMax; }
    }

    public float YMin
    {
        get { return yMin; }
    }

    public float XMax
    {
        get { return xMax; }
    }

    public List<PolygonEdge> Edges
    {
        get { return edges; }
    }

    /// <summary>
    /// Example: bounds x 0..4 and y 0..2 give a center of (2, 1). The local named z holds the y
    /// midpoint.
    /// </summary>
    private void CalcCenter()
    {
        float x = 0, z = 0;
        x = (xMax + xMin) / 2;
        z = (yMax + yMin) / 2;
        polygonCenter = new Vector2(x, z);
    }    
    
    /// <summary>
    /// Triangles, given as three points or as four points whose last repeats the first, use the
    /// vertex average; every other count uses the bounding-box midpoint. Example: (0,0),(3,0),(0,3)
    /// gives (1,1), while the box midpoint would be (1.5,1.5). Null or empty input returns
    /// Vector2.zero.
    /// </summary>
    public static Vector2 CalcCenter(List<Vector2> vector2s)
    {
        if (vector2s == null || vector2s.Count == 0)
        {
            return Vector2.zero;
        }

        // Unity's Vector2 == compares approximately, so a closing point that differs only by float
        // noise still counts as a repeat of the first.
        if (vector2s.Count == 3 || (vector2s.Count == 4 && vector2s[0] == vector2s[3]))
        {
            return new Vector2(
                (vector2s[0].x + vector2s[1].x + vector2s[2].x) / 3,
                (vector2s[0].y + vector2s[1].y + vector2s[2].y) / 3
            );
        }
        
        float xMax = vector2s[0].x, xMin = vector2s[0].x;
        float yMax = vector2s[0].y, yMin = vector2s[0].y;
        
        for (int i = 1; i < vector2s.Count; i++)
        {
            xMax = Mathf.Max(xMax, vector2s[i].x);
            xMin = Mathf.Min(xMin, vector2s[i].x);
            yMax = Mathf.Max(yMax, vector2s[i].y);
            yMin = Mathf.Min(yMin, vector2s[i].y);
        }
        return new Vector2((xMax + xMin) / 2, (yMax + yMin) / 2);
    }  
  
    /// <summary>
    /// Same rule over a Point array, but empty or null input yields null rather than a zero point,
    /// and the closed-triangle test uses Point's == operator.
    /// </summary>
    public static Point CalcCenter(Point[] vector2s)
    {
        if (vector2s == null || vector2s.Length == 0)
        {
            return null;
        }
        if (vector2s.Length == 3 || (vector2s.Length == 4 && vector2s[0] == vector2s[3]))
        {
            return new Point(
                (vector2s[0].x + vector2s[1].x + vector2s[2].x) / 3,
                (vector2s[0].y + vector2s[1].y + vector2s[2].y) / 3
            );
        }
        float xMax = vector2s[0].x, xMin = vector2s[0].x;
        float yMax = vector2s[0].y, yMin = vector2s[0].y;
        for (int i = 1; i < vector2s.Length; i++)
        {
            xMax = Mathf.Max(xMax, vector2s[i].x);
            xMin = Mathf.Min(xMin, vector2s[i].x);
            yMax = Mathf.Max(yMax, vector2s[i].y);
            yMin = Mathf.Min(yMin, vector2s[i].y);
        }
        return new Point((xMax + xMin) / 2, (yMax + yMin) / 2);
    }
    
    /// <summary>
    /// List&lt;Point&gt; form of the same triangle-average or box-midpoint rule; null or empty
    /// input returns null.
    /// </summary>
    public static Point CalcCenter(List<Point> vector2s)
    {
        if (vector2s == null || vector2s.Count == 0)
        {
            return null;
        }
        if (vector2s.Count == 3 || (vector2s.Count == 4 && vector2s[0] == vector2s[3]))
        {
            return new Point(
                (vector2s[0].x + vector2s[1].x + vector2s[2].x) / 3,
                (vector2s[0].y + vector2s[1].y + vector2s[2].y) / 3
            );
        }
        float xMax = vector2s[0].x, xMin = vector2s[0].x;
        float yMax = vector2s[0].y, yMin = vector2s[0].y;
        for (int i = 1; i < vector2s.Count; i++)
        {
            xMax = Mathf.Max(xMax, vector2s[i].x);
            xMin = Mathf.Min(xMin, vector2s[i].x);
            yMax = Mathf.Max(yMax, vector2s[i].y);
            yMin = Mathf.Min(yMin, vector2s[i].y);
        }
        return new Point((xMax + xMin) / 2, (yMax + yMin) / 2);
    }    
    
    /// <summary>
    /// 计算多边形的中心――取外边界值的中间
    /// </summary>
    /// <param name="vector2s"></param>
    /// <returns></returns>
    public static Vector2 CalcCenter(Vector2[] vector2s)
    {
        // Example of the box rule: (0,0),(4,0),(4,2),(0,2) has four points whose first and last
        // differ, so the result is ((4+0)/2, (2+0)/2) = (2,1).
        if (vector2s == null || vector2s.Length == 0)
        {
            return Vector2.zero;
        }
        if (vector2s.Length == 3 || (vector2s.Length == 4 && vector2s[0] == vector2s[3]))
        {
            return new Vector2(
                (vector2s[0].x + vector2s[1].x + vector2s[2].x) / 3,
                (vector2s[0].y + vector2s[1].y + vector2s[2].y) / 3
            );
        }
        float xMax = vector2s[0].x, xMin = vector2s[0].x;
        float yMax = vector2s[0].y, yMin = vector2s[0].y;
        for (int i = 1; i < vector2s.Length; i++)
        {
            xMax = Mathf.Max(xMax, vector2s[i].x);
            xMin = Mathf.Min(xMin, vector2s[i].x);
            yMax = Mathf.Max(yMax, vector2s[i].y);
            yMin = Mathf.Min(yMin, vector2s[i].y);
        }
        return new Vector2((xMax + xMin) / 2, (yMax + yMin) / 2);
    }

    /// <summary>
    /// 计算多边形的最大宽度
    /// </summary>
    private void CalcMaxSize()
    {
        // Runs over every vertex pair, so the cost grows with the square of the vertex count; the
        // pair widths end up equal to the bounding-box extents.
        int j = vectors.Count;
        //坐标最大值 和 最小值  
        if (j == 0) return;
        
        // Seeding the bounds from the first vertex rather than from 0 keeps them right when every
        // coordinate is negative.
        xMax = vectors[0].x; xMin = vectors[0].x;
        yMax = vectors[0].y; yMin = vectors[0].y;
        for (int i = 0; i < j; i++)
        {     
            xMax = Mathf.Max(xMax,vectors[i].x);
            xMin = Mathf.Min(xMin,vectors[i].x);
            yMax = Mathf.Max(yMax,vectors[i].y);
            yMin = Mathf.Min(yMin,vectors[i].y);            
            //判断计算多边形长宽
            for (int k = i+1;k<j;k++)
            {
                // The running maximum starts from the field default of 0 and reads back through
                // the property, which returns the same field.
                xMaxWidth = Mathf.Max(Mathf.Abs(vectors[i].x - vectors[k].x),XMaxWidth);
                yMaxWidth = Mathf.Max(Mathf.Abs(vectors[i].y - vectors[k].y),YMaxWidth);   
            }
            // Recomputed on every outer pass, so the value left after the final pass is the larger
            // of the two full extents.
            xyMaxWidth = Mathf.Max(XMaxWidth,YMaxWidth);
        }        
    }    

    /// <summary>
    /// 计算多边形的面积
    /// </summary>
    /// <returns>面积值，负数表示按照顺时针顺序给出的闭合点</returns>
    public float PolygonArea()
    {
        // Shoelace formula: the modulo wraps j to 0, so the closing edge is counted whether or not
        // the last vertex repeats the first, and a repeated closing vertex adds a zero term.
        // Example: (0,0),(1,0),(1,1),(0,1) sums 0+1+1+0 = 2, giving area 1; the same square listed
        // clockwise gives -1.
        float area = 0;
        if (vectors.Count < 3)
        {
            return 0;
        }
        for (int i = 0; i < vectors.Count; i++)
        {         
            int j = (i + 1) % vectors.Count;
            area += vectors[i].x * vectors[j].y;
            area -= vectors[i].y * vectors[j].x;
        }
        return area * 0.5f;
    }
    
    /// <summary>
    /// 计算多边形的面积
    /// </summary>
    /// <returns>面积值，负数表示按照顺时针顺序给出的闭合点</returns>
    public static float Area(List<Vector2> _polygon)
    {
        // Fewer than three points return 0; the Count == 0 test is already covered by Count < 3.
        if (_polygon == null || _polygon.Count < 3 || _polygon.Count == 0)
        {
            return 0;
        }
        float area = 0;
        for (int i = 0; i < _polygon.Count; i++)
        {
            int j = (i + 1) % _polygon.Count;
            area += _polygon[i].x * _polygon[j].y;
            area -= _polygon[i].y * _polygon[j].x;
        }
        return area * 0.5f;
    }   
    
    /// <summary>
    /// 计算多边形的面积
    /// </summary>
    /// <returns>面积值，负数表示按照顺时针顺序给出的闭合点</returns>
    public static float Area(List<Point> _polygon)
    {
        if (_polygon == null || _polygon.Count < 3 || _polygon.Count == 0)
        {
            return 0;
        }
        float area = 0;
        for (int i = 0; i < _polygon.Count; i++)
        {
            int j = (i + 1) % _polygon.Count;
            area += _polygon[i].x * _polygon[j].y;
            area -= _polygon[i].y * _polygon[j].x;
        }
        return area * 0.5f;
    }
    
    /// <summary>
    /// 计算多边形的面积
    /// </summary>
    /// <returns>面积值，负数表示按照顺时针顺序给出的闭合点</returns>
    public static float Area(Vector2[] _polygon)
    {
        if (_polygon == null || _polygon.Length < 3 || _polygon.Length == 0)
        {
            return 0;
        }
        float area = 0;
        for (int i = 0; i < _polygon.Length; i++)
        {
            int j = (i + 1) % _polygon.Length;
            area += _polygon[i].x * _polygon[j].y;
            area -= _polygon[i].y * _polygon[j].x;
        }
        return area * 0.5f;
    }    
    
    /// <summary>
    /// Treats x and z as the plane and ignores y, so 3D points lying on the ground plane produce
    /// the same signed area as their 2D projections.
    /// </summary>
    public static float Area(List<Vector3> _polygon)
    {
        if (_polygon == null || _polygon.Count < 3 || _polygon.Count == 0)
        {
            return 0;
        }
        float area = 0;
        for (int i = 0; i < _polygon.Count; i++)
        {
            int j = (i + 1) % _polygon.Count;
            area += _polygon[i].x * _polygon[j].z;
            area -= _polygon[i].z * _polygon[j].x;
        }
        return area * 0.5f;
    }

    
    ///点是否在多边形内
    public static bool Contains(List<Vector2> polygon, Vector2 thePoint)
    {
        // Ray casting toward +x: each edge that straddles the point's horizontal line with its
        // crossing at or right of the point flips the parity. Only edges i to i+1 are tested, so
        // the ring has to repeat its first point at the end for the closing edge to count. A true
        // answer from Edge.PointOnEdge on any edge returns true at once.
        bool isInside = false;
        for (int i = 0; i < polygon.Count - 1; i++)
        {
            if (Edge.PointOnEdge(thePoint, polygon[i], polygon[i + 1]))
            {
                return true;
            }

            // The straddle test guarantees the two y values differ, so the division cannot be by
            // zero. Example: closed square (0,0),(2,0),(2,2),(0,2),(0,0) with point (1,1): edge
            // (2,0)-(2,2) crosses at x=2 >= 1 and flips; edge (0,2)-(0,0) crosses at x=0 < 1 and
            // does not, leaving true.
            if (((polygon[i].y > thePoint.y) != (polygon[i + 1].y > thePoint.y)) && 
                (thePoint.x <= (polygon[i+1].x - polygon[i].x) * (thePoint.y - polygon[i].y) / (polygon[i + 1].y - polygon[i].y) + polygon[i].x))
            {
                isInside = !isInside;
            }
        }
        return isInside;
    } 
    
    /// <summary>
    /// 判断某点在多边形内
    /// </summary>
    /// <param name="polygon"></param>
    /// <param name="thePoint"></param>
    /// <returns></returns>
    public static bool Contains(Vector2[] polygon, Vector2 thePoint)
    {
        // Array form of the same parity test; the array cannot grow, so an open array is tested
        // without its closing edge.
        bool isInside = false;
        for (int i = 0; i < polygon.Length - 1; i++)
        {
            if (Edge.PointOnEdge(thePoint, polygon[i], polygon[i + 1]))
            {
                return true;
            }

            if (((polygon[i].y > thePoint.y) != (polygon[i + 1].y > thePoint.y)) && 
                (thePoint.x <= (polygon[i+1].x - polygon[i].x) * (thePoint.y - polygon[i].y) / (polygon[i + 1].y - polygon[i].y) + polygon[i].x))
            {
                isInside = !isInside;
            }
        }
        return isInside;
    }    

    /// <summary>
    /// 判断某点在多边形内
    /// </summary>
    /// <param name="polygon"></param>
    /// <param name="thePoint"></param>
    /// <returns></returns>
    public static bool Contains(List<Point> polygon, Point thePoint)
    {
        // A three-point list gets its first point appended here so the closing edge is tested; the
        // append changes the caller's list.
        bool isInside = false;
        if (polygon.Count == 3) polygon.Add(polygon[0]);
        for (int i = 0; i < polygon.Count - 1; i++)
        {
            if (Edge.PointOnEdge(thePoint, polygon[i], polygon[i + 1]))
            {
                return true;
            }

            if (((polygon[i].y > thePoint.y) != (polygon[i + 1].y > thePoint.y)) && 
                (thePoint.x <= (polygon[i+1].x - polygon[i].x) * (thePoint.y - polygon[i].y) / (polygon[i + 1].y - polygon[i].y) + polygon[i].x))
            {
                isInside = !isInside;
            }
        }
        return isInside;
    }    
    
    /// <summary>
    /// Builds a ring from each edge's p1, closes it if the ends differ, and asks the
    /// List&lt;Point&gt; pair overload, with checkCross left false, whether ring b lies inside ring
    /// a.
    /// </summary>
    internal static bool Contains(List<DHEdge> a, List<DHEdge> b)
    {
        
        List<Point> polyA = new List<Point>(a.Count + 1);
        List<Point> polyB = new List<Point>(b.Count + 1);
        
        for (int i = 0; i < a.Count; i++)
            polyA.Add(a[i].p1);

        for (int i = 0; i < b.Count; i++)
            polyB.Add(b[i].p1);

        if (polyA[0] != polyA[polyA.Count - 1])
            polyA.Add(polyA[0]);

        if (polyB[0] != polyB[polyB.Count - 1])
            polyB.Add(polyB[0]);

        return Contains(polyA, polyB);
    }       
    
    internal static bool Contains(List<DHEdge> a, Vector3 p)
    {
        // The point is taken from p.x and p.z. The ring is closed here if it is not already, so
        // the edge from the last p1 back to the first is tested too.
        List<Point> polyA = new List<Point>(a.Count + 1);
        // Only x and z of p are used, matching the ground-plane convention of Area(List<Vector3>).
        Point point = new Point(p.x, p.z);

        for (int i = 0; i < a.Count; i++)
            polyA.Add(a[i].p1);

        if (polyA.Count > 0 && polyA[0] != polyA[polyA.Count - 1])
            polyA.Add(polyA[0]);

        return Contains(polyA, point);
    }   
    
    /// <summary>
    /// Tests whether polyB lies inside polyA. The closing duplicate is dropped before the sets are
    /// built, so a ring and its open form give the same set. Equal vertex sets, or B's corners all
    /// being corners of A, return false, so a polygon never counts as containing itself. Each B
    /// vertex must then pass the point test, and with checkCross any edge pair reported by
    /// Edge.IsCross rejects.
    /// </summary>
    internal static bool Contains(List<Point> polyA, List<Point> polyB, bool checkCross = false)
    {
        HashSet<Point> setA;
        if (polyA[0] == polyA[polyA.Count - 1])
            setA = new HashSet<Point>(polyA.GetRange(0, polyA.Count - 1));
        else
            setA = new HashSet<Point>(polyA);

        HashSet<Point> setB;
        if (polyB[0] == polyB[polyB.Count - 1])
            setB = new HashSet<Point>(polyB.GetRange(0, polyB.Count - 1));
        else
            setB = new HashSet<Point>(polyB);

        if (setA.SetEquals(setB))
            return false;

        if (setB.IsSubsetOf(setA))
            return false;

        // The closing duplicate of polyB, if present, is tested a second time, which does not
        // change the result.
        for (int i = 0; i < polyB.Count; i++)
        {
            if (!Contains(polyA, polyB[i]))
                return false;
        }

        if (checkCross)
        {
            // Both edge loops stop one short of the end, so they assume each ring already repeats
            // its first point.
            for (int i = 0; i < polyA.Count - 1; i++)
            {
                for (int j = 0; j< polyB.Count-1;j++)
                {
                    if (Edge.IsCross(polyA[i], polyA[i + 1], polyB[j], polyB[j + 1]))
                        return false;
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// 多边形偏移
    /// </summary>
    /// <param name="polygon">输入多边形（顺逆时针都行）,不限制闭合还是不闭合，闭合的话会将它闭合</param>
    /// <param name="offsetValue">偏移值，负值向外偏移</param>
    public static Vector2[] PolygonOffset(List<Point> polygon, float offsetValue)
    {
        // Converts Points to Vector2 by x and y and defers to the Vector2[] overload.
        Vector2[] vector2S = new Vector2[polygon.Count];
        for (int i = 0; i < vector2S.Length; i++)
        {
            vector2S[i] = new Vector2(polygon[i].x, polygon[i].y);
        }
        return PolygonOffset(vector2S, offsetValue);
    }   
    /// <summary>
    /// 多边形偏移
    /// </summary>
    /// <param name="polygon">输入多边形（顺逆时针都行）,不限制闭合还是不闭合，闭合的话会将它闭合</param>
    /// <param name="offsetValue">偏移值，负值向外偏移</param>
    public static Vector2[] PolygonOffset(Point[] polygon, float offsetValue)
    {
        // Same conversion for a Point array.
        Vector2[] vector2S = new Vector2[polygon.Length];
        for (int i = 0; i < vector2S.Length; i++)
        {
            vector2S[i] = new Vector2(polygon[i].x, polygon[i].y);
        }
        return PolygonOffset(vector2S, offsetValue);
    }
    
    /// <summary>
    /// 多边形偏移
    /// </summary>
    /// <param name="polygon">输入多边形（顺逆时针都行）,不限制闭合还是不闭合，闭合的话会将它闭合</param>
    /// <param name="offsetValue">偏移值，负值向外偏移</param>
    public static Vector2[] PolygonOffset(Vector2[] polygon, float offsetValue)
    {
        // Returns the caller's own array instance, not a copy, when no offset is asked for.
        if (offsetValue == 0)
        {
            return polygon;
        }

        Stack<float> offsetValues = new Stack<float>();//存储要偏移的值
        Vector2[] polygonCW = new Vector2[polygon.Length];
        // The sign of the shoelace area decides the winding; clockwise input is copied in reverse
        // so the corner logic below always sees counter-clockwise order. Reversing a closed ring
        // keeps it closed because the first and last points swap.
        bool isCW = Area(polygon) < 0;//是否是顺时针排序

        //逆时针排列
        if (isCW)
        {
            for (int i = 0; i < polygon.Length; i++)
            {
                polygonCW[i] = polygon[polygon.Length - i - 1];
            }
        }
        else
        {
            for (int i = 0; i < polygon.Length; i++)
            {
                polygonCW[i] = polygon[i];
            }
        }
        offsetValues.Push(offsetValue);

        // The temporary polygon supplies the edges; for a closed ring these run from vertex 0 back
        // around to the start, one edge per distinct vertex.
        Polygon tmpPolygon = new Polygon(polygonCW);

        bool isClose = (polygonCW[0] == polygonCW[polygonCW.Length - 1]);//是否是闭合多边形
        List<OffsetEdge> offsetValueAvailable = new List<OffsetEdge>();
        List<Vector2>offsetP = new List<Vector2>();
        List<Vector2> offsetLine = new List<Vector2>();//偏移方向判断
        //根据是否闭合做分别的内外偏移算法，本质位移方向都是指向顺时针前一条边的外角平分线和逆时针后一条边的外角平分线的交线 即要计算这两条直线的交点与原来的点的距离。
        if (isClose)
        {
            // At vertex Edges[i].P1, p1 points back along the previous edge and p2 forward along
            // edge i; their sum bisects the corner. Example on the ring
            // (0,0),(1,0),(1,1),(0,1),(0,0): at (0,0), p1=(0,1) and p2=(1,0), cross = -1, so the
            // direction is (1,1), pointing into the square. At reflex corners the cross is
            // positive and the sum is negated, so the direction again points to the interior side.
            for (int i = 0; i < tmpPolygon.Edges.Count; i++)
            {
                //前一条边
                int pixv = i - 1;
                if (pixv == -1) pixv = tmpPolygon.Edges.Count - 1;
                Vector2 p1 = (tmpPolygon.Edges[pixv].P1 - tmpPolygon.Edges[pixv].P2).normalized;
                Vector2 p2 = (tmpPolygon.Edges[i].P2 - tmpPolygon.Edges[i].P1).normalized;
                float cross = p1.x * p2.y - p1.y * p2.x;//叉乘
                if (cross < 0)//逆时针
                {
                    offsetP.Add(tmpPolygon.Edges[i].P1);
                    offsetLine.Add(p1 + p2);
                }
                else if (cross == 0)
                {
                    // Collinear edges have no corner to bisect. When the edge runs straight on
                    // (angle 0) the direction is p2 turned +90 degrees, the left side of travel;
                    // when the path doubles back, the vertex is stored twice, with p2 turned -90
                    // and +90 degrees.
                    float angle = Vector2.Angle(tmpPolygon.Edges[pixv].P2 - tmpPolygon.Edges[pixv].P1, p2);
                    if (angle == 0)
                    {
                        offsetP.Add(tmpPolygon.Edges[i].P1);
                        offsetLine.Add(Matrix4x4.Rotate(Quaternion.AngleAxis(90, Vector3.forward)) * p2);
                    }
                    else
                    {
                        offsetP.Add(tmpPolygon.Edges[i].P1);
                        offsetLine.Add(Matrix4x4.Rotate(Quaternion.AngleAxis(-90, Vector3.forward)) * p2);
                        offsetP.Add(tmpPolygon.Edges[i].P1);
                        offsetLine.Add(Matrix4x4.Rotate(Quaternion.AngleAxis(90, Vector3.forward)) * p2);
                    }
                }
                else //顺时针
                {
                    offsetP.Add(tmpPolygon.Edges[i].P1);
                    offsetLine.Add(-(p1 + p2));
                }
            }
        }
        else
        {
            Debug.Log("未闭合");
            Debug.Log("未实现未闭合多边形偏移算法");//未实现
        }

        //计算最大偏移量
        for (int i = 0; i < offsetP.Count; i++)
        {
            //指向下一个偏移点
            int pixv = (i + 1) % offsetP.Count;
            // Checks each offset ray against the next one to bound how far the offset can go
            // before the two rays meet and the edge between them collapses.
            float cross = offsetLine[i].x * offsetLine[pixv].y - offsetLine[i].y * offsetLine[pixv].x;
            if (Mathf.Abs(cross) < 0.00001f)//判断两直线是否平行
            {
                // Nearly parallel rays pointing opposite ways get a maximum of 0; same-direction
                // parallel rays get no limit. float.MinValue as the minimum means the minimum
                // check below never rejects these entries.
                if (Vector2.Angle(offsetLine[i], offsetLine[pixv]) > 179)
                {
                    offsetValueAvailable.Add(new OffsetEdge(i, pixv, 0, float.MinValue));
                }
                else
                {
                    offsetValueAvailable.Add(new OffsetEdge(i, pixv, float.MaxValue, float.MinValue));
                }

            }
            else if ((cross > 0 && isCW) || (cross < 0 && !isCW))//方向相同//计算最大偏移量
            {
                // The two rays cannot be parallel here because that case was handled above, so
                // CalCross never divides by a zero slope difference.
                Vector2 crossPoint = CalCross(offsetP[i], offsetLine[i], offsetP[pixv], offsetLine[pixv]);//两条计算出来的直线的交点
                float maxOffset = PolygonEdge.DisPointToEdge(offsetP[i], offsetP[pixv], crossPoint);
                offsetValueAvailable.Add(new OffsetEdge(i, pixv, maxOffset, float.MinValue));
            }
            else//方向相反
            {
                Vector2 crossPoint = CalCross(offsetP[i], offsetLine[i], offsetP[pixv], offsetLine[pixv]);
                float minOffset = -PolygonEdge.DisPointToEdge(offsetP[i], offsetP[pixv], crossPoint);//最小偏移量
                offsetValueAvailable.Add(new OffsetEdge(i, pixv, float.MaxValue, minOffset));
            }
        }

        //偏移量约束
        for (int i = 0; i < offsetValueAvailable.Count; i++)
        {
            if (offsetValue < offsetValueAvailable[i].minOffset)
            {
                CommonUtils.SetLog("取消偏移，返回原多边形。应该再进行循环，以计算退化边");
                return polygonCW;
            }
        }

        //计算偏移后的点
        Vector2[] offsetVector2s = new Vector2[offsetP.Count + 1];
        for (int i = 0; i < offsetP.Count; i++)
        {
            //计算偏移角
            int pixv = (i + 1) % offsetP.Count;
            // Moving a vertex along its direction by d / sin(angle to the next edge) shifts that
            // edge by a perpendicular distance d. Example: at the square corner (0,0) the
            // direction (1,1) meets edge (1,0) at 45 degrees, sin = 0.7071; offsetValue -0.1 moves
            // the vertex 0.1414 along (1,1) to (0.1, 0.1).
            Vector2 dis = (offsetP[pixv] - offsetP[i]).normalized;
            float angle = Vector2.Angle(dis, offsetLine[i]) * Mathf.Deg2Rad;
            float offsetI = Mathf.Sin(angle);
            offsetVector2s[i] = offsetP[i] + (offsetLine[i].normalized * (-offsetValue / offsetI));
        }
        offsetVector2s[offsetVector2s.Length - 1] = offsetVector2s[0];
        //判断是否要反向
        if (isCW)
        {
            // Reversing puts clockwise input back in its own order, and the closing duplicate
            // keeps the reversed ring closed.
            Array.Reverse(offsetVector2s);
        }

        return offsetVector2s;
    }
    
    /// <summary>
    /// Each consecutive vertex pair, wrapping from last to first, becomes a DHEdge that is
    /// registered on its matching source edge and shifted by half that edge's width along its
    /// normal. Neighbouring edges are then chamfered in turn, and if any chamfer fails the gaps are
    /// bridged by ReCalEdges.
    /// </summary>
    public static List<DHEdge> T_WallOffset(List<Point> polygon, Dictionary<Edge, Edge> allEdges)
    {
        List<DHEdge> eds = new List<DHEdge>(polygon.Count);
        for (int i = 0; i < polygon.Count; i++)
        {
            DHEdge ed = new DHEdge(new DHPoint(polygon[i]), new DHPoint(polygon[(i + 1) % polygon.Count]));
            // The lookup relies on Edge's equality to match the newly built edge; a Dictionary
            // indexer throws KeyNotFoundException when no key matches.
            DHEdge raw = (DHEdge)allEdges[ed];
            raw.wallEdges.Add(ed);
            eds.Add(ed);


            // Both endpoints move by the same vector, so the edge keeps its direction and length;
            // Refresh runs after the endpoints change.
            Vector2 dir = ed.normal.normalized * raw.width / 2;
            ed.p1.x += dir.x;
            ed.p1.y += dir.y ;
            ed.p2.x += dir.x;
            ed.p2.y += dir.y ;
            ed.Refresh();
        }

        bool needRecalc = false;
        for (int i = 0; i < eds.Count; i++)
        {
            // Every edge is chamfered with its successor, the last one with the first, and a
            // single failure is enough to trigger the rebuild.
            if(!eds[i].Chamfer(eds[(i + 1) % eds.Count]))
                needRecalc = true;
        }

        if (needRecalc)
            return ReCalEdges(eds);

        return eds;
    }

    /// <summary>
    /// 处理退化位置，加多边形共线的时候
    /// </summary>
    /// <param name="eds"></param>
    /// <returns></returns>
    static List<DHEdge> ReCalEdges(List<DHEdge> eds)
    {
        // Keeps every edge in order and, wherever one edge's p2 differs from the next edge's p1,
        // inserts a bridging edge between them, so the result forms a connected chain. The extra
        // capacity only sizes the list up front.
        List<DHEdge> re = new List<DHEdge>(eds.Count + 5);
        for (int i = 0; i < eds.Count; i++)
        {
            re.Add(eds[i]);

            if (eds[i].p2 != eds[(i + 1) % eds.Count].p1)
                re.Add(new DHEdge(eds[i].p2, eds[(i + 1) % eds.Count].p1));
        }
        return re;
    }

    /// <summary>
    /// 两条直线交点
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="dir1"></param>
    /// <param name="p2"></param>
    /// <param name="dir2"></param>
    /// <returns></returns>
    private static Vector2 CalCross(Vector2 p1, Vector2 dir1, Vector2 p2, Vector2 dir2)
    {
        // Lines are p + t*dir. When one direction is vertical (|x| < 1e-7) its x is fixed and y
        // comes from the other line's slope and intercept; otherwise the two slope-intercept forms
        // are solved. Example: p1=(0,0), dir1=(1,1) and p2=(2,0), dir2=(-1,1) give s=1, c=0 and
        // s=-1, c=2, so x = (0-2)/(-1-1) = 1 and y = 1.
        Vector2 result = new Vector2(0, 0);
        if (Mathf.Abs(dir1.x) < 1e-7)
        {
            result.x = p1.x;
            double s2 = (double)dir2.y / (double)dir2.x;
            double c2 = p2.y - s2 * p2.x;
            result.y = (float)(s2 * p1.x + c2);
            return result;
        }
        if (Mathf.Abs(dir2.x) < 1e-7)
        {
            result.x = p2.x;
            double s1 = (double)dir1.y / (double)dir1.x;
            double c1 = p1.y - s1 * p1.x;
            result.y = (float)(s1 * p2.x + c1);
            return result;
        }
        // Double precision is used for slopes and intercepts before the result is rounded back to
        // float.
        double s_1 = (double)dir1.y / (double)dir1.x;
        double s_2 = (double)dir2.y / (double)dir2.x;
        double c_1 = p1.y - s_1 * p1.x;
        double c_2 = p2.y - s_2 * p2.x;

        result.x = (float)((c_1 - c_2) / (s_2 - s_1));
        result.y = (float)(s_1 * result.x + c_1);
        return result;
    }
    
     /// <summary>
    /// 计算多边形交
    /// </summary>
    /// <param name="toClip"></param>
    /// <param name="poly"></param>
    /// <returns></returns>
    public static List<Vector2> CalcIntersection(Vector2[] toClip, Vector2[] poly)
    {
        // Each input becomes an edge list, closed with a wrapping edge only when it does not
        // already repeat its first point. Every crossing between the two edge sets is recorded
        // against both edges, each edge is split at its crossings, and all pieces go to
        // RegionAlgorism.Region. The first region whose offset vertices lie inside both inputs is
        // returned as an open vertex list; otherwise the result is null.
        List<Edge> toClipListeEdges = new List<Edge>();
        List<Edge> polyListEdges = new List<Edge>();
        if (toClip[0] == toClip[toClip.Length - 1])
        {
            for (int i = 0; i < toClip.Length - 1; i++)
            {
                toClipListeEdges.Add(new Edge(toClip[i], toClip[i+1]));
            }
        }
        else
        {
            for (int i = 0; i < toClip.Length; i++)
            {
                toClipListeEdges.Add(new Edge(toClip[i], toClip[(i+1) % (toClip.Length)]));
            }
        }
        if (poly[0] == poly[poly.Length - 1])
        {
            for (int i = 0; i < poly.Length - 1; i++)
            {
                polyListEdges.Add(new Edge(poly[i], poly[i+1]));
            }
        }
        else
        {
            for (int i = 0; i < poly.Length; i++)
            {
                polyListEdges.Add(new Edge(poly[i], poly[(i+1) % (poly.Length)]));
            }
        }
        //key为i value为所有的交叉点
        Dictionary<int, List<Point>> toClipListeEdgeIntersectionPoint = new Dictionary<int,List<Point>>();
        //key为j value为所有的交叉点
        Dictionary<int, List<Point>> polyListEdgeIntersectionPoint = new Dictionary<int,List<Point>>();
        //存储每条线含有交叉点的边
        for (int i = 0; i < toClipListeEdges.Count; i++)
        {
            for (int j = 0; j < polyListEdges.Count; j++)
            {
                if (Edge.IsCross(toClipListeEdges[i], polyListEdges[j])){
                    Point Cpoint = Edge.CrossPoint(toClipListeEdges[i], polyListEdges[j]);
                    if (toClipListeEdgeIntersectionPoint.ContainsKey(i))
                    {
                        toClipListeEdgeIntersectionPoint[i].Add(Cpoint);
                    }
                    else
                    {
                        toClipListeEdgeIntersectionPoint.Add(i, new List<Point> { Cpoint });
                    }
                    if (polyListEdgeIntersectionPoint.ContainsKey(j))
                    {
                        polyListEdgeIntersectionPoint[j].Add(Cpoint);
                    }
                    else
                    {
                        polyListEdgeIntersectionPoint.Add(j, new List<Point> { Cpoint });
                    }
                }
            }
        }
        List<Edge> allEdge = new List<Edge>();
        for (int i = 0; i < toClipListeEdges.Count; i++)
        {
            //该线包含交叉点
            if (toClipListeEdgeIntersectionPoint.ContainsKey(i))
            {
                List<Point> points = toClipListeEdgeIntersectionPoint[i];
                // Crossing points keep the order in which the other polygon's edges were scanned;
                // only the choice of the leading endpoint depends on distance. With one crossing
                // both distances are equal, so the else branch gives the pieces p2 to crossing and
                // crossing to p1.
                if(Vector2.Distance(new Vector2(toClipListeEdges[i].p1.x, toClipListeEdges[i].p1.y), new Vector2(points[0].x, points[0].y))
                    <
                    Vector2.Distance(new Vector2(toClipListeEdges[i].p1.x, toClipListeEdges[i].p1.y), new Vector2(points[points.Count - 1].x, points[points.Count - 1].y)))
                {
                    // Insert and Add change the list stored in the dictionary, which is read only
                    // once here, so nothing else sees the endpoints.
                    points.Insert(0, toClipListeEdges[i].p1);
                    points.Add(toClipListeEdges[i].p2);
                }
                else
                {
                    points.Insert(0, toClipListeEdges[i].p2);
                    points.Add(toClipListeEdges[i].p1);
                }
                
                for (int k = 0; k < points.Count-1; k++)
                {
                    allEdge.Add(new Edge(points[k], points[k+1]));
                }
            }
            else
            {
                allEdge.Add(toClipListeEdges[i]);
            }
        }
        for (int i = 0; i < polyListEdges.Count; i++)
        {
            //该线包含交叉点
            if (polyListEdgeIntersectionPoint.ContainsKey(i))
            {
                List<Point> points = polyListEdgeIntersectionPoint[i];
                // The Vector2 arguments convert implicitly to Vector3 with z = 0, so
                // Vector3.Distance gives the same value as Vector2.Distance.
                if(Vector2.Distance(new Vector2(polyListEdges[i].p1.x, polyListEdges[i].p1.y), new Vector2(points[0].x, points[0].y))
                    <
                    Vector3.Distance(new Vector2(polyListEdges[i].p1.x, polyListEdges[i].p1.y), new Vector2(points[points.Count - 1].x, points[points.Count - 1].y)))
                {
                    points.Insert(0, polyListEdges[i].p1);
                    points.Add(polyListEdges[i].p2);
                }
                else
                {
                    points.Insert(0, polyListEdges[i].p2);
                    points.Add(polyListEdges[i].p1);
                }
                for (int k = 0; k < points.Count-1; k++)
                {
                    allEdge.Add(new Edge(points[k], points[k+1]));
                }
            }
            else
            {
                allEdge.Add(polyListEdges[i]);
            }
        }
        RegionAlgorism.Region region = new RegionAlgorism.Region();
        // Regions are scanned only when AddEdges returns true; a false return logs and falls
        // through to null.
        bool hasError = region.AddEdges(allEdge);
        if (hasError)
        {
            for (int i = 0; i < region.regions.Count; i++)
            {
                bool isCorrectRegion = true;
                // The region is rebuilt and offset again for every j, and j picks the offset copy
                // of vertex j. Because poly1 is closed, the offset result has one more entry than
                // the region, so j stays in range.
                for (int j = 0; j < region.regions[i].Count; j++)
                {
                    List<Vector2> poly1 = new List<Vector2>();
                    for (int k = 0; k < region.regions[i].Count; k++)
                    {
                        poly1.Add(new Vector2(region.regions[i][k].x, region.regions[i][k].y));
                    }
                    poly1.Add(poly1[0]);
                    // A -0.01 offset moves each vertex a small step along its corner direction, so
                    // the test point sits off the shared boundary where Contains could go either
                    // way.
                    Vector2 testV2 = PolygonOffset(poly1.ToArray(), -0.01f)[j];
                    if (!Polygon.Contains(toClip, testV2) || !Contains(poly, testV2))
                    {
                        isCorrectRegion = false;
                        break;
                    }
                }
                if (isCorrectRegion)
                {
                    List<Vector2> correctRegion = new List<Vector2>();
                    for (int j = 0; j < region.regions[i].Count; j++)
                    {
                        correctRegion.Add(new Vector2(region.regions[i][j].x, region.regions[i][j].y));
                    }
                    return correctRegion;
                }
            }
        }
        else
        {
            Debug.Log("ERR");
        }
        return null;
    }

    /// <summary>
    /// Polygon是否紧邻
    /// </summary>
    /// <returns></returns>
    public static int Adjacent(Vector2[] polygon1, Vector2[] polygon2,float threshold)
    {
        // Counts every vertex pair closer than threshold, so one vertex near two others adds 2,
        // and a closed ring's duplicated first point can count a shared corner twice.
        int hasC = 0;
        for (int i = 0; i < polygon1.Length; i++)
        {
            for(int j = 0; j < polygon2.Length; j++)
            {
                if (Vector2.Distance(polygon1[i], polygon2[j]) < threshold)
                {
                    hasC++;
                }
            }
        }
        return hasC;
    }
    
    /// <summary>
    /// 合并polygon
    /// </summary>
    /// <param name="polygon1"></param>
    /// <param name="polygon2"></param>
    /// <returns></returns>
    public static Vector2[] MergePolygon(Vector2[] polygon1, Vector2[] polygon2)
    {
        // Swaps so that polygon1 has at least as many vertices, then pairs up vertices closer than
        // 0.05. The result has polygon1's length: polygon1's unshared vertices stay at their own
        // indices, shared indices are recorded in hadAdd, and those slots are filled from
        // polygon2's unshared vertices.
        Vector2[]  mergePolygon = null;
        if (polygon2.Length > polygon1.Length)
        {
            mergePolygon = polygon1;
            polygon1 = polygon2;
            polygon2 = mergePolygon;
        }
        List<IndexPair> intersectionIndex = new List<IndexPair>();
        //求polygon1与polygon2重合的点的序号关系
        for (int i = 0; i < polygon1.Length; i++)
        {
            for (int j = 0; j < polygon2.Length; j++)
            {
                if (Vector2.Distance(polygon1[i], polygon2[j]) < 0.05f)
                {
                    intersectionIndex.Add(new IndexPair(i, j));
                }

            }
        }
        mergePolygon = new Vector2[polygon1.Length];
        int arraycount = 0;
        List<int> hadAdd = new List<int>();
        for (int i = 0; i < polygon1.Length; i++)
        {
            bool hasInter = false;
            for (int j = 0; j < intersectionIndex.Count; j++)
            {
                if (i == intersectionIndex[j].ind1)
                {
                    hasInter = true;
                    // The break after the first match means each shared polygon1 index is recorded
                    // once, in ascending order.
                    hadAdd.Add(i);
                    break;
                }
            }
            if (!hasInter)
            {
                mergePolygon[arraycount] = polygon1[i];
            }
            // The counter advances for every i, so it always equals i and unshared vertices keep
            // their original slots.
            arraycount++;
        }
        arraycount = 0;
        //polyon2与polygon1端点数相同
        if (polygon1.Length == polygon2.Length)
        {
            // With equal counts, polygon2's unshared vertex i writes to slot i, overwriting
            // whatever polygon1 left there.
            for (int i = 0; i < polygon2.Length; i++)
            {
                bool hasInter = false;
                for (int j = 0; j < intersectionIndex.Count; j++)
                {
                    if (i == intersectionIndex[j].ind2)
                    {
                        hasInter = true;
                        break;
                    }
                }
                if (!hasInter)
                {
                    mergePolygon[arraycount] = polygon2[i];
                }
                arraycount++;
            }
        }
        else//polygon1与polygon2端点数不相同
        {
            //当面积大于0的时候是逆时针，当是顺时针的时候需要补充完整
            float area = Area(polygon2);
            Debug.Log("area: " + area);

            // Only polygon2 with area <= 0 is copied here: it is walked backward from its last
            // point down to index 1, and each unshared vertex takes the next hadAdd slot in order
            // until the slots run out.
            if (area <= 0)
            {
                int mergecount = 0;
                for (int i = polygon2.Length - 1; i > 0; i--)
                {
                    bool hasInter = false;
                    for (int j = 0; j < intersectionIndex.Count; j++)
                    {
                        if (i == intersectionIndex[j].ind2)
                        {
                            hasInter = true;

                            break;
                        }
                    }
                    if (!hasInter)
                    {
                        if (mergecount >= hadAdd.Count)
                        {
                            break;
                        }
                        arraycount = hadAdd[mergecount];
                        mergePolygon[arraycount] = polygon2[i];
                        mergecount++;
                    }
                    arraycount++;
                }
            }
        }
        // The final slot copies slot 0 so the merged ring is closed.
        mergePolygon[polygon1.Length - 1] = mergePolygon[0];
        return mergePolygon;
    }

    /// <summary>
    /// 获取相交两条线的index
    /// </summary>
    /// <param name="searthIndex"></param>
    /// <param name="indexPairs"></param>
    /// <returns></returns>
    static IndexPair GetIndexPair(int searthIndex, int inWhichPoligon, List<IndexPair> indexPairs)
    {
        // Linear search by ind1 when inWhichPoligon is 1, otherwise by ind2. The first match wins,
        // and (-1,-1) means none was found.
        IndexPair result = new IndexPair(-1, -1);
        if (inWhichPoligon == 1)
        {
            for (int i = 0; i < indexPairs.Count; i++)
            {
                if (indexPairs[i].ind1 == searthIndex)
                {
                    return indexPairs[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < indexPairs.Count; i++)
            {
                if (indexPairs[i].ind2 == searthIndex)
                {
                    return indexPairs[i];
                }
            }
        }
        return result;

    }

    /// <summary>
    /// 距离相近的相邻的两条线都没有平行的情况，就进行倒交操作
    /// </summary>
    /// <param name="e1"></param>
    /// <param name="e2"></param>
    /// <returns></returns>
    static bool Chamfer(PolygonEdge e1, PolygonEdge e2)
    {
        // Only an exact 0-degree angle between the two directions is refused; edges pointing
        // exactly opposite ways go on to the intersection. Both edges are PolygonEdge objects, so
        // the endpoint updates below change the caller's edges, and the setters recompute their
        // lengths.
        if (Vector2.Angle(e1.P2 - e1.P1, e2.P2 - e2.P1) == 0)
        {
            CommonUtils.SetLog("两直线平行,未倒角");
            return false;
        }
        
        //求交点
        Vector2 crossP = new Vector2();
        // Vertical edges are handled apart so the slope division never sees a zero dx; both lines
        // are treated as infinite, so the crossing may lie beyond either segment.
        if (e1.P1.x == e1.P2.x)
        {
            crossP.x = e1.P1.x;
            double k2 = (double)(e2.P2.y - e2.P1.y) / (double)(e2.P2.x - e2.P1.x);
            double b2 = e2.P1.y - k2 * e2.P1.x;
            double y = k2 * e1.P1.x + b2;
            crossP.y = (float)y;
        }
        else if (e2.P1.x == e2.P2.x)
        {
            crossP.x = e2.P1.x;
            double k1 = (double)(e1.P2.y - e1.P1.y) / (double)(e1.P2.x - e1.P1.x);
            double b1 = e1.P1.y - k1 * e1.P1.x;
            double y = k1 * e2.P1.x + b1;
            crossP.y = (float)y;
        }
        else
        {
            double k1 = (double)(e1.P2.y - e1.P1.y) / (double)(e1.P2.x - e1.P1.x);
            double b1 = e1.P1.y - k1 * e1.P1.x;
            double k2 = (double)(e2.P2.y - e2.P1.y) / (double)(e2.P2.x - e2.P1.x);
            double b2 = e2.P1.y - k2 * e2.P1.x;
            double x = (b2 - b1) / (k1 - k2);
            double y = k1 * x + b1;
            crossP.x = (float)x;
            crossP.y = (float)y;
        }
        // The endpoint nearer the crossing is moved onto it. Example: e1 (0,0)-(2,0) and vertical
        // e2 (3,1)-(3,3) cross at (3,0); e1's P2 (distance 1 against 3) and e2's P1 (distance 1
        // against 3) both become (3,0).
        if (Vector2.Distance(e1.P1, crossP) < Vector2.Distance(e1.P2, crossP))
        {
            e1.P1 = crossP;
        }
        else
        {
            e1.P2 = crossP;
        }
        if (Vector2.Distance(e2.P1, crossP) < Vector2.Distance(e2.P2, crossP))
        {
            e2.P1 = crossP;
        }
        else
        {
            e2.P2 = crossP;
        }
        return true;
    }

    /// <summary>
    /// 由相邻顶点生成边
    /// </summary>
    private void CalcEdges()
    {
        // Zero or one vertex yields no edges; lengths are measured here and passed in, and each
        // edge's count field is set to 1.
        edges = new List<PolygonEdge>();
        for (int i = 0; i < vectors.Count - 1; i++)
        {
            PolygonEdge edge = new PolygonEdge(vectors[i], vectors[i + 1], Vector2.Distance(vectors[i], vectors[i + 1]), 1);
            edges.Add(edge);
        }
    }
    
    /// <summary>
    /// 线的对象
    /// </summary>
    public class PolygonEdge
    {
        /// <summary>
        /// Endpoints are private so that every change through P1 or P2 recomputes length.
        /// </summary>
        private Vector2 p1;
        private Vector2 p2;
        /// <summary>
        /// Public, and the four-argument constructor stores the given L without measuring, so it
        /// matches the endpoints only if the caller passes the true distance.
        /// </summary>
        public float length;
        /// <summary>
        /// Stored as given: the two-argument constructor leaves it 0, and the four-argument one
        /// defaults it to 1.
        /// </summary>
        public int numOfLightCanAdd;

        public PolygonEdge(Vector2 _p1, Vector2 _p2)
        {
            p1 = _p1;
            p2 = _p2;
            length = Vector2.Distance(_p1, _p2);
        }
        
        public PolygonEdge(Vector2 _p1, Vector2 _p2,float L,int n = 1)
        {
            p1 = _p1;
            p2 = _p2;
            length = L;
            numOfLightCanAdd = n;
        }

        public Vector2 P1
        {
            get
            {
                return p1;
            }
            set
            {
                p1 = value;
                length = Vector2.Distance(p1, p2);
            }
        }
        
        public Vector2 P2
        {
            get
            {
                return p2;
            }
            set
            {
                p2 = value;
                length = Vector2.Distance(p1, p2);
            }
        }

        /// <summary>
        /// Both operators change and return the same edge object rather than a new one, so e + v
        /// also moves e. Translating both ends leaves the final length unchanged.
        /// </summary>
        public static PolygonEdge operator +(PolygonEdge edge, Vector2 vector2)
        {
            edge.P1 += vector2;
            edge.P2 += vector2;
            return edge;
        }
        
        public static PolygonEdge operator -(PolygonEdge edge, Vector2 vector2)
        {
            edge.P1 -= vector2;
            edge.P2 -= vector2;
            return edge;
        }
        
        /// <summary>
        /// Distance to the infinite line through p1 and p2, not to the segment. Vertical and
        /// horizontal lines are handled first so neither slope nor the perpendicular slope divides
        /// by zero; otherwise the foot of the perpendicular is found by intersecting the two lines.
        /// Example: line (0,0)-(2,2) and point (2,0) give k1=1, b1=0, k2=-1, b2=2, foot (1,1),
        /// distance 1.414.
        /// </summary>
        public float DisPointToEdge(Vector2 thePoint)
        {
            float dis = 0;//距离
            //垂线
            if (p1.x == p2.x)
            {
                dis = Mathf.Abs(thePoint.x - p1.x);
                return dis;
            }
            //平行线
            if (p1.y == p2.y)
            {
                dis = Mathf.Abs(thePoint.y - p1.y);
                return dis;
            }
            double k1 = (double)(p2.y - p1.y) / (double)(p2.x - p1.x);
            double b1 = p1.y - p1.x * k1;
            double k2 = -(1 / k1);
            double b2 = thePoint.y - thePoint.x * k2;
            //计算交点
            Vector2 nearVector;
            nearVector = new Vector2();
            nearVector.x = (float)((b1 - b2) / (k2 - k1));
            nearVector.y = (float)(k1 * nearVector.x + b1);
            dis = Vector2.Distance(nearVector, thePoint);
            return dis;
        }
        
        /// <summary>
        /// Static twin taking the endpoints as arguments; PolygonOffset uses it to measure how far
        /// two corner rays meet from the line through their vertices.
        /// </summary>
        public static float DisPointToEdge(Vector2 p1, Vector2 p2,Vector2 thePoint)
        {
            float dis = 0;//距离
            //垂线
            if (p1.x == p2.x)
            {
                dis = Mathf.Abs(thePoint.x - p1.x);
                return dis;
            }
            //平行线
            if (p1.y == p2.y)
            {
                dis = Mathf.Abs(thePoint.y - p1.y);
                return dis;
            }
            double k1 = (double)(p2.y - p1.y) / (double)(p2.x - p1.x);
            double b1 = p1.y - p1.x * k1;
            double k2 = -(1 / k1);
            double b2 = thePoint.y - thePoint.x * k2;
            //计算交点
            Vector2 nearVector;
            nearVector = new Vector2();
            nearVector.x = (float)((b1 - b2) / (k2 - k1));
            nearVector.y = (float)(k1 * nearVector.x + b1);
            dis = Vector2.Distance(nearVector, thePoint);
            return dis;
        }
    }

    /// <summary>
    /// 偏移边的数据
    /// </summary>
    struct OffsetEdge
    {
        /// <summary>
        /// 第一个点的序号
        /// </summary>
        public int p1;
        /// <summary>
        /// 第二个点的序号
        /// </summary>
        public int p2;
        /// <summary>
        /// 两边的最大偏移量
        /// </summary>
        public float maxOffset;
        /// <summary>
        /// 两边最小偏移量
        /// </summary>
        public float minOffset;
        /// <summary>
        /// In PolygonOffset, float.MaxValue and float.MinValue mark a side with no limit; only
        /// minOffset is compared against the requested offset.
        /// </summary>
        public OffsetEdge(int p1, int p2, float maxOffset, float minOffset)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.maxOffset = maxOffset;
            this.minOffset = minOffset;
        }
    }

    /// <summary>
    /// In MergePolygon, ind1 indexes polygon1 and ind2 indexes polygon2 for a pair of nearly
    /// coincident vertices; GetIndexPair returns (-1,-1) when nothing matches.
    /// </summary>
    struct IndexPair
    {
        public int ind1;
        public int ind2;
        public IndexPair(int ind1, int ind2)
        {
            this.ind1 = ind1;
            this.ind2 = ind2;
        }
    }
    

    /// <summary>
    /// 按名称调整p2、p3的高度（限制在最小值与长度比例之间）
    /// </summary>
    /// <param name="dWinfo"></param>
    /// <param name="name"></param>
    /// <param name="offset"></param>
    public static void DengBiLi(DWinfo dWinfo,string name,float offset)
    {
        // For "dkm" and "skm" the offset is clamped between 0.1 and GetLength()/950, then written
        // as the local y of p2 and p3, keeping their x and z. "dkm" uses offset - 0.05 and "skm"
        // uses offset/2 - 0.05. Example: length 1900 gives an upper bound of 2; offset 3 becomes
        // 2, so y is 1.95 for "dkm" and 0.95 for "skm". Any other name changes nothing.
        switch (name)
        {
            case "dkm":
                offset = Mathf.Clamp(offset, 0.1f, dWinfo.GetLength() / 950);
                dWinfo.p2.localPosition = new Vector3(dWinfo.p2.localPosition.x, offset - 0.05f, dWinfo.p2.localPosition.z);
                dWinfo.p3.localPosition = new Vector3(dWinfo.p3.localPosition.x, offset - 0.05f, dWinfo.p3.localPosition.z);
                break;
            case "skm":
                offset = Mathf.Clamp(offset, 0.1f, dWinfo.GetLength() / 950);
                dWinfo.p2.localPosition = new Vector3(dWinfo.p2.localPosition.x, offset / 2 - 0.05f, dWinfo.p2.localPosition.z);
                dWinfo.p3.localPosition = new Vector3(dWinfo.p3.localPosition.x, offset / 2 - 0.05f, dWinfo.p3.localPosition.z);
                break;
            default:
                break;
        }
    }
}
