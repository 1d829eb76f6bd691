/*
 * Editor point made of forwarding constructors plus a rectangle-placement check.
 */
using UnityEngine;

public class EdPoint : RegionAlgorism.RegPoint
{
    public EdPoint(AnalyticGeometry2D.Point point) : base(point)
    {

    }

    public EdPoint(RegionAlgorism.RegPoint point) : base(point)
    {

    }

    public EdPoint(Vector2 v2) : base(v2)
    {

    }

    public EdPoint(float x, float y) : base(x, y)
    {

    }

    /// <summary>
    /// 是否可以放置矩形墙
    /// </summary>
    public bool RectLegal(AnalyticGeometry2D.Point point)
    {
        // True only when both coordinates differ exactly, so the points span a rectangle of
        // nonzero width and height.
        return this.x != point.x && !(this.y == point.y);
    }
}
