/*
 * Six float limits, one per box side, each defaulting to zero.
 */
using UnityEngine;

namespace Alchemy
{
    public class Boundary
    {
        //  前后左右上下
        public float B_Forward;
        public float B_Back;
        public float B_Left;
        public float B_Right;
        public float B_Up;
        public float B_Down;
    }
}
