// Stand-in for OpenCV for Unity's Imgproc, written for this project: the calls used are handed on to OpenCvSharp4's Cv2, with OpenCV's constant values.
using OpenCvSharp;

namespace OpenCVForUnity
{
    public class Imgproc
    {
        public const int COLOR_RGB2BGR = 4;
        public const int COLOR_BGR2GRAY = 6;

        public const int ADAPTIVE_THRESH_MEAN_C = 0;
        public const int ADAPTIVE_THRESH_GAUSSIAN_C = 1;

        public const int THRESH_BINARY = 0;
        public const int THRESH_BINARY_INV = 1;

        public const int MORPH_RECT = 0;
        public const int MORPH_CROSS = 1;
        public const int MORPH_ELLIPSE = 2;

        public static void cvtColor(Mat src, Mat dst, int code)
        {
            Cv2.CvtColor(src.nativeObj, dst.nativeObj, (ColorConversionCodes)code);
        }

        public static void adaptiveThreshold(Mat src, Mat dst, double maxValue, int adaptiveMethod, int thresholdType, int blockSize, double C)
        {
            Cv2.AdaptiveThreshold(src.nativeObj, dst.nativeObj, maxValue, (AdaptiveThresholdTypes)adaptiveMethod, (ThresholdTypes)thresholdType, blockSize, C);
        }

        public static Mat getStructuringElement(int shape, Size ksize)
        {
            return new Mat(Cv2.GetStructuringElement((MorphShapes)shape, new OpenCvSharp.Size(ksize.width, ksize.height)));
        }

        public static void dilate(Mat src, Mat dst, Mat kernel)
        {
            Cv2.Dilate(src.nativeObj, dst.nativeObj, kernel.nativeObj);
        }

        public static void erode(Mat src, Mat dst, Mat kernel)
        {
            Cv2.Erode(src.nativeObj, dst.nativeObj, kernel.nativeObj);
        }

        /// <summary>
        /// Probabilistic Hough transform. As in OpenCV, lines becomes an N x 1 matrix of four
        /// 32-bit ints per row (x1, y1, x2, y2), empty when nothing is found.
        /// </summary>
        public static void HoughLinesP(Mat image, Mat lines, double rho, double theta, int threshold, double minLineLength, double maxLineGap)
        {
            LineSegmentPoint[] segments = Cv2.HoughLinesP(image.nativeObj, rho, theta, threshold, minLineLength, maxLineGap);
            OpenCvSharp.Mat result = segments.Length == 0 ? new OpenCvSharp.Mat() : new OpenCvSharp.Mat(segments.Length, 1, MatType.CV_32SC4);
            for (int i = 0; i < segments.Length; i++)
            {
                result.Set(i, 0, new Vec4i(segments[i].P1.X, segments[i].P1.Y, segments[i].P2.X, segments[i].P2.Y));
            }
            lines.nativeObj.Dispose();
            lines.nativeObj = result;
        }
    }
}
