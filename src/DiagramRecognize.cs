/*
 * Finds wall lines in the design drawing held in Diagram and turns them into axis-aligned
 * segments, each a double[4] of (x1, y1, x2, y2). Recoganize binarizes the texture, keeps long
 * vertical or horizontal strokes by morphological opening, and reads the HoughLinesP output into a
 * list. The public cleanup, snapping and intersection methods then work on those lists in place.
 * Many of them merge segments by making two list slots point at the same array, so a write through
 * one slot shows in the other, and deleteSame later drops the repeated references. The containment
 * and range tests on vertical segments assume index 1 holds the larger y (normalV), and those on
 * horizontal segments assume index 0 holds the smaller x (normalH).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;

public class DiagramRecognize
{
    /// <summary>
    /// Largest difference, in pixels, in the shared coordinate of two parallel segments (x for
    /// vertical, y for horizontal) for the merge steps to treat them as one line; VHJoinPoint and
    /// NearPoint declare a local disThre that hides this field.
    /// </summary>
    public double disThre = 10;    //平行两线的判断阈值
    /// <summary>
    /// Largest end-to-end gap, in pixels, that VparaGap and HparaGap will bridge between two
    /// collinear pieces.
    /// </summary>
    public double gapThrev = 15;   //间距

    /// <summary>
    /// Must be assigned before Recoganize runs; it is the only image input.
    /// </summary>
    public Texture2D Diagram;   //设计图
    /// <summary>
    /// Slack, in pixels, that JoinLines adds around each segment's extent when deciding whether a
    /// vertical and a horizontal segment meet.
    /// </summary>
    public double JoinPointThr = 10;//判断交点阈值

    /// <summary>
    /// Runs the whole image pipeline on every call and returns the vertical segments when type is
    /// true, the horizontal ones otherwise. Both lists are built either way, so getting both runs
    /// the pipeline twice. Each entry is a new array in the raw endpoint order HoughLinesP produced
    /// and is not yet normalized.
    /// </summary>
    public List<double[]> Recoganize(bool type)
    {
        Mat img = Texture2DToMat(Diagram);    //Texture2D转换为Mat

        Mat bigWH = GetWall(img);   //取墙面二值图

        Mat V_linesP = getVerticalLines(bigWH); //识别垂直线段

        Mat H_linesP = getHorizontalLines(bigWH);   //识别水平线段

        List<double[]> VinformationP = getsLinesInformations(V_linesP); //获取垂直的线段信息

        List<double[]> HinformationP = getsLinesInformations(H_linesP); //获取水平的线段信息

        if (type)
        {
            return VinformationP;
        }
        else
        {
            return HinformationP;
        }
    }

    //去除无用线段(垂直)
    public void DeleteUselessLinesV(List<double[]> VinformationP)
    {
        // Runs first because the later steps compare only index 0 for x; making index 0 equal to
        // index 2 keeps those comparisons consistent.
        SlopeTransformV(VinformationP); //斜线变垂直
        paraSmallV(VinformationP); //共线重叠去除

        Voverlap(VinformationP);   //若线段之间有重叠，重叠部分归属于线段起始值较大的线段，且相邻线段的起始值更改为一致

        VparaGap(VinformationP);    //判断平行两条线之间的线段断开问题
        // Comes last: the merge steps above leave several slots holding the same array, and this
        // removes the repeated references.
        deleteSame(VinformationP);
    }

    //去除无用线段(水平)
    public void DeleteUselessLinesH(List<double[]> HinformationP)
    {
        SlopeTransformH(HinformationP); //斜线变水平
        Hoverlap(HinformationP);    //若线段之间有重叠，重叠部分归属于线段起始值较大的线段，且相邻线段的起始值更改为一致
        HparaGap(HinformationP); //相邻的平行两条线的虚线部分处理

        paraSmallH(HinformationP); //共线重叠去除
        deleteSame(HinformationP);  //去除重合线
    }

    //筛选有交点的垂直线段
    public List<double[]> VLinesHaveJoinPoint(List<Point> JoinPoints, List<double[]> VinformationP)
    {
        // A segment is added once for each join point lying on it, so a segment with two join
        // points appears twice.
        List<double[]> OnlyPointLineV = new List<double[]>();
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < JoinPoints.Count; j++)
            {
                double ex = VinformationP[i][0];
                double ey = VinformationP[i][1];
                double sx = VinformationP[i][2];
                double sy = VinformationP[i][3];
                double jx = JoinPoints[j].x;
                double jy = JoinPoints[j].y;
                // Needs an exact x match and y between index 3 and index 1 inclusive, which holds
                // only in the normalV order where index 1 is the larger y.
                if (jx == ex && jy <= ey && jy >= sy)
                {
                    OnlyPointLineV.Add(VinformationP[i]);
                }
            }
        }
        return OnlyPointLineV;
    }

    //筛选有交点的水平线段
    public List<double[]> HLinesHaveJoinPoint(List<Point> JoinPoints, List<double[]> HinformationP)
    {
        List<double[]> OnlyPointLineH = new List<double[]>();
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for (int j = 0; j < JoinPoints.Count; j++)
            {
                double ex = HinformationP[i][0];
                double ey = HinformationP[i][1];
                double sx = HinformationP[i][2];
                double sy = HinformationP[i][3];
                double jx = JoinPoints[j].x;
                double jy = JoinPoints[j].y;
                // Needs an exact y match and x between index 0 and index 2 inclusive, which holds
                // only in the normalH order.
                if (jy == ey && jx >= ex && jx <= sx)
                {
                    OnlyPointLineH.Add(HinformationP[i]);
                }
            }
        }
        return OnlyPointLineH;
    }

    //无交点存在的垂直线段
    public List<double[]> VLinesNoJoinPoint(List<double[]> VinformationP, List<double[]> OnlyPointLineV)
    {
        List<double[]> OnePointLineNoV = new List<double[]>();                          //没有交点存在的垂直线段

        for (int i = 0; i < VinformationP.Count; i++)
        {
            // Compares array references, not coordinates: OnlyPointLineV holds the same arrays.
            if (!OnlyPointLineV.Contains(VinformationP[i]))
            {
                OnePointLineNoV.Add(VinformationP[i]);
            }
        }
        return OnePointLineNoV;
    }

    //无交点存在的水平线段
    public List<double[]> HLinesNoJoinPoint(List<double[]> HinformationP, List<double[]> OnlyPointLineH)
    {

        List<double[]> OnePointLineNoH = new List<double[]>();                          //没有交点存在的水平线段

        for (int i = 0; i < HinformationP.Count; i++)
        {
            if (!OnlyPointLineH.Contains(HinformationP[i]))
            {
                OnePointLineNoH.Add(HinformationP[i]);
            }
        }
        return OnePointLineNoH;
    }

    //相近的垂直线段相互连接
    public List<double[]> JoinNearLineV(List<double[]> OnlyPointLinesV)
    {
        // Thre is the widest gap, in pixels, that a bridge may span.
        double Thre = 120;
        List<double[]> Abovepoints = new List<double[]>();
        List<double[]> DownPoints = new List<double[]>();
        //垂直相近线段相互连接
        for (int i = OnlyPointLinesV.Count - 1; i >= 0; i--)
        {
            for (int j = OnlyPointLinesV.Count - 1; j >= 0; j--)
            {
                double[] LineP1 = OnlyPointLinesV[i];
                double[] LineP2 = OnlyPointLinesV[j];
                double length1 = LineP1[1] - LineP1[3];
                double length2 = LineP2[1] - LineP2[3];
                double disV = Math.Abs(LineP1[0] - LineP2[0]);
                double Disdown = Math.Abs(LineP1[3] - LineP2[1]);
                double Disup = Math.Abs(LineP1[1] - LineP2[3]);

                // Every ordered pair is tried, including a segment with itself; the third test
                // rejects that case and the pair taken the wrong way round. Example: P1
                // (100,300,100,200), P2 (100,150,100,50) have lengths 100 and 100, Disdown
                // |200−150| = 50 ≤ 120 and Disup |300−50| = 250 > 200, so the bridge
                // (100,200,100,150) is built; with the roles swapped Disdown is 250 and nothing is
                // added.
                if (disV == 0 && Disdown <= Thre && Disup > length1 + length2)
                {
                    // newPoints1 runs from P1's index-3 end to P2's index-1 end, covering the gap;
                    // the returned list holds only these bridges, not the input segments.
                    double[] newPoints1 = new double[4] { LineP1[2], LineP1[3], LineP2[0], LineP2[1] };
                    double[] newPoints2 = new double[4] { LineP1[0], LineP1[1], LineP2[2], LineP2[3] };
                    Abovepoints.Add(newPoints1);
                    DownPoints.Add(newPoints2);
                }
            }
        }

        return Abovepoints;
    }

    //相近的水平线段相互连接
    public List<double[]> JoinNearLineH(List<double[]> OnlyPointLinesH)
    {
        double Thre = 120;
        List<double[]> AbovepointsH = new List<double[]>();
        for (int i = 0; i < OnlyPointLinesH.Count; i++)
        {
            double[] LineP1 = OnlyPointLinesH[i];
            for (int j = 0; j < OnlyPointLinesH.Count; j++)
            {
                double[] LineP2 = OnlyPointLinesH[j];
                // The two branches cover P2 lying right of P1 and P2 lying left of P1. Because
                // every ordered pair is visited, a gap between A and B is found once as (A,B) by
                // the first branch and once as (B,A) by the second, so each bridge is added twice
                // as separate arrays with the same coordinates.
                if (LineP1[2] < LineP2[0])
                {
                    double DisH = Math.Abs(LineP2[0] - LineP1[2]);    //水平距离
                    double DisV = Math.Abs(LineP1[1] - LineP2[1]);    //垂直距离
                    // DisV must be exactly zero, so pieces are joined only if their y values
                    // already match exactly. Example: (20,100,80,100) and (150,100,300,100) have a
                    // gap of 70 < 120 and give the bridge (80,100,150,100).
                    if (DisH < Thre && DisV == 0)
                    {
                        double[] upPoints = new double[4] { LineP1[2], LineP1[1], LineP2[0], LineP2[1] };   //构成上端线段点
                        AbovepointsH.Add(upPoints);
                    }
                }
                if (LineP2[2] < LineP1[0])
                {
                    double DisH = Math.Abs(LineP1[0] - LineP2[2]);
                    double DisV = Math.Abs(LineP1[1] - LineP2[1]);
                    if (DisH < Thre && DisV == 0)
                    {
                        double[] upPoints = new double[4] { LineP2[2], LineP1[3], LineP1[0], LineP2[1] };
                        AbovepointsH.Add(upPoints);
                    }
                }
            }
        }

        return AbovepointsH;
    }

    /////////////////////下面为级联算法分块/////////////////////////
    #region
    //Texture2D转换为Mat    
    private Mat Texture2DToMat(Texture2D Diagram)
    {
        // Rows and columns come from the texture size, with three 8-bit channels.
        Mat imgMat = new Mat(Diagram.height, Diagram.width, CvType.CV_8UC3);      //构建一个新的目标矩阵
        Utils.texture2DToMat(Diagram, imgMat);                                    //将纹理对象放到新建的矩阵中
        return imgMat;
    }

    //获取墙面二值图
    private Mat GetWall(Mat img)
    {
        // Converts in place, so the Mat passed in is changed as well.
        Imgproc.cvtColor(img, img, Imgproc.COLOR_RGB2BGR);      //RGB纹理转换为BGR彩色矩阵
        Mat gry_img = img.clone();
        Imgproc.cvtColor(img, gry_img, Imgproc.COLOR_BGR2GRAY);     //克隆灰度矩阵为灰度图
        Mat bw = gry_img.clone(); //构建二值空矩阵

        // Inverse binary threshold against the mean of a 13×13 neighborhood minus 2: pixels darker
        // than their surroundings (the drawn strokes) become 255 and everything else 0.
        Imgproc.adaptiveThreshold(gry_img, bw, 255, Imgproc.ADAPTIVE_THRESH_MEAN_C, Imgproc.THRESH_BINARY_INV, 13, 2);//自适应阈值二值
        Mat linek = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(2, 2));             //形态学,得到结构元素
        Mat kernal = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(3, 3));            //形态学,得到结构元素
        Mat kernalbig = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(4, 4));         //形态学,得到结构元素
        // Inverting, dilating the background and inverting back erodes the white strokes by the
        // 4×4 and then the 2×2 kernel, so strokes narrower than that vanish and thicker ones
        // shrink; the result is again white strokes on black.
        Core.bitwise_not(bw, bw);
        Imgproc.dilate(bw, bw, kernalbig);
        Imgproc.dilate(bw, bw, linek);
        Core.bitwise_not(bw, bw);
        return bw;
    }

    //识别垂直线段
    private Mat getVerticalLines(Mat bw)
    {
        Mat vertical = bw.clone();                                  //构建bigwh的副本

        // The kernel height is the image width divided by this value: a 1000-pixel-wide image
        // gives a 1×40 kernel, so the erode-then-dilate (an opening) keeps only white runs at
        // least 40 pixels tall and restores their extent.
        int verticalSize = 25;                                      //垂直线条的检测结构的大小

        int rows = vertical.cols() / verticalSize;                  //每25行构建一个矩形结构的矩阵

        Mat erticalStructure = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(1, rows));
        Imgproc.erode(vertical, vertical, erticalStructure);
        Imgproc.dilate(vertical, vertical, erticalStructure);

        Mat linesP = HoughLineTransform(vertical);
        return linesP;
    }

    //识别水平线段
    public Mat getHorizontalLines(Mat bw)
    {
        Mat horizontal = bw.clone();

        // The kernel width is the image width divided by 50; a 1000-pixel-wide image gives a 20×1
        // kernel, which keeps horizontal runs at least 20 pixels long.
        int horizontalSize = 50;

        int cols = horizontal.cols() / horizontalSize;
        Mat verticalStructure = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(cols, 1));
        Imgproc.erode(horizontal, horizontal, verticalStructure);
        Imgproc.dilate(horizontal, horizontal, verticalStructure);

        Mat linesP = HoughLineTransform(horizontal);

        return linesP;
    }

    //霍夫变换
    private Mat HoughLineTransform(Mat bw)
    {
        Mat linesP = new Mat();
        // Uses a 1-pixel rho step and a 1-degree angle step, with vote threshold, minimum length
        // and maximum gap all 0, so no segment is filtered out here by votes or length; the output
        // has one row per segment holding x1, y1, x2, y2.
        Imgproc.HoughLinesP(bw, linesP, 1, Math.PI / 180, 0, 0, 0);
        return linesP;
    }

    //获取矩阵信息
    private List<double[]> getsLinesInformations(Mat LinesP)
    {
        List<double[]> informationP = new List<double[]>();
        for (int i = 0; i < LinesP.rows(); i++)
        {
            // get returns the row's four channel values as a double[] {x1, y1, x2, y2}; an empty
            // Mat yields an empty list.
            informationP.Add(LinesP.get(i, 0));
        }
        return informationP;
    }

    //将存在“虚影”的垂直线段横坐标变成一致
    private void SlopeTransformV(List<double[]> VinformationP)
    {
        for (int i = 0; i < VinformationP.Count; i++)
        {
            double[] l = VinformationP[i];
            // Makes the segment exactly vertical by copying the second endpoint's x onto the
            // first; both y values are kept.
            if (l[0] != l[2])
            {
                l[0] = l[2];
            }
        }
    }

    //将存在“虚影”的水平线段纵坐标变成一致
    private void SlopeTransformH(List<double[]> HinformationP)
    {
        for (int i = 0; i < HinformationP.Count; i++)
        {
            double[] l = HinformationP[i];
            // Makes the segment exactly horizontal by copying the second endpoint's y onto the
            // first; both x values are kept.
            if (l[1] != l[3])
            {
                l[1] = l[3];
            }
        }
    }

    //平行共线去除（垂直线）
    private void paraSmallV(List<double[]> VinformationP)
    {
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < VinformationP.Count; j++)
            {
                double[] n1 = VinformationP[i];
                double[] n2 = VinformationP[j];

                double dis = Math.Abs(n1[0] - n2[0]);   //横向距离的绝对值
                // With index 1 as the larger y, this means n1's span contains n2's and the two lie
                // within disThre in x. Slot j then takes n1's array, so the two slots share one
                // array until deleteSame runs, and later tests in the same pass see the swap.
                // Example: n1 (100,300,100,50), n2 (105,200,105,80) pass with 300 ≥ 200, 50 ≤ 80
                // and dx 5.
                if (n1[1] >= n2[1] && n1[3] <= n2[3] && dis <= disThre)
                {
                    VinformationP[j] = VinformationP[i];
                }
            }
        }
    }

    //平行共线去除（水平线）
    private void paraSmallH(List<double[]> HinformationP)
    {
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] n1 = HinformationP[i];
                double[] n2 = HinformationP[j];

                double dis = Math.Abs(n1[1] - n2[1]);   //纵向距离的绝对值
                // n1 covers n2 in x and lies within disThre in y, so slot j takes n1's array.
                if (n1[0] <= n2[0] && n1[2] >= n2[2] && dis <= disThre)
                {
                    HinformationP[j] = HinformationP[i];
                }
            }
        }
    }

    //判断平行两条线之间的线段断开问题(垂直线)
    private void VparaGap(List<double[]> VinformationP)
    {
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < VinformationP.Count; j++)
            {
                double[] n1 = VinformationP[i];
                double[] n2 = VinformationP[j];
                double dis = Math.Abs(n1[0] - n2[0]);

                // n2 lies wholly below n1 in y (smaller values). If the gap is at most gapThrev
                // and x is within disThre, n1 is stretched to n2's far end. Example: n1
                // (100,300,100,200), n2 (102,190,102,50) have a gap of 10 and dx 2, so n1 becomes
                // (100,300,100,50) and slot j shares it.
                if (n1[3] >= n2[1])
                {
                    double ygap = n1[3] - n2[1];
                    if (ygap <= gapThrev && dis <= disThre)
                    {
                        // The write goes through the array, so every slot that already references
                        // it changes too, not only slot i.
                        VinformationP[i][3] = n2[3];
                        VinformationP[j] = VinformationP[i];
                    }

                }
                // Mirror case: n2 lies wholly above n1, and n1's index 1 is raised to n2's index
                // 1.
                if (n1[1] <= n2[3])
                {
                    double ygap = n2[3] - n1[1];
                    if (ygap < gapThrev && dis <= disThre)
                    {
                        VinformationP[i][1] = n2[1];
                        VinformationP[j] = VinformationP[i];
                    }
                }
            }
        }
    }

    //判断平行两条线之间的线段断开问题(水平线)
    private void HparaGap(List<double[]> HinformationP)
    {
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] n1 = HinformationP[i];
                double[] n2 = HinformationP[j];
                double dis = Math.Abs(n1[1] - n2[1]);
                // n2 starts at or to the right of n1's end. A gap up to gapThrev with y within
                // disThre stretches n1 to n2's right end. Example: (20,100,80,100) and
                // (90,103,200,103) have a gap of 10 and dy 3, so n1 becomes (20,100,200,100).
                if (n1[2] <= n2[0])
                {
                    double xgap = n2[0] - n1[2];
                    if (xgap <= gapThrev && dis <= disThre)
                    {
                        HinformationP[i][2] = n2[2];
                        HinformationP[j] = HinformationP[i];
                    }

                }
                // Mirror case: n2 ends left of n1's start, and n1 is stretched left to n2's start.
                if (n1[0] > n2[2])
                {
                    double xgap = n1[0] - n2[2];
                    if (xgap <= gapThrev && dis <= disThre)
                    {
                        HinformationP[i][0] = n2[0];
                        HinformationP[j] = HinformationP[i];
                    }
                }
            }
        }
    }

    //垂直重叠线段处理
    private void Voverlap(List<double[]> VinformationP)
    {
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < VinformationP.Count; j++)
            {
                double[] n1 = VinformationP[i];
                double[] n2 = VinformationP[j];
                double dis = Math.Abs(n1[0] - n2[0]);

                // n2's lower end lies strictly inside n1's span, and n1 becomes the union: index 1
                // takes the larger top and index 3 is unchanged because it is already the smaller.
                // Example: n1 (100,200,100,50), n2 (104,300,104,150) give 200 > 150 > 50, so n1
                // becomes (100,300,100,50).
                if (n1[1] > n2[3] && n1[3] < n2[3] && dis <= disThre)
                {
                    VinformationP[i][1] = n1[1] > n2[1] ? n1[1] : n2[1];
                    VinformationP[i][3] = n1[3] > n2[3] ? n2[3] : n1[3];
                    VinformationP[j] = VinformationP[i];
                }
            }
        }
    }

    //水平重叠线段处理
    private void Hoverlap(List<double[]> HinformationP)
    {
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] n1 = HinformationP[i];
                double[] n2 = HinformationP[j];
                double dis = Math.Abs(n1[1] - n2[1]);
                // n2's start lies strictly inside n1's x range, and n1 becomes the union: index 0
                // keeps the smaller start and index 2 takes the larger end.
                if (n1[2] > n2[0] && n1[0] < n2[0] && dis <= disThre)
                {
                    HinformationP[i][0] = n1[0] > n2[0] ? n2[0] : n1[0];
                    HinformationP[i][2] = n1[2] > n2[2] ? n1[2] : n2[2];
                    HinformationP[j] = HinformationP[i];
                }
            }
        }
    }

    ///垂直交点微调
    public void PointOptimizationV(List<double[]> VinformationP, List<Point> JoinPoints)
    {
        // Endpoints within 10 pixels of a join point snap to it.
        double threV = 10;
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < JoinPoints.Count; j++)
            {
                // The endpoint points are rebuilt for each join point, so a snap made for one join
                // point is the position later join points are measured from.
                Point E_p = new Point(VinformationP[i][0], VinformationP[i][1]);
                Point S_p = new Point(VinformationP[i][2], VinformationP[i][3]);
                Point J_p = JoinPoints[j];
                //端点到Join点的距离
                double E_JoinDis = CalculateDistance(E_p, J_p);
                double S_JointDis = CalculateDistance(S_p, J_p);
                //相近则进行微调（E）
                if (E_JoinDis <= threV && S_JointDis > threV)
                {
                    // Only one end snaps, and only while the other end is farther than threV; a
                    // segment with both ends near the point is left alone. Index 2 gets the same x
                    // so the segment stays vertical.
                    VinformationP[i][0] = J_p.x;
                    VinformationP[i][1] = J_p.y;
                    VinformationP[i][2] = J_p.x;
                }
                //微调(S)
                if (S_JointDis <= threV && E_JoinDis > threV)
                {
                    VinformationP[i][0] = J_p.x;
                    VinformationP[i][3] = J_p.y;
                    VinformationP[i][2] = J_p.x;
                }
            }
        }
    }

    //水平交点微调
    public void PointOptimizationH(List<double[]> HinformationP, List<Point> JoinPoints)
    {
        double threV = 10;
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for (int j = 0; j < JoinPoints.Count; j++)
            {
                Point E_p = new Point(HinformationP[i][0], HinformationP[i][1]);
                Point S_p = new Point(HinformationP[i][2], HinformationP[i][3]);
                Point J_p = JoinPoints[j];
                //端点到Join点的距离
                double E_JoinDis = CalculateDistance(E_p, J_p);
                double S_JointDis = CalculateDistance(S_p, J_p);
                //相近则进行微调（E）
                if (E_JoinDis <= threV && S_JointDis > threV)
                {
                    // Snapping E moves its x and sets both y values, which keeps the segment
                    // horizontal; the S case below moves index 2 instead.
                    HinformationP[i][0] = J_p.x;
                    HinformationP[i][1] = J_p.y;
                    HinformationP[i][3] = J_p.y;
                }
                //微调(S)
                if (S_JointDis <= threV && E_JoinDis > threV)
                {
                    HinformationP[i][2] = J_p.x;
                    HinformationP[i][1] = J_p.y;
                    HinformationP[i][3] = J_p.y;
                }
            }
        }
    }

    //线段间交点微调
    public void PointOptimizationLine(List<double[]> VinformationP, List<double[]> HinformationP)
    {
        // threV limits how far an endpoint may move; a difference of exactly 0 is skipped because
        // there is nothing to move.
        double threV = 10;
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] L_V = VinformationP[i];
                double[] L_H = HinformationP[j];
                Point E_V = new Point(L_V[0], L_V[1]);
                Point S_V = new Point(L_V[2], L_V[3]);

                Point E_H = new Point(L_H[0], L_H[1]);
                Point S_H = new Point(L_H[2], L_H[3]);
                // Requires V's x strictly inside H's x range and H's y strictly inside V's y range
                // (index 1 the larger), so the two lines cross away from their ends.
                if (E_V.x < S_H.x && E_V.x > E_H.x && E_H.y > S_V.y && E_H.y < E_V.y)
                {
                    // E_V, S_V, E_H and S_H are copies taken before any write, so all four tests
                    // use the coordinates from before the adjustment. Example: V (100,300,100,55),
                    // H (40,60,200,60) pass the crossing test, and |60−55| = 5 moves V's index 3
                    // to 60.
                    if (Math.Abs(E_H.y - S_V.y) < threV && Math.Abs(E_H.y - S_V.y) > 0)
                    {
                        VinformationP[i][3] = E_H.y;
                    }
                    if (Math.Abs(E_V.y - E_H.y) < threV && Math.Abs(E_V.y - E_H.y) > 0)
                    {
                        VinformationP[i][1] = E_H.y;
                    }
                    if (Math.Abs(E_V.x - E_H.x) < threV && Math.Abs(E_V.x - E_H.x) > 0)
                    {
                        HinformationP[j][0] = E_V.x;
                    }
                    if (Math.Abs(S_H.x - E_V.x) < threV && Math.Abs(S_H.x - E_V.x) > 0)
                    {

                        HinformationP[j][2] = E_V.x;
                    }
                }
            }
        }
    }

    //垂直线段和水平线段相交处理
    public void JoinCross(List<double[]> VinformationP, List<double[]> HinformationP)
    {
        double threV = 10;
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] L_V = VinformationP[i];
                double[] L_H = HinformationP[j];
                Point E_V = new Point(L_V[0], L_V[1]);
                Point S_V = new Point(L_V[2], L_V[3]);

                Point E_H = new Point(L_H[0], L_H[1]);
                Point S_H = new Point(L_H[2], L_H[3]);
                //交点纵坐标与横线的纵坐标达到一致
                if (E_V.x >= E_H.x && E_V.x <= S_H.x)
                {
                    // The range tests here are inclusive, so segments that touch at an end are
                    // also adjusted.
                    if (Math.Abs(E_V.y - E_H.y) < threV && Math.Abs(E_V.y - E_H.y) > 0)
                    {
                        VinformationP[i][1] = E_H.y;
                    }
                    if (Math.Abs(S_V.y - E_H.y) < threV && Math.Abs(S_V.y - E_H.y) > 0)
                    {
                        VinformationP[i][3] = E_H.y;
                    }
                }
                //交点横坐标与垂线的横坐标达到一致
                if (E_H.y >= S_V.y && E_H.y <= E_V.y)
                {
                    if (Math.Abs(E_H.x - E_V.x) < threV && Math.Abs(E_H.x - E_V.x) > 0)
                    {
                        HinformationP[j][0] = E_V.x;
                    }
                    // This test compares H's end with V's index 2 but writes V's index 0; the two
                    // agree once SlopeTransformV has made the segment vertical.
                    if (Math.Abs(S_H.x - S_V.x) < threV && Math.Abs(S_H.x - S_V.x) > 0)
                    {
                        HinformationP[j][2] = E_V.x;
                    }
                }
            }
        }
    }

    //垂直和水平线段相交点处理
    public void VHJoinPoint(List<double[]> VinformationP, List<double[]> HinformationP)
    {
        // A local 20-pixel threshold that hides the 10-pixel field of the same name.
        double disThre = 20;
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double[] LineV = VinformationP[i];
                double[] LineH = HinformationP[j];
                Point e_v = new Point(LineV[0], LineV[1]);
                Point s_v = new Point(LineV[2], LineV[3]);

                Point e_h = new Point(LineH[0], LineH[1]);
                Point s_h = new Point(LineH[2], LineH[3]);
                double vLength = Math.Abs(e_v.y - s_v.y);
                double hLength = Math.Abs(e_h.x - s_h.x);

                // All four endpoint distances are computed before any write, so later tests in the
                // same iteration use the original positions.
                double dis1 = CalculateDistance(e_v, e_h);  //两点间的距离
                double dis2 = CalculateDistance(e_v, s_h);
                double dis3 = CalculateDistance(s_v, e_h);
                double dis4 = CalculateDistance(s_v, s_h);
                //垂直线和水平线段交点处微调
                if (dis1 < disThre && dis1 > 0)
                {
                    // When a V end and an H end are within 20 pixels but not equal, the V end
                    // takes H's y and the H end takes V's x, so they meet. Example: V top
                    // (100,300) and H start (95,296) are √41 ≈ 6.4 apart, so V's index 1 becomes
                    // 296 and H's index 0 becomes 100.
                    VinformationP[i][1] = HinformationP[j][1];
                    HinformationP[j][0] = VinformationP[i][0];
                }
                if (dis2 < disThre && dis2 > 0)
                {
                    VinformationP[i][1] = HinformationP[j][1];
                    HinformationP[j][2] = VinformationP[i][0];
                }
                if (dis3 < disThre && dis3 > 0)
                {
                    VinformationP[i][3] = HinformationP[j][1];
                    HinformationP[j][0] = VinformationP[i][0];
                }
                if (dis4 < disThre && dis4 > 0)
                {
                    VinformationP[i][3] = HinformationP[j][1];
                    HinformationP[j][2] = VinformationP[i][0];
                }
            }
        }
    }

    //求得两点距离
    private double CalculateDistance(Point p_1, Point p_2)
    {
        double dis = Math.Sqrt((p_1.x - p_2.x) * (p_1.x - p_2.x) + (p_1.y - p_2.y) * (p_1.y - p_2.y));
        return dis;
    }

    //除去重复的线段
    public void deleteSame(List<double[]> informationP)
    {
        for (int i = 0; i < informationP.Count; i++)
        {
            // == on double[] compares references, so only slots that share one array (as the merge
            // steps create) count as duplicates; separate arrays with equal coordinates stay. j
            // runs downward so RemoveAt does not shift entries still to be checked.
            for (int j = informationP.Count - 1; j > i; j--)
            {
                if (informationP[i] == informationP[j])
                {
                    informationP.RemoveAt(j);
                }
            }
        }
    }

    //除去较小线段
    public void deleteSmall(List<double[]> informationP)
    {
        double threV = 20;
        // Iterates backward so that removals do not skip entries.
        for (int i = informationP.Count - 1; i >= 0; i--)
        {
            double[] n = informationP[i];
            // Length is measured only for exactly vertical or exactly horizontal segments; any
            // other segment keeps length 0 and is removed along with those shorter than 20 pixels.
            double length = 0;
            //垂直线
            if (n[0] == n[2])
            {
                length = Math.Abs(n[3] - n[1]);
            }
            //水平线
            else if (n[1] == n[3])
            {
                length = Math.Abs(n[2] - n[0]);
            }
            if (length < threV)
            {
                informationP.RemoveAt(i);
            }
        }
    }

    //矫正垂直线段
    public void LinesCorrectingV(List<double[]> VinformationP)
    {
        double gapThre = 10;
        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < VinformationP.Count; j++)
            {
                double[] V_Xd1 = VinformationP[i];
                double[] V_Xd2 = VinformationP[j];
                double dis = Math.Abs(V_Xd1[0] - V_Xd2[0]);
                //横向距离小于阈值
                if (dis <= gapThre)
                {
                    // Every segment within 10 pixels in x of segment i takes i's x on both ends,
                    // and later values of i see earlier changes. Example: x values 100, 108 and
                    // 116 give 108 → 100 when i is 0; 116 is 16 from both and stays.
                    VinformationP[j][2] = VinformationP[j][0] = VinformationP[i][0];
                }

            }
        }
    }

    //矫正水平线段
    public void LinesCorrectingH(List<double[]> HinformationP)
    {
        double gapThre = 10;
        for (int i = 0; i < HinformationP.Count; i++)
        {
            for(int j = 0; j < HinformationP.Count; j++)
            {
                double[] H_Xd1 = HinformationP[i];
                double[] H_Xd2 = HinformationP[j];
                double dis = Math.Abs(H_Xd1[1] - H_Xd2[1]);
                //纵向距离小于阈值
                if(dis <= gapThre)
                {
                    // Same rule on y: indexes 1 and 3 both take segment i's y when it is within 10
                    // pixels.
                    HinformationP[j][1] = HinformationP[j][3] = HinformationP[i][1];
                }
            }
        }
    }

    //交点信息
    public List<Point> JoinLines(List<double[]> VinformationP, List<double[]> HinformationP)
    {
        List<Point> pointJoins = new List<Point>();

        for (int i = 0; i < VinformationP.Count; i++)
        {
            for (int j = 0; j < HinformationP.Count; j++)
            {
                double v_x1 = VinformationP[i][0];
                double v_y1 = VinformationP[i][1];
                double v_x2 = VinformationP[i][2];
                double v_y2 = VinformationP[i][3];

                double h_x1 = HinformationP[j][0];
                double h_y1 = HinformationP[j][1];
                double h_x2 = HinformationP[j][2];
                double h_y2 = HinformationP[j][3];
                Point pointJoin = new Point();            //交点
                // Tolerance box: V's x must lie within H's x range widened by JoinPointThr on each
                // side, and H's y within V's y range (index 1 the larger) widened the same way.
                // Example with JoinPointThr 10: V (100,300,100,50) and H (20,305,95,305) pass,
                // since 100 ≤ 105 and 305 ≤ 310.
                if (v_x1 <= h_x2 + JoinPointThr
                    && v_x1 >= h_x1 - JoinPointThr
                    && h_y1 <= v_y1 + JoinPointThr
                    && h_y1 >= v_y2 - JoinPointThr)         //使得存在差值
                {
                    pointJoin = crossPoint(VinformationP[i], HinformationP[j]);
                    // The crossing point extends whichever segment falls short of it. For the
                    // example the point is (100,305): 305 > 300 moves V's index 1 to 305, and
                    // below, 100 > 95 moves H's index 2 to 100. The bounds v_y1, h_x2 and the
                    // others were read before these writes.
                    if (pointJoin.y < v_y1 && pointJoin.y > v_y2 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        VinformationP[i] = VinformationP[i];
                    }
                    else if (pointJoin.y > v_y1 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        VinformationP[i][1] = pointJoin.y;
                    }
                    else if (pointJoin.y < v_y2 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        VinformationP[i][3] = pointJoin.y;
                    }

                    if (pointJoin.x > h_x1 && pointJoin.x < h_x2 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        HinformationP[j] = HinformationP[j];
                    }
                    else if (pointJoin.x > h_x2 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        HinformationP[j][2] = pointJoin.x;
                    }
                    else if (pointJoin.x < h_x1 && pointJoin.x != 0 && pointJoin.y != 0)
                    {
                        HinformationP[j][0] = pointJoin.x;
                    }
                }
                // A zero coordinate means no point: pairs that fail the box keep the default
                // (0,0), and crossPoint returns 0 for parallel lines, so a crossing that lies on x
                // = 0 or y = 0 is dropped as well. The same point can be added more than once, for
                // example from slots that share one array.
                if (pointJoin.x != 0 && pointJoin.y != 0)
                {
                    pointJoins.Add(pointJoin);
                }

            }
        }
        return pointJoins;
    }

    //求交点(垂直形成l1，水平形成l2)
    private Point crossPoint(double[] VLinePoint, double[] HLinePoint)
    {
        double v_x1 = VLinePoint[0];
        double v_y1 = VLinePoint[1];
        double v_x2 = VLinePoint[2];
        double v_y2 = VLinePoint[3];

        double h_x1 = HLinePoint[0];
        double h_y1 = HLinePoint[1];
        double h_x2 = HLinePoint[2];
        double h_y2 = HLinePoint[3];
        // Computes where the two infinite lines through the segments cross. x_a equals
        // (h_x2−h_x1)(v_y2−v_y1) − (v_x2−v_x1)(h_y2−h_y1), the cross product of the two
        // directions, so it is 0 only for parallel or zero-length lines, and then 0 is reported as
        // the coordinate.
        double x_a = h_x2 * v_y2 - h_x2 * v_y1 - h_x1 * v_y2 + h_x1 * v_y1 - v_x2 * h_y2 + v_x2 * h_y1 + v_x1 * h_y2 - v_x1 * h_y1;
        double x_b = h_y1 * h_x2 * v_x2 - h_y2 * h_x1 * v_x2 - h_y1 * h_x2 * v_x1 + h_y2 * h_x1 * v_x1 - v_y1 * v_x2 * h_x2 + v_y2 * v_x1 * h_x2 + v_y1 * v_x2 * h_x1 - v_y2 * v_x1 * h_x1;

        Point joinP = new Point();
        if (x_a == 0)
        {
            joinP.x = 0;
        }
        else
        {
            joinP.x = x_b / x_a;
        }

        // y_a is −x_a. For V (100,300,100,50) and H (20,305,95,305), x_a = −18750 and x_b =
        // −1875000 give x = 100, and y_a = 18750 and y_b = 5718750 give y = 305.
        double y_a = h_y2 * v_x2 - h_y2 * v_x1 - h_y1 * v_x2 + v_x1 * h_y1 - v_y2 * h_x2 + v_y2 * h_x1 + v_y1 * h_x2 - v_y1 * h_x1;
        double y_b = -(h_y1 * h_x2 * v_y2) + h_y2 * h_x1 * v_y2 + h_y1 * h_x2 * v_y1 - h_y2 * h_x1 * v_y1 + v_y1 * v_x2 * h_y2 - v_y1 * v_x2 * h_y1 - v_y2 * v_x1 * h_y2 + v_y2 * v_x1 * h_y1;

        if (y_a == 0)
        {
            joinP.y = 0;
        }
        else
        {
            joinP.y = y_b / y_a;
        }

        return joinP;
    }

    //调整垂直线段的两端点，使得大的纵坐标对应的点创建为起始点，并更改点的顺序索引
    public void normalV(List<double[]> VinformationP)
    {
        for (int i = 0; i < VinformationP.Count; i++)
        {
            double[] V_Xd = VinformationP[i];
            // Swaps only the y values so that index 1 holds the larger y; x is left alone, which
            // matters only when indexes 0 and 2 differ.
            if (V_Xd[1] < V_Xd[3])
            {
                double topY = V_Xd[3];
                VinformationP[i][3] = V_Xd[1];
                VinformationP[i][1] = topY;
            }
        }
    }

    //调整水平线段的两端点，使得小的横坐标对应的点创建为起始点，并更改点的顺序索引
    public void normalH(List<double[]> HinformationH)
    {
        for (int i = 0; i < HinformationH.Count; i++)
        {
            double[] H_Xd = HinformationH[i];
            // Swaps only the x values so that index 0 holds the smaller x; the y values stay.
            if (H_Xd[0] > H_Xd[2])
            {
                double leftX = H_Xd[2];
                HinformationH[i][2] = H_Xd[0];
                HinformationH[i][0] = leftX;
            }
        }
    }

    //邻近交点处理
    public void NearPoint(List<Point> Joins)
    {
        // The snapshot gives each point's position from before this pass, while Joins[j] is read
        // live, so points already moved in this pass are compared at their new place.
        List<Point> Joins_copy = new List<Point>(Joins);
        double disThre = 5;
        for (int i = 0; i < Joins_copy.Count; i++)
        {
            for (int j = 0; j < Joins_copy.Count; j++)
            {
                double gap_x = Math.Abs(Joins_copy[i].x - Joins[j].x);  //x点间的距离
                double gap_y = Math.Abs(Joins_copy[i].y - Joins[j].y);  //y点间的距离
                //点间t距离小于阈值则采用优先级高的值
                if (gap_x < disThre && gap_y < disThre)
                {
                    // The last close j in order wins, and i always matches itself. Example: with
                    // (100,300) and (103,302), i = 0 takes (103,302) from j = 1; for i = 1 the
                    // moved slot 0 matches too, so both slots end up holding the same Point
                    // object.
                    Joins[i] = Joins[j];
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the points that occur once under ==, counting the point itself; a point present
    /// two or more times is dropped entirely rather than kept once.
    /// </summary>
    public List<Point> WhetherJoin(List<Point> Points)
    {
        List<Point> copyPoints = new List<Point>();

        for (int i = 0; i < Points.Count; i++)
        {
            int count = 0;                                      //统计交点数值
            for (int j = 0; j < Points.Count; j++)
            {
                if (Points[i] == Points[j])
                {
                    count++;
                }
            }
            if (count == 1)                                    //存在单个交点的情况
            {
                copyPoints.Add(Points[i]);
            }
        }
        return copyPoints;
    }

    //线段并集为线段的端点
    public List<Point> LineToPoints(List<double[]> Lines)
    {
        // Holds two points per segment, first the index 0/1 end and then the index 2/3 end, so the
        // count is twice Lines.Count.
        List<Point> LinePoints = new List<Point>();
        for (int i = 0; i < Lines.Count; i++)
        {
            double[] L = Lines[i];
            Point E_L = new Point(L[0], L[1]);
            Point S_L = new Point(L[2], L[3]);
            LinePoints.Add(E_L);
            LinePoints.Add(S_L);
        }
        return LinePoints;
    }

    //垂直线段的联通
    public void UnionLinesV(List<double[]> Lines)
    {
        for(int i = 0; i < Lines.Count; i++)
        {
            for(int j = 0; j < Lines.Count; j++)
            {
                double[] L = Lines[i]; //原线段
                double[] UL = Lines[j];   //并集线段
                //头部处理
                if (L[1] > UL[1]     //原线段纵值大于并集线段纵值
                    && L[2] == UL[0] //原线段横值等于并集线段横值
                    && L[3] == UL[1])//原线段初始纵值等于并集线段初始纵值
                {
                    // L's index-3 end meets UL's index-1 end at the same x, so L is extended to
                    // UL's far end and slot j then shares L's array. Example: L (100,300,100,200)
                    // and UL (100,200,100,50) give L (100,300,100,50).
                    Lines[i][3] = UL[3];
                    Lines[j] = Lines[i];
                }
                //尾部处理
                if (UL[1] > L[1]     //并集线段纵值大于原线段纵值
                    && L[2] == UL[0] //原线段横值等于并集线段横值
                    && L[3] == UL[1])//原线段初始纵值等于并集线段初始纵值
                {
                    // Same join condition, taken when UL's index 1 is greater than L's; here L's
                    // index 1 is raised to UL's.
                    Lines[i][1] = UL[1];
                    Lines[j] = Lines[i];
                }
            }
        }
    }

    //水平线段的联通
    public void UnionLinesH(List<double[]> Lines)
    {
        for (int i = 0; i < Lines.Count; i++)
        {
            for (int j = 0; j < Lines.Count; j++)
            {
                double[] L = Lines[i]; //原线段
                double[] UL = Lines[j];   //并集线段
                //头部处理
                if (L[0] < UL[0]     //原线段横值小于并集线段横值
                    && L[2] == UL[0] //原线段横值等于并集线段初始横值
                    && L[3] == UL[1])//原线段纵值等于并集线段初始纵值
                {
                    // L ends exactly where UL starts at the same y, so L takes UL's right end and
                    // slot j shares L's array. Example: L (20,100,80,100) and UL (80,100,150,100)
                    // give L (20,100,150,100).
                    Lines[i][2] = UL[2];
                    Lines[j] = Lines[i];
                }
                //尾部处理
                if (UL[0] < L[0]     //并集线段横值小于原线段横值
                    && L[2] == UL[0] //原线段横值等于并集线段初始横值
                    && L[3] == UL[1])//原线段纵值等于并集线段初始纵值
                {
                    // Same join condition, taken when UL starts left of L; L's start moves to UL's
                    // start.
                    Lines[i][0] = UL[0];
                    Lines[j] = Lines[i];
                }
            }
        }
    }
    #endregion
}
