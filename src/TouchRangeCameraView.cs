/*
 * Registers the touch tools: each attribute supplies start and end button labels, a camera height
 * and its own class. YZView has no attribute, so it serves only as a shared base.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

[TouchWindowAttribute("开始画线", "结束画线", 4f, typeof(TwoView))]
public class TwoView : TouchBaseView
{

}
public class YZView : TouchBaseView
{

}
[TouchWindowAttribute("开始画直线", "结束画直线",2.5f, typeof(LineView))]
public class LineView : YZView
{

}

[TouchWindowAttribute("开始画矩形", "结束画矩形", 2.5f, typeof(RectangleView))]
public class RectangleView : YZView
{

}

[TouchWindowAttribute("开始画圆", "结束画圆", 2.5f, typeof(CircularView))]
public class CircularView : YZView
{

}

[TouchWindowAttribute("开始画圆弧", "结束画圆弧", 2.5f, typeof(CircularArcView))]
public class CircularArcView : YZView
{

}
