/*
 * Extracts vertical and horizontal line segments from an image and builds yellow completion edges
 * between them. Recognization runs a fixed chain of DiagramRecognize steps over separate vertical
 * and horizontal line lists and returns one of four results chosen by type. LineToEdge converts
 * those pixel lines into Edge objects centred on the image, with y pointing up, divided by a
 * scale. The other methods work on such edges. YellowPointToLine finds the edge ending at a yellow
 * point, paraYellowJoin and paraYellowJoinNear build new edges from those groups, and
 * deleteSameYellowJoin drops generated edges that already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OpenCVForUnity;
using AnalyticGeometry2D;
using Point = AnalyticGeometry2D.Point;

public class Recognize : DiagramRecognize
{
    /// <summary>
    /// Image read by Recognization and, for its width and height, by LineToEdge.
    /// </summary>
    private Texture2D imgTex;

    public Recognize(Texture2D img)
    {
        this.imgTex = img;
    }

    /// <summary>
    /// 墙体识别函数
    /// </summary>
    /// <param name="type">The type.</param>
    public List<double[]> Recognization(int type)
    {
        // The work runs on a separate DiagramRecognize given the same image, not on this instance;
        // only VHJoinPoint is called on this object.
        DiagramRecognize OpenCV = new DiagramRecognize();
        OpenCV.Diagram = imgTex;
        // true yields the list the later V steps take and false the one the H steps take; each
        // line is a double[] whose first four values LineToEdge reads as x1, y1, x2, y2.
        List<double[]> LinesV = OpenCV.Recoganize(true);
        List<double[]> LinesH = OpenCV.Recoganize(false);
        OpenCV.normalV(LinesV);
        OpenCV.normalH(LinesH);

        OpenCV.DeleteUselessLinesV(LinesV);
        OpenCV.DeleteUselessLinesH(LinesH);
        List<OpenCVForUnity.Point> joinPoints = OpenCV.JoinLines(LinesV, LinesH);
        OpenCV.NearPoint(joinPoints);
        List<double[]> VLinesHaveJoinPoint = OpenCV.VLinesHaveJoinPoint(joinPoints, LinesV);
        List<double[]> HLinesHaveJoinPoint = OpenCV.HLinesHaveJoinPoint(joinPoints, LinesH);


        OpenCV.DeleteUselessLinesV(VLinesHaveJoinPoint);
        OpenCV.DeleteUselessLinesH(HLinesHaveJoinPoint);
        //VLinesHaveJoinPoint矫正
        OpenCV.LinesCorrectingV(VLinesHaveJoinPoint);
        OpenCV.LinesCorrectingH(HLinesHaveJoinPoint);
        OpenCV.PointOptimizationV(VLinesHaveJoinPoint, joinPoints);
        OpenCV.PointOptimizationH(HLinesHaveJoinPoint, joinPoints);
        OpenCV.LinesCorrectingV(VLinesHaveJoinPoint);
        OpenCV.LinesCorrectingH(HLinesHaveJoinPoint);
        OpenCV.PointOptimizationLine(VLinesHaveJoinPoint, HLinesHaveJoinPoint);
        OpenCV.deleteSmall(VLinesHaveJoinPoint);
        OpenCV.deleteSmall(HLinesHaveJoinPoint);
        OpenCV.JoinCross(VLinesHaveJoinPoint, HLinesHaveJoinPoint);
        VHJoinPoint(VLinesHaveJoinPoint, HLinesHaveJoinPoint);
        OpenCV.LinesCorrectingV(VLinesHaveJoinPoint);
        OpenCV.LinesCorrectingH(HLinesHaveJoinPoint);

        List<double[]> VLinesJoinNear = OpenCV.JoinNearLineV(VLinesHaveJoinPoint);
        List<double[]> HLinesJoinNear = OpenCV.JoinNearLineH(HLinesHaveJoinPoint);
        OpenCV.deleteSame(VLinesHaveJoinPoint);
        OpenCV.deleteSame(HLinesHaveJoinPoint);
        // Union compares double[] by reference, so it drops only arrays that are the same object,
        // not separate arrays with equal coordinates.
        List<double[]> VLinesTotal = (VLinesHaveJoinPoint.Union(VLinesJoinNear)).ToList();
        List<double[]> HLinesTotal = (HLinesHaveJoinPoint.Union(HLinesJoinNear)).ToList();

        OpenCV.normalV(VLinesTotal);
        OpenCV.normalH(HLinesTotal);
        OpenCV.UnionLinesV(VLinesTotal);
        OpenCV.UnionLinesH(HLinesTotal);
        OpenCV.DeleteUselessLinesV(VLinesTotal);
        OpenCV.DeleteUselessLinesH(HLinesTotal);

        List<double[]> AllLinesHaveJoinPoint = (VLinesHaveJoinPoint.Union(HLinesHaveJoinPoint)).ToList();
        List<double[]> AllJoinNear = (VLinesJoinNear.Union(HLinesJoinNear)).ToList();
        List<double[]> AllJoinPoint = (VLinesTotal.Union(HLinesTotal)).ToList();

        List<double[]> VLinesNoHaveJoinPoint = OpenCV.VLinesNoJoinPoint(LinesV, VLinesHaveJoinPoint);
        List<double[]> HLinesNoHaveJoinPoint = OpenCV.HLinesNoJoinPoint(LinesH, HLinesHaveJoinPoint);
        List<double[]> AllLinesNoHaveJoinPoint = (VLinesNoHaveJoinPoint.Union(HLinesNoHaveJoinPoint)).ToList();

        OpenCV.DeleteUselessLinesV(VLinesJoinNear);
        OpenCV.DeleteUselessLinesH(HLinesJoinNear);

        // type 1 is the merged and cleaned total, 2 and 3 are the vertical and horizontal lines
        // with join points, and 4 is the near-join lines; any other value returns null.
        if (type == 1)
        {
            // 全部线段经过延长后相交
            return AllJoinPoint;
        }
        else if (type == 2)
        {
            // 识别出j的所有垂直线段
            return VLinesHaveJoinPoint;
        }
        else if (type == 3)
        {
            // 识别出j的所有水平线段
            return HLinesHaveJoinPoint;
        }
        else if (type == 4)
        {
            // 识别出所有接近连接的线段
            return AllJoinNear; ;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Maps each pixel line to an Edge centred on the image, with y flipped so it grows upward,
    /// divided by size. Example: width 800, height 600, size 100 and endpoint (500, 100) give ((500
    /// - 400) / 100, -(100 - 300) / 100) = (1, 2).
    /// </summary>
    public List<Edge> LineToEdge(List<double[]> AllLines, float size)
    {
        List<Edge> AllEdges = new List<Edge>();

        for (int i = 0; i < AllLines.Count; i++)
        {
            double[] line = AllLines[i];
            // Half width and height use integer division, so an odd width of 801 still subtracts
            // 400; a size of 0 gives infinite or NaN coordinates.
            DHPoint p1 = new DHPoint(((float)line[0] - imgTex.width / 2) / size, -((float)line[1] - imgTex.height / 2) / size);
            DHPoint p2 = new DHPoint(((float)line[2] - imgTex.width / 2) / size, -((float)line[3] - imgTex.height / 2) / size);
            Edge temp = new Edge(p1, p2);
            AllEdges.Add(temp);
        }
        return AllEdges;
    }

    /// <summary>
    /// 黄点与线段匹配,获取三个点的对应关系
    /// </summary>
    public Point[] YellowPointToLine(DHPoint yellow, List<Edge> AllEdges)
    {
        // Result is [yellow point, edge p1, edge p2]; the slots keep their default values when no
        // edge ends at the point.
        Point[] temp = new Point[3];
        Point yelloPoint = new Point(yellow.x, yellow.y);
        for (int i = 0; i < AllEdges.Count; i++)
        {
            Edge line = AllEdges[i];
            Point p1 = line.p1;
            Point p2 = line.p2;
            // The loop does not stop on a match, so the last matching edge wins. Because slot 0
            // then equals slot 1 or slot 2, paraYellowJoinNear can tell which end holds the yellow
            // point.
            if (yelloPoint == p1 || yelloPoint == p2)
            {
                temp[0] = yelloPoint;
                temp[1] = p1;
                temp[2] = p2;
            }
        }
        return temp;
    }
    /// <summary>
    /// 黄点与线段匹配,将平行的两条线分为一组
    /// </summary>
    /// <param name="YelloLines">The yello lines.</param>
    public List<Edge> paraYellowJoin(List<Point[]> YelloLines)
    {
        // Tolerances in edge units: one coordinate must differ by less than 0.15 and the other by
        // less than 5. Example: (1.0, 2.0) and (1.1, 4.0) differ by 0.1 in x and 2 in y, so they
        // are joined.
        double error_x = 0.15;
        double error_y = 5;

        List<Edge> temp = new List<Edge>();
        // Every ordered pair is visited, so a close pair yields two edges in opposite directions.
        // A pair within 0.15 on both axes passes both tests and yields four.
        for (int c = YelloLines.Count - 1; c >= 0; c--)
        {
            for (int i = YelloLines.Count - 1; i >= 0; i--)
            {
                Point center1 = YelloLines[c][0];
                Point center2 = YelloLines[i][0];
                // Only slot 0 of each group, the yellow point, is compared; groups with equal
                // points are skipped.
                if (center1 == center2) { }
                else
                {//求出平行且接近的两条线
                    if (Math.Abs(center1.x - center2.x) < error_x&&Math.Abs(center1.y - center2.y) < error_y)
                    {
                        Edge temp1 = new Edge(center1, center2);
                        Debug.Log("The para line is = (" + center1.x + " , " + center1.y + " , " + center2.x + " , " + center2.y);
                        temp.Add(temp1);
                    }
                    if (Math.Abs(center1.y - center2.y) < error_x && Math.Abs(center1.x - center2.x) < error_y)
                    {
                        Edge temp1 = new Edge(center1, center2);
                        Debug.Log("The para line is = (" + center1.x + " , " + center1.y + " , " + center2.x + " , " + center2.y);
                        temp.Add(temp1);
                    }

                }
            }
        }

        Debug.Log("Down");
        return temp;
    }
    /// <summary>
    /// 移除与已有线条重复的黄色补全线
    /// </summary>
    /// <param name="YellowLines">黄色补全线</param>
    /// <param name="AllLines">全部线条</param>
    public void deleteSameYellowJoin(List<Edge> YellowLines, List<Edge> AllLines)
    {
        // Edges are compared with Edge's == operator. The loop walks backwards so RemoveAt does
        // not shift items it has not yet visited, and it breaks after a removal because index j no
        // longer holds the edge under test.
        for (int j = YellowLines.Count - 1; j >= 0; j--)
        {
            for (int i = 0; i < AllLines.Count; i++)
            {
                Edge tt = YellowLines[j];
                Edge ttt = AllLines[i];
                if (tt == ttt)
                {
                    YellowLines.RemoveAt(j);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 黄点与线段匹配,将平行且近的线段生成补线
    /// </summary>
    /// <param name="YellowLines">The yelo lines.</param>
    public List<Edge> paraYellowJoinNear(List<Point[]> YelloLines, List<Edge> VLines, List<Edge> HLines)
    {
        // For each group from YellowPointToLine, a new edge runs from the yellow point, in line
        // with its own edge, to the nearest perpendicular line on that side whose span covers the
        // point.
        List<Edge> temp = new List<Edge>();
        for (int i = 0; i < YelloLines.Count; i++)
        {
            Point[] GP = YelloLines[i];
            Point tempLeft = GP[0];
            Point templeftt = GP[1];
            Point tempright = GP[2];

            // Orientation is decided by exact float equality; an edge whose endpoints match in
            // both coordinates counts as both horizontal and vertical.
            if (templeftt.y == tempright.y)//水平线段,找与他最近的垂直线段
            {

                // Yellow point is p1: among vertical lines at or left of it whose y range, read as
                // p1.y up to p2.y, contains its y, the one closest in x is chosen. Example: yellow
                // (2, 3) with vertical lines at x = 0 and x = 1, both spanning y 0 to 5, gives an
                // edge to (1, 3).
                if (tempLeft == templeftt)
                {
                    int j = -1;
                    float distence = 10000;
                    for (int i1 = 0; i1 < VLines.Count; i1++)
                    {
                        if (VLines[i1].p1.x <= tempLeft.x && tempLeft.y <= VLines[i1].p2.y && tempLeft.y >= VLines[i1].p1.y)
                        {
                            float dis = Math.Abs(tempLeft.x - VLines[i1].p1.x);
                            if (dis < distence)
                            {
                                distence = dis;
                                j = i1;
                            }
                        }
                    }
                    // If no candidate qualified, j stays -1 and no edge is drawn.
                    if (j >= 0)
                    {
                        Point t = new Point(VLines[j].p1.x, tempLeft.y);
                        Edge temp1 = new Edge(tempLeft, t);
                        temp.Add(temp1);
                    }
                }
                // Yellow point is p2: the same search runs among vertical lines at or right of it.
                if (tempLeft == tempright)
                {

                    int m = -1;
                    float distenc = 10000;
                    for (int n = 0; n < VLines.Count; n++)
                    {
                        if (VLines[n].p1.x >= tempLeft.x && tempLeft.y <= VLines[n].p2.y && tempLeft.y >= VLines[n].p1.y)
                        {
                            float dis = Math.Abs(tempLeft.x - VLines[n].p1.x);
                            if (dis < distenc)
                            {
                                distenc = dis;
                                m = n;
                            }
                        }
                    }
                    if (m >= 0)
                    {
                        Point t = new Point(VLines[m].p1.x, tempLeft.y);
                        Edge temp1 = new Edge(tempLeft, t);
                        temp.Add(temp1);
                    }

                }
            }
            if (templeftt.x == tempright.x)//垂直线段,找与他最近的水平线段
            {

                // Vertical edge with the yellow point at p1: among horizontal lines whose p1.y is
                // at or below its y and whose x range, p1.x to p2.x, contains its x, the one
                // closest in y is chosen, and the edge ends at that line's p1.y.
                if (tempLeft == templeftt)
                {


                    int x = -1;
                    float distence = 10000;
                    for (int i1 = 0; i1 < HLines.Count; i1++)
                    {
                        if (HLines[i1].p1.y <= tempLeft.y && tempLeft.x <= HLines[i1].p2.x && tempLeft.x >= HLines[i1].p1.x)
                        {
                            float dis = Math.Abs(tempLeft.y - HLines[i1].p1.y);
                            if (dis < distence)
                            {
                                distence = dis;
                                x = i1;
                            }
                        }
                    }
                    // As above, if no candidate qualified, no edge is drawn.
                    if (x >= 0)
                    {
                        Point t = new Point(tempLeft.x, HLines[x].p1.y);
                        Edge temp1 = new Edge(tempLeft, t);
                        temp.Add(temp1);
                    }
                }
                // Yellow point is p2: each horizontal line's p2.y, at or above the point, is used
                // both for the test and for the end point.
                if (tempLeft == tempright)
                {
                    int m = -1;
                    float distenc = 10000;
                    for (int n = 0; n < HLines.Count; n++)
                    {
                        if (HLines[n].p2.y >= tempLeft.y && tempLeft.x <= HLines[n].p2.x && tempLeft.x >= HLines[n].p1.x)
                        {
                            float dis = Math.Abs(tempLeft.y - HLines[n].p2.y);
                            if (dis < distenc)
                            {
                                distenc = dis;
                                m = n;
                            }
                        }
                    }
                    if (m >= 0)
                    {
                        Point t = new Point(tempLeft.x, HLines[m].p2.y);
                        Edge temp1 = new Edge(tempLeft, t);
                        temp.Add(temp1);
                    }

                }
            }
        }
        return temp;
    }
}
