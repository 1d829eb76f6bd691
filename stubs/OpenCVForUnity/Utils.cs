// Stand-in for OpenCV for Unity's Utils, written for this project: copies a Texture2D's pixels into a Mat.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace OpenCVForUnity
{
    public class Utils
    {
        /// <summary>
        /// Copies the texture into mat, which must have the texture's size and be CV_8UC4 (RGBA),
        /// CV_8UC3 (RGB) or CV_8UC1 (grey). Rows are flipped, since a texture's first row is its
        /// bottom and a Mat's first row is its top.
        /// </summary>
        public static void texture2DToMat(Texture2D texture2D, Mat mat)
        {
            if (texture2D == null)
                throw new ArgumentNullException("texture2D");
            if (mat == null)
                throw new ArgumentNullException("mat");
            int w = texture2D.width, h = texture2D.height;
            if (mat.cols() != w || mat.rows() != h)
                throw new ArgumentException("The Mat object has to be of the same size as the Texture2D object.");
            int cn = mat.channels();
            if (CvType.depth(mat.type()) != CvType.CV_8U || (cn != 1 && cn != 3 && cn != 4))
                throw new ArgumentException("The Mat object has to be of the types 'CV_8UC4' (RGBA) , 'CV_8UC3' (RGB) or 'CV_8UC1' (GRAY).");

            Color32[] pixels = texture2D.GetPixels32();
            byte[] row = new byte[w * cn];
            for (int r = 0; r < h; r++)
            {
                int src = (h - 1 - r) * w;
                for (int c = 0; c < w; c++)
                {
                    Color32 p = pixels[src + c];
                    int o = c * cn;
                    if (cn == 1)
                    {
                        row[o] = (byte)Math.Round(0.299 * p.r + 0.587 * p.g + 0.114 * p.b);
                    }
                    else
                    {
                        row[o] = p.r;
                        row[o + 1] = p.g;
                        row[o + 2] = p.b;
                        if (cn == 4) row[o + 3] = p.a;
                    }
                }
                Marshal.Copy(row, 0, mat.nativeObj.Ptr(r), row.Length);
            }
        }
    }
}
