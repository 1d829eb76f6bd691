/*
 * Frame settings: the foot-clearance values default to zero and lowerCabHeight to 2000.
 */
using UnityEngine;
namespace Alchemy
{
    public class FrameData
    {
        public float avoidFootHeight; // 避脚高度
        public float left_AvoidFootDepth; // 避脚深度
        public float right_AvoidFootDepth;

        public float lowerCabHeight = 2000; // 吊柜高度应该小于这个高度  可以包含
    }
}
