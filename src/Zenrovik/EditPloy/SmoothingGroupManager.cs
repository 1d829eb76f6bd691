/*
 * Keeps the named smoothing groups of one mesh as an ordered list, where a group's index is its
 * identity for lookups and removal. Each group holds its own polygon list, and the manager adds,
 * finds and removes polygons by scanning the groups in order. Refresh prunes polygons the mesh no
 * longer returns, and CloneFor rebuilds the whole set for a copied mesh through a map from old to
 * new polygons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A named set of polygons whose shared vertices get averaged normals, so the surface looks
    /// smooth across their edges.
    /// </summary>
    [Serializable]
    public class SmoothingGroup : PolygonGroup
    {
        public string name;

        public SmoothingGroup(string _name)
        {
            name = _name;
        }

        public void AddPolygon(SimplePolygon polygon)
        {
            // Null is ignored and a polygon already in this group is not added twice; the Contains
            // check is a linear scan.
            if (polygon != null && !polygons_.Contains(polygon))
                polygons_.Add(polygon);
        }

        public bool RemovePolygon(SimplePolygon polygon)
        {
            return polygons_.Remove(polygon);
        }

        internal void Retain(HashSet<SimplePolygon> alive)
        {
            // Every polygon missing from the alive set is removed, and the set gives a
            // constant-time lookup per polygon.
            polygons_.RemoveAll(p => !alive.Contains(p));
        }

        internal SmoothingGroup CloneFor(Dictionary<SimplePolygon, SimplePolygon> map)
        {
            // The copy keeps this group's name, and its polygons are filled in by CopyInto using
            // the map.
            return CopyInto(new SmoothingGroup(name), map);
        }
    }

    /// <summary>
    /// The smoothing groups of a mesh. A polygon belongs to at most one group.
    /// </summary>
    [Serializable]
    public class SmoothingGroupManager
    {
        List<SmoothingGroup> groups_ = new List<SmoothingGroup>();
        /// <summary>
        /// This field is not serialized, so Refresh does nothing while it is null.
        /// </summary>
        [NonSerialized] EditableMesh mesh_;

        public SmoothingGroupManager(EditableMesh mesh)
        {
            mesh_ = mesh;
        }

        public int GetSmoothingGroupCount()
        {
            return groups_.Count;
        }

        public SmoothingGroup GetSmoothingGroup(int index)
        {
            // An out-of-range index gives null instead of throwing.
            return index >= 0 && index < groups_.Count ? groups_[index] : null;
        }

        /// <summary>
        /// The group names, or null when there are no groups.
        /// </summary>
        public string[] GetNames()
        {
            // Callers must handle null here, not an empty array.
            if (groups_.Count == 0)
                return null;
            string[] names = new string[groups_.Count];
            for (int i = 0; i < groups_.Count; i++)
                names[i] = groups_[i].name;
            return names;
        }

        public SmoothingGroup AddSmoothingGroup(string name)
        {
            SmoothingGroup group = new SmoothingGroup(name);
            groups_.Add(group);
            return group;
        }

        public void RemoveGroup(int index)
        {
            // An out-of-range index is silently ignored.
            if (index >= 0 && index < groups_.Count)
                groups_.RemoveAt(index);
        }

        public void RemoveAllEmpty()
        {
            groups_.RemoveAll(g => g.GetPolygonCount() == 0);
        }

        /// <summary>
        /// Takes the polygon out of whatever group holds it.
        /// </summary>
        public void RemovePolygon(SimplePolygon polygon)
        {
            // Every group is visited rather than stopping at the first match, so the polygon
            // leaves all groups that hold it.
            for (int i = 0; i < groups_.Count; i++)
                groups_[i].RemovePolygon(polygon);
        }

        public SmoothingGroup FindGroup(SimplePolygon polygon)
        {
            // The first holding group in list order wins.
            for (int i = 0; i < groups_.Count; i++)
                if (groups_[i].Contains(polygon))
                    return groups_[i];
            return null;
        }

        /// <summary>
        /// Drops polygons that are no longer in the model.
        /// </summary>
        public void Refresh()
        {
            if (mesh_ == null)
                return;
            // The set is built once so each group's pruning is a hash lookup per polygon.
            HashSet<SimplePolygon> alive = new HashSet<SimplePolygon>(mesh_.GetPolygons(0));
            for (int i = 0; i < groups_.Count; i++)
                groups_[i].Retain(alive);
        }

        public void Invalidate()
        {
            Refresh();
        }

        internal SmoothingGroupManager CloneFor(EditableMesh mesh, Dictionary<SimplePolygon, SimplePolygon> map)
        {
            SmoothingGroupManager manager = new SmoothingGroupManager(mesh);
            // Groups are cloned in the same order, so indices stay valid in the copy.
            for (int i = 0; i < groups_.Count; i++)
                manager.groups_.Add(groups_[i].CloneFor(map));
            return manager;
        }
    }
}
