/*
 * Mesh buffers in lists, all empty at start; vertices, uv and normals hold string vectors, and
 * index holds ints.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy
{
    public class MeshData
    {
        public string texName = string.Empty;
        public List<Vector_3D> vertices = new List<Vector_3D>();
        public List<int> index = new List<int>();
        public List<Vector_2D> uv = new List<Vector_2D>();
        public List<Vector_3D> normals = new List<Vector_3D>();

    }
}
