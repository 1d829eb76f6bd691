// Stand-in for OpenCV for Unity's Core, written for this project: the calls used are handed on to OpenCvSharp4's Cv2.
namespace OpenCVForUnity
{
    public class Core
    {
        public static void bitwise_not(Mat src, Mat dst)
        {
            OpenCvSharp.Cv2.BitwiseNot(src.nativeObj, dst.nativeObj);
        }
    }
}
