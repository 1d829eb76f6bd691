/*
 * Wraps a region-algorithm edge with editor data: a wall type, a validity flag, a scene transform
 * and a facing. Both constructors compute the normal from the p1→p2 direction and sort it into an
 * axis direction or Tilted, so the facing is set once at construction.
 */
using UnityEngine;

/// <summary>
/// 户型编辑边类
/// </summary>
public class EdEdge : RegionAlgorism.RegEdge
{
    /// <summary>
    /// 户型编辑墙的类型
    /// </summary>
    public Enums.EdgeType type;

    /// <summary>
    /// 是否合法，绘制中
    /// </summary>
    public bool flag;

    /// <summary>
    /// 记录该边对应墙体的引用
    /// </summary>
    public Transform uiTrans;


    public Vector2 uiPos;

    /// <summary>
    /// 面对的方向
    /// </summary>
    public Enums.EdgeDir dir;

    /// <summary>
    /// 记录这条边的朝向
    /// </summary>
    public Vector2 normal;

    /// <summary>
    /// 构造函数
    /// </summary>
    public EdEdge(AnalyticGeometry2D.Edge edge) : base(edge.p1, edge.p2)
    {
        this.type = Enums.EdgeType.normal;
        this.flag = true;
        // Rotating by -90° about z maps (x, y) to (y, -x), the right-hand side of p1→p2, and keeps
        // the edge's length: (0,0)→(2,0) gives (0,-2), classified Down.
        this.normal = Quaternion.Euler(0, 0, -90) * new Vector2(this.p2.x - this.p1.x, this.p2.y - this.p1.y);
        this.dir = CalcDir(this.normal);
    }

    public EdEdge(AnalyticGeometry2D.Point _p1, AnalyticGeometry2D.Point _p2, Enums.EdgeType type = Enums.EdgeType.normal) : base(_p1, _p2)
    {
        this.type = type;
        this.flag = true;
        this.normal = Quaternion.Euler(0, 0, -90) * new Vector2(this.p2.x - this.p1.x, this.p2.y - this.p1.y);
        this.dir = CalcDir(this.normal);
    }
    private Enums.EdgeDir CalcDir(Vector2 norm)
    {
        // A zero normal means p1 and p2 coincide; it is reported Tilted instead of being
        // normalized.
        if (norm == Vector2.zero)
        {
            return Enums.EdgeDir.Tilted;
        }

        // A normalized component under 0.001 counts as zero, so nearly axis-aligned edges still
        // get Up, Down, Left or Right.
        if (Mathf.Abs(norm.normalized.x) < 0.001)
        {
            if (norm.normalized.y > 0)
            {
                return Enums.EdgeDir.Up;
            }
            else
            {
                return Enums.EdgeDir.Down;
            }
        }
        else if (Mathf.Abs(norm.normalized.y) < 0.001)
        {
            if (norm.normalized.x > 0)
            {
                return Enums.EdgeDir.Right;
            }
            else
            {
                return Enums.EdgeDir.Left;
            }
        }           
        else
        {
            return Enums.EdgeDir.Tilted;
        }
    }
}
