/*
 * Two coordinates kept as strings, each null until assigned.
 */
using UnityEngine;

namespace Alchemy
{
    public class Vector_2D
    {
        public string x;
        public string y;
    }
}
