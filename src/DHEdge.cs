/*
 * Models a floor plan of walls. DHPoint adds to each plan vertex the list of edges that meet
 * there. DHEdge adds a wall thickness, a cached midpoint and normal, and a set of doors and
 * windows, and turns the edge into a wall GameObject. Plan coordinates (x, y) become world (x, z),
 * and each wall mesh is built around the cached midpoint, so Refresh must run after endpoints move
 * and before CreateWall. CreateWall builds the first mesh; ReMesh later adds or removes one
 * opening and rebuilds it, but does nothing until CreateWall has made the object. Chamfer trims
 * two edges so that they meet at their crossing point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DHPoint : RegionAlgorism.RegPoint
{
    /// <summary>
    /// 包含该点作为顶点的边
    /// </summary>
    public List<AnalyticGeometry2D.Edge> linkedEdges = new List<AnalyticGeometry2D.Edge>();


    /// <summary>
    /// 关联点的信息
    /// </summary>
    public PointUnit pInfo;

    public DHPoint(AnalyticGeometry2D.Point point) : base(point)
    {
    }

    public DHPoint(RegionAlgorism.RegPoint point) : base(point)
    {
    }

    public DHPoint(DHPoint point) : base(point)
    {
        // The copy shares the same linkedEdges list object and pInfo, so an edge added to one
        // point's list appears on the other as well.
        linkedEdges = point.linkedEdges;
        pInfo = point.pInfo;
    }

    public DHPoint(float x, float y) : base(x, y)
    {
    }
}

public class DHEdge : RegionAlgorism.RegEdge
{
    /// <summary>
    /// 墙壁游戏对象实例
    /// </summary>
    public GameObject instanceObj;

    /// <summary>
    /// 墙壁宽度
    /// </summary>
    public float width;

    public float xCenter;
    public float zCenter;

    /// <summary>
    /// 关联的墙壁集合
    /// </summary>
    public List<DHEdge> wallEdges = new List<DHEdge>();

    public HashSet<DWinfo> dws = new HashSet<DWinfo>();

    public Vector2 normal;
    public readonly DrawHouseUnit drawHouseUnit;

    /// <summary>
    /// Stores width and the owning DrawHouseUnit, then caches the midpoint and normal from the two
    /// endpoints.
    /// </summary>
    public DHEdge(DHPoint _p1, DHPoint _p2, float width, DrawHouseUnit region) : base(_p1, _p2)
    {
        this.width = width;
        drawHouseUnit = region;
        Refresh();
    }

    /// <summary>
    /// Edge without width or owner (wall-face offsets and the joins between them); Refresh sets
    /// its midpoint and normal.
    /// </summary>
    public DHEdge(AnalyticGeometry2D.Point _p1, AnalyticGeometry2D.Point _p2) : base(_p1, _p2)
    {
        Refresh();
    }

    /// <summary>
    /// Endpoints become new DHPoint objects, which still share their linkedEdges lists. wallEdges,
    /// dws and instanceObj stay shared with the source, and the cached center and normal are copied
    /// rather than recomputed.
    /// </summary>
    public DHEdge(DHEdge edge)
    {
        p1=new DHPoint(edge.p1);
        p2=new DHPoint(edge.p2);
        isDrag = edge.isDrag;
        instanceObj = edge.instanceObj;
        wallEdges = edge.wallEdges;
        width = edge.width;
        xCenter = edge.xCenter;
        zCenter = edge.zCenter;
        dws = edge.dws;
        normal = edge.normal;
        drawHouseUnit = edge.drawHouseUnit;
    
    }
    /// <summary>
    /// 刷新数据
    /// </summary>
    public void Refresh()
    {
        // Midpoint in plan space, where a point's y is world z; for example p1 (0,0) and p2 (4,2)
        // give xCenter 2 and zCenter 1.
        xCenter = (p1.x + p2.x) / 2;
        zCenter = (p1.y + p2.y) / 2;
        normal = Normal();
    }

    /// <summary>
    /// 创建墙壁对象
    /// </summary>
    /// <param name="name"></param>
    /// <param name="mat"></param>
    /// <returns></returns>
    public GameObject CreateWall(string name, Material mat)
    {
        instanceObj = new GameObject(name);
        // Raising the object by half the wall height lets the mesh span -h to +h around it, so the
        // base of the wall sits at world y 0.
        instanceObj.transform.Translate(xCenter, DHConfig.WallHeight / 2, zCenter);

        List<Vector3> poly;
        Mesh mesh = CreateWallMesh(out poly);

        instanceObj.AddComponent<MeshFilter>().sharedMesh = mesh;
        instanceObj.AddComponent<MeshCollider>().sharedMesh = mesh;
        instanceObj.AddComponent<MeshRenderer>().material = mat;
        PolygonInfo Descspecification = instanceObj.AddComponent<PolygonInfo>();
        CelectWall cele = instanceObj.AddComponent<CelectWall>();
        // CelectWall is attached but left disabled, and it receives only the plain four-corner
        // outline built below.
        instanceObj.GetComponent<CelectWall>().enabled=false;
        Descspecification.polygon = poly;
    
        float h = DHConfig.WallHeight/2;
        // Same four corners as the mesh outline before any ground-level openings are appended, so
        // this stays the bare rectangle even when CreateWallMesh extends poly.
        List<Vector3> outerpoly = new List<Vector3>()
        {
            new Vector3(p1.x - xCenter, -h, p1.y - zCenter),
            new Vector3(p1.x - xCenter, h, p1.y - zCenter),
            new Vector3(p2.x - xCenter, h, p2.y - zCenter),
            new Vector3(p2.x - xCenter, -h, p2.y - zCenter)
        };
        cele.wallpolygon= outerpoly;
        // RecalculateNormals derives mesh.normals[0] from the triangle winding, so it reports the
        // side the wall face points to.
        Descspecification.polyNormal = mesh.normals[0];
        return instanceObj;
    }

    /// <summary>
    /// 求线的交点并修改
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public override bool Chamfer(AnalyticGeometry2D.Edge e)
    {
        // Edges that already share an endpoint count as joined and are left unchanged.
        if (p1.Equals(e.p1)||p1.Equals(e.p2)||p2.Equals(e.p1)||p2.Equals(e.p2))
            return true;
        // A cross product of the two direction vectors near zero means the edges are parallel or
        // collinear, so they have no single crossing point.
        if (System.Math.Abs(AnalyticGeometry2D.Edge.CrossProduct
            (new AnalyticGeometry2D.Point(p2.x - p1.x, p2.y - p1.y), new AnalyticGeometry2D.Point(e.p2.x - e.p1.x, e.p2.y - e.p1.y))) < 0.00001f)
        {
            return false;
        }
        AnalyticGeometry2D.Point point =AnalyticGeometry2D.Edge.CrossPoint(this,e);
        if (point == null)
        {
            return false;
        }
        // Each edge replaces whichever endpoint lies nearer the crossing with the same dp
        // instance, so both edges end on one shared point. For example, with this edge (0,0)-(5,0)
        // and a crossing at (3,0), p2 is 2 away and p1 is 3 away, so p2 becomes dp. xCenter,
        // zCenter and normal are not updated here.
        DHPoint dp = new DHPoint(point);

        if (p1.Distance(dp)<p2.Distance(dp))
        {
            p1 = dp;
        }
        else
        {
            p2 = dp;
        }

        if (e.p1.Distance(dp) < e.p2.Distance(dp))
        {
            e.p1 = dp;
        }
        else
        {
            e.p2 = dp;
        }

        return true;

    }
    public void ReMesh(DWinfo dwInfo,bool add)
    {
        
        // Without a wall object, the opening is not recorded in dws either.
        if (instanceObj==null)
        {
            return;
        }
        // dws is a HashSet, so adding an opening already present, or removing one that is absent,
        // leaves it unchanged before the mesh is rebuilt.
        if (add)
            dws.Add(dwInfo);
        else
            dws.Remove(dwInfo);
        List<Vector3> poly;
        Mesh mesh = CreateWallMesh(out poly);
        instanceObj.GetComponent<MeshFilter>().sharedMesh = mesh;
        instanceObj.GetComponent<MeshCollider>().sharedMesh = mesh;
        
        PolygonInfo Descspecification = instanceObj.GetComponent<PolygonInfo>();
        // PolygonInfo is added if it is missing, so the rebuilt outline and normal always have a
        // component to go to.
        if (Descspecification==null)
        {
            Descspecification= instanceObj.AddComponent<PolygonInfo>();
        }
        Descspecification.polygon = poly;

        Descspecification.polyNormal = mesh.normals[0];

    }

    /// <summary>
    /// 获取边的尺寸标注线顶点
    /// </summary>
    /// <param name="p1">起点</param>
    /// <param name="p2">终点</param>
    /// <param name="height">标注线高度</param>
    /// <returns></returns>
    public static Vector3[] GetSizeLine(AnalyticGeometry2D.Point p1, AnalyticGeometry2D.Point p2, float height = 0)
    {
        // Rotating the plan direction 90° about z gives the left-hand perpendicular. The
        // conversion to Vector2 drops z, and n.y then offsets along world z.
        Vector2 dir = Quaternion.Euler(0, 0, 90) * new Vector3(p2.x - p1.x, p2.y - p1.y, 0);
        Vector2 n = dir.normalized;
        // Returns seven points offset along n by 0.2 to 0.6: two tick ends at p1, two at p2, the
        // ends of the dimension line at 0.4, and the midpoint of that line. For example, p1 (0,0)
        // and p2 (2,0) give n (0,1), ticks at z 0.2 and 0.6 at x 0 and x 2, then (0,0.4), (2,0.4)
        // and (1,0.4).
        return new Vector3[]
        {
            new Vector3(p1.x + n.x * 0.2f, height, p1.y + n.y * 0.2f),
            new Vector3(p1.x + n.x * 0.6f, height, p1.y + n.y * 0.6f),
            new Vector3(p2.x + n.x * 0.2f, height, p2.y + n.y * 0.2f),
            new Vector3(p2.x + n.x * 0.6f, height, p2.y + n.y * 0.6f),
            new Vector3(p1.x + n.x * 0.4f, height, p1.y + n.y * 0.4f),
            new Vector3(p2.x + n.x * 0.4f, height, p2.y + n.y * 0.4f),
            new Vector3((p1.x + p2.x) / 2 + n.x * 0.4f, height, (p1.y + p2.y) / 2 + n.y * 0.4f)
        };
    }

    private Mesh CreateWallMesh(out List<Vector3> poly)
    {
        // Corner order is bottom p1, top p1, top p2, bottom p2, in coordinates local to the object
        // placed at the midpoint.
        float h = DHConfig.WallHeight/2;
        poly = new List<Vector3>()
        {
            new Vector3(p1.x - xCenter, -h, p1.y - zCenter),
            new Vector3(p1.x - xCenter, h, p1.y - zCenter),
            new Vector3(p2.x - xCenter, h, p2.y - zCenter),
            new Vector3(p2.x - xCenter, -h, p2.y - zCenter)
            
        };
        int[] tris = null;

        if (dws.Count== 0)
        {

            // Triangles (2,1,0) and (3,2,0) cover the rectangle; their winding decides which side
            // faces out.
            tris = new int[6]
            {
            2,1,0,3,2,0
            };
        }
        else
        {
            List<DWinfo> doorOrWindows = new List<DWinfo>();
            // Openings resting on the ground are keyed by the distance of their parent transform
            // from the bottom p2 corner in world space (poly[3] shifted back by the center and h).
            // Their outlines are appended to the wall outline in that order, and SortedList.Add
            // throws on two equal distances.
            SortedList<float, DWinfo> downWindows = new SortedList<float, DWinfo>();
            foreach (var item in dws)
            {
                if (item.heightFromGround==0)
                {
                    downWindows.Add(Vector3.Distance(poly[3] + new Vector3(xCenter, h, zCenter), item.transform.parent.position), item);
                }
                else
                {
                    doorOrWindows.Add(item);
                }
            }
            var enumerator = downWindows.GetEnumerator();
            // angle is compared with multiples of π/4, so it is used as the edge's angle to the X
            // axis in radians.
            float angle = AngleToX(false);
            while (enumerator.MoveNext())
            {
                poly.AddRange(enumerator.Current.Value.GetPoly(this));
            }

            if (doorOrWindows.Count == 0)
            {
                // The projection plane is picked from the angle. For example, 0.3 uses XY, 2.8
                // uses XY flipped, 1.4 (within π/4 of π/2) uses YZ, and -1.4 falls through to YZ
                // flipped.
                if (Mathf.Abs(angle)<(Mathf.PI/4))
                {
                    tris = MeshGenerator.Triangulate(poly, Enums.AxisPlane.XY, false);
                }
                else if (Mathf.Abs(angle)>((Mathf.PI/4)*3))
                {
                    tris = MeshGenerator.Triangulate(poly, Enums.AxisPlane.XY, true);
                }
                else if (Mathf.Abs(angle-(Mathf.PI/2))<(Mathf.PI/4))
                {
                    tris = MeshGenerator.Triangulate(poly, Enums.AxisPlane.YZ, false);
                }
                else 
                {
                    tris = MeshGenerator.Triangulate(poly, Enums.AxisPlane.YZ,true);
                }
                
            }
            else
            {
                // Raised openings become holes. Poly2Mesh replaces poly with its own vertex list,
                // which the returned indices refer to.
                List<List<Vector3>> holes = new List<List<Vector3>>();
                foreach (var item in doorOrWindows)
                {
                    holes.Add(new List<Vector3>(item.GetPoly(this)));
                }
                List<int> tt= new List<int>(Poly2Mesh.Triangulate(poly, holes, out poly));
                // Reversing the whole index list reverses each triangle's vertex order, which
                // flips the winding that Poly2Mesh produced.
                tt.Reverse();
                tris=tt.ToArray();
            }
        }
        Mesh m = new Mesh
        {
            vertices = poly.ToArray(),
            triangles =tris
        };
        m.RecalculateBounds();
        m.RecalculateNormals();
        m.RecalculateTangents();
        // UVs are built after the normals, from the finished vertex positions.
        m.uv = MeshGenerator.T_BuildUVW(m, 1, 1, 1);
        return m;
    }
}

public class DrawInput : UnityEngine.UI.InputField
{
    public DrawInput()
    {
    }

    /// <summary>
    /// Activates the field first, then selects its whole text.
    /// </summary>
    public void SelectALL()
    {
        ActivateInputField();
        SelectAll();
    }
}
