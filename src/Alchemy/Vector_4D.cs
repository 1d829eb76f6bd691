/*
 * Four string components, null until set; CabinetBodyData uses it for rotation.
 */
using UnityEngine;

namespace Alchemy
{
    public class Vector_4D
    {
        public string x;
        public string y;
        public string z;
        public string w;
    }
}
