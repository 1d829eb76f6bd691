using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A polygon corner: local position, texture coordinate and vertex colour.
    /// </summary>
    [Serializable]
    public class Vertex
    {
        public Vector3 pos;
        public Vector2 uv;
        public Color color = Color.white;

        public Vertex()
        {
        }

        public Vertex(Vector3 _pos)
        {
            pos = _pos;
        }

        public Vertex(Vector3 _pos, Vector2 _uv)
        {
            pos = _pos;
            uv = _uv;
        }

        public Vertex(Vector3 _pos, Vector2 _uv, Color _color)
        {
            pos = _pos;
            uv = _uv;
            color = _color;
        }

        public Vertex Clone()
        {
            return new Vertex(pos, uv, color);
        }

        public override string ToString()
        {
            return pos.ToString() + " " + uv.ToString();
        }
    }

    /// <summary>
    /// Two vertices of a polygon joined by an edge (the vertices themselves, not copies).
    /// </summary>
    public class VertexEdge
    {
        public Vertex v0;
        public Vertex v1;

        public VertexEdge(Vertex _v0, Vertex _v1)
        {
            v0 = _v0;
            v1 = _v1;
        }
    }
}
