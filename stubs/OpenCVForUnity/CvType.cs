// Stand-in for OpenCV for Unity's CvType, written for this project: OpenCV's matrix type codes.
namespace OpenCVForUnity
{
    public class CvType
    {
        public const int CV_8U = 0, CV_8S = 1, CV_16U = 2, CV_16S = 3, CV_32S = 4, CV_32F = 5, CV_64F = 6;

        public static readonly int CV_8UC1 = makeType(CV_8U, 1);
        public static readonly int CV_8UC3 = makeType(CV_8U, 3);
        public static readonly int CV_8UC4 = makeType(CV_8U, 4);
        public static readonly int CV_32SC4 = makeType(CV_32S, 4);

        /// <summary>
        /// Channels are not checked here, unlike OpenCV for Unity, which throws for counts below 1
        /// or above 511.
        /// </summary>
        public static int makeType(int depth, int channels)
        {
            return (depth & 7) + ((channels - 1) << 3);
        }

        public static int depth(int type)
        {
            return type & 7;
        }

        public static int channels(int type)
        {
            return (type >> 3) + 1;
        }

        public static string typeToString(int type)
        {
            string[] names = { "CV_8U", "CV_8S", "CV_16U", "CV_16S", "CV_32S", "CV_32F", "CV_64F", "CV_USRTYPE1" };
            return names[depth(type)] + "C" + channels(type);
        }
    }
}
