/*
 * Three coordinates stored as strings; each stays null until assigned.
 */
using UnityEngine;

namespace Alchemy
{
    public class Vector_3D
    {
        public string x;
        public string y;
        public string z;
    }
}
