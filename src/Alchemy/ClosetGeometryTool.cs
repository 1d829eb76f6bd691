/*
 * Range holder whose max fields start at float.MinValue and min fields at float.MaxValue, so
 * taking a max or min against any finite coordinate replaces the start value.
 */
using UnityEngine;
namespace Alchemy
{
    public class ClosetGeometryTool
    {
        /// <summary>
        /// 尺寸
        /// </summary>
        public Vector3 size = new Vector3(0,0,0);
        /// <summary>
        /// x最大坐标
        /// </summary>
        public float xMax = float.MinValue;

        public float yMax = float.MinValue;

        public float zMax = float.MinValue;

        /// <summary>
        /// x最小坐标
        /// </summary>
        public float xMin = float.MaxValue;

        public float yMin = float.MaxValue;

        public float zMin = float.MaxValue;
    }
}
