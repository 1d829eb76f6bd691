// Stand-in for OpenCV for Unity's Mat (old flat namespace OpenCVForUnity), written for this project: it holds an OpenCvSharp4 Mat and hands the calls on to it.
using System;
using System.Runtime.InteropServices;

namespace OpenCVForUnity
{
    public class Mat : IDisposable
    {
        /// <summary>
        /// The OpenCvSharp matrix this one stands for. Operations that write to a Mat write into
        /// this object, so a Mat passed as both source and destination changes in place.
        /// </summary>
        internal OpenCvSharp.Mat nativeObj;

        public Mat()
        {
            nativeObj = new OpenCvSharp.Mat();
        }

        public Mat(int rows, int cols, int type)
        {
            nativeObj = new OpenCvSharp.Mat(rows, cols, (OpenCvSharp.MatType)type);
        }

        internal Mat(OpenCvSharp.Mat m)
        {
            nativeObj = m;
        }

        public Mat clone()
        {
            return new Mat(nativeObj.Clone());
        }

        public int rows()
        {
            return nativeObj.Rows;
        }

        public int cols()
        {
            return nativeObj.Cols;
        }

        public int type()
        {
            return nativeObj.Type().Value;
        }

        public int channels()
        {
            return nativeObj.Channels();
        }

        public bool empty()
        {
            return nativeObj.Empty();
        }

        /// <summary>
        /// The channel values of one element as doubles, or null outside the matrix.
        /// </summary>
        public double[] get(int row, int col)
        {
            if (row < 0 || col < 0 || row >= nativeObj.Rows || col >= nativeObj.Cols)
            {
                return null;
            }
            int cn = nativeObj.Channels();
            int depth = nativeObj.Depth();
            IntPtr p = nativeObj.Ptr(row, col);
            double[] values = new double[cn];
            for (int c = 0; c < cn; c++)
            {
                switch (depth)
                {
                    case CvType.CV_8U: values[c] = Marshal.ReadByte(p, c); break;
                    case CvType.CV_8S: values[c] = (sbyte)Marshal.ReadByte(p, c); break;
                    case CvType.CV_16U: values[c] = (ushort)Marshal.ReadInt16(p, c * 2); break;
                    case CvType.CV_16S: values[c] = Marshal.ReadInt16(p, c * 2); break;
                    case CvType.CV_32S: values[c] = Marshal.ReadInt32(p, c * 4); break;
                    case CvType.CV_32F: values[c] = BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(p, c * 4)), 0); break;
                    case CvType.CV_64F: values[c] = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p, c * 8)); break;
                    default: throw new NotSupportedException("Mat.get: depth " + depth);
                }
            }
            return values;
        }

        public void Dispose()
        {
            if (nativeObj != null)
            {
                nativeObj.Dispose();
                nativeObj = null;
            }
        }

        public override string ToString()
        {
            return "Mat [ " + rows() + "*" + cols() + "*" + CvType.typeToString(type()) + " ]";
        }
    }
}
