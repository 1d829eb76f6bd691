using System;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A set of a mesh's polygons with an instance ID: what smoothing groups and UV islands share.
    /// </summary>
    [Serializable]
    public abstract class PolygonGroup
    {
        public ulong instanceID;
        protected List<SimplePolygon> polygons_ = new List<SimplePolygon>();

        static ulong nextInstanceID_ = 1;

        protected PolygonGroup()
        {
            AssignInstanceID();
        }

        public void AssignInstanceID()
        {
            instanceID = nextInstanceID_++;
        }

        public int GetPolygonCount()
        {
            return polygons_.Count;
        }

        public SimplePolygon GetPolygon(int index)
        {
            return polygons_[index];
        }

        public bool Contains(SimplePolygon polygon)
        {
            return polygons_.Contains(polygon);
        }

        /// <summary>
        /// Gives the copy this group's ID and the polygons that the map holds for its own.
        /// </summary>
        protected T CopyInto<T>(T copy, Dictionary<SimplePolygon, SimplePolygon> map) where T : PolygonGroup
        {
            copy.instanceID = instanceID;
            for (int i = 0; i < polygons_.Count; i++)
            {
                SimplePolygon p;
                if (map.TryGetValue(polygons_[i], out p))
                    copy.polygons_.Add(p);
            }
            return copy;
        }
    }
}
