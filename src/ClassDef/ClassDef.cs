/*
 * Two plain data holders: a HashSet and a List kept together by the references passed in, and a
 * wall-outline node with a point, a flag and an axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClassDef
{
    //带hashTable的List
    public class HashAndList<T>
    {
        public HashSet<T> hashTable;
        public List<T> list;

        public HashAndList(HashSet<T> hashTable, List<T> list)
        {
            this.hashTable = hashTable;
            this.list = list;
        }
    }

    //墙体轮廓的节点
    public class AttachPoint
    {
        public RegionAlgorism.RegPoint p;
        public bool flag;
        public Enums.Axis Axis;
    }
}
