/*
 * Cabinet and board records whose vectors are string-based Vector_3D or Vector_4D objects, all
 * created empty at construction. A CabinetBodyData owns a list of top-level boards, and each
 * BoardData can hold further boards, so boards form a tree of any depth.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class CabinetBodyData
    {
        public string name;
        /// <summary>
        /// 尺寸
        /// </summary>
        public Vector_3D scale = new Vector_3D();
        /// <summary>
        /// 面板坐标
        /// </summary>
        public Vector_3D position = new Vector_3D();
        public Vector_4D rotation = new Vector_4D();

        public CabInfoFSaveAndRegain cabinetInfo = new CabInfoFSaveAndRegain();
        public List<BoardData> boards = new List<BoardData>() { };
    }

    /// <summary>
    /// 橱柜板子数据
    /// </summary>
    public class BoardData
    {
        /// <summary>
        /// 板子Id
        /// </summary>
        public string id;
        public string origionID;
        
        public string name;
        /// <summary>
        /// "CabSurface_Front",
        /// </summary>
        public string layer;
        public string pc;
        public string web;
        public string ios;
        public string android;
        /// <summary>
        /// Defaults to "248" unless set, separate from meshData.texName, which starts empty.
        /// </summary>
        public string texName = "248";
        public Vector_3D scale = new Vector_3D();
        public Vector_3D bc_size = new Vector_3D();
        public Vector_3D bc_center = new Vector_3D();
        /// <summary>
        /// 世界坐标
        /// </summary>
        public Vector_3D position = new Vector_3D();
        public Vector_3D localPos = new Vector_3D();//相对父物体的坐标
        public Vector_4D rotation = new Vector_4D();
        public MeshData meshData = new MeshData();
        /// <summary>
        /// Starts empty, so walking a board with no children needs no null check.
        /// </summary>
        public List<BoardData> boards = new List<BoardData>();

    }
}
