using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// One polygon vertex in a vertex entry: the polygon and the index of the vertex in it.
    /// </summary>
    public class Token
    {
        public SimplePolygon polygon;
        public int vtxIndex;

        public Token()
        {
        }

        public Token(SimplePolygon _polygon, int _vtxIndex)
        {
            polygon = _polygon;
            vtxIndex = _vtxIndex;
        }

        public Vertex Vertex
        {
            get { return polygon.GetVertex(vtxIndex); }
        }

        /// <summary>
        /// The position of the polygon vertex; setting it moves that vertex.
        /// </summary>
        public Vector3 position
        {
            get { return polygon.GetVertex(vtxIndex).pos; }
            set { polygon.SetPos(vtxIndex, value); }
        }

        public Vector2 uv
        {
            get { return polygon.GetVertex(vtxIndex).uv; }
            set
            {
                polygon.GetVertex(vtxIndex).uv = value;
                polygon.InvalidateCacheData();
            }
        }

        public Color color
        {
            get { return polygon.GetVertex(vtxIndex).color; }
            set
            {
                polygon.GetVertex(vtxIndex).color = value;
                polygon.InvalidateCacheData();
            }
        }
    }

    /// <summary>
    /// All polygon vertices found at one position. Writing pos, uv or color writes every one of
    /// them, so the mesh stays joined there.
    /// </summary>
    public class VertexInfo
    {
        public List<Token> tokens = new List<Token>();
        public Vertex vtx;
        public SelectionType selection = SelectionType.UnSelected;

        public VertexInfo()
        {
        }

        public void AddToken(Token token)
        {
            tokens.Add(token);
            if (vtx == null)
                vtx = token.Vertex.Clone();
        }

        public Vector3 pos
        {
            get { return vtx != null ? vtx.pos : Vector3.zero; }
            set
            {
                if (vtx == null)
                    vtx = new Vertex(value);
                vtx.pos = value;
                for (int i = 0; i < tokens.Count; i++)
                    tokens[i].position = value;
            }
        }

        public Vector2 uv
        {
            get { return vtx != null ? vtx.uv : Vector2.zero; }
            set
            {
                if (vtx == null)
                    vtx = new Vertex();
                vtx.uv = value;
                for (int i = 0; i < tokens.Count; i++)
                    tokens[i].uv = value;
            }
        }

        public Color color
        {
            get { return vtx != null ? vtx.color : Color.white; }
            set
            {
                if (vtx == null)
                    vtx = new Vertex();
                vtx.color = value;
                for (int i = 0; i < tokens.Count; i++)
                    tokens[i].color = value;
            }
        }
    }

    /// <summary>
    /// A vertex being moved by a transform: where it started, where it is, and the polygon
    /// vertices that follow it.
    /// </summary>
    public class TransformedVertex
    {
        public Vector3 init_pos;
        public Vector3 pos;
        public List<Token> tokens = new List<Token>();
    }

    /// <summary>
    /// The distinct vertex positions of a set of polygons, each with the polygon vertices there.
    /// </summary>
    public class VertexDict
    {
        List<VertexInfo> infos_ = new List<VertexInfo>();
        SortedDictionary<Vector3, VertexInfo> byPos_ = new SortedDictionary<Vector3, VertexInfo>(new Vector3Comparer());

        public VertexDict()
        {
        }

        public void Clear()
        {
            infos_.Clear();
            byPos_.Clear();
        }

        /// <summary>
        /// Adds vertex index of the polygon under its position.
        /// </summary>
        public void AddVertex(SimplePolygon polygon, int index)
        {
            Vector3 pos = polygon.GetVertex(index).pos;
            VertexInfo info;
            if (!byPos_.TryGetValue(pos, out info))
            {
                info = new VertexInfo();
                infos_.Add(info);
                byPos_.Add(pos, info);
            }
            info.AddToken(new Token(polygon, index));
        }

        public void AddPolygon(SimplePolygon polygon)
        {
            for (int i = 0; i < polygon.GetVertexCount(); i++)
                AddVertex(polygon, i);
        }

        public int GetVertexCount()
        {
            return infos_.Count;
        }

        public VertexInfo GetVertexInfo(int index)
        {
            return infos_[index];
        }

        public Vector3 GetVertexPos(int index)
        {
            return infos_[index].pos;
        }

        public VertexInfo FindVertexByPos(Vector3 pos)
        {
            VertexInfo info;
            return byPos_.TryGetValue(pos, out info) ? info : null;
        }

        public void ResetSelected()
        {
            for (int i = 0; i < infos_.Count; i++)
                infos_[i].selection = SelectionType.UnSelected;
        }
    }

    /// <summary>
    /// Lookup data built from a mesh's model canvas: its vertex dictionary.
    /// </summary>
    public class EditableMeshDB
    {
        public VertexDict vertexDict = new VertexDict();

        /// <summary>
        /// Rebuilds the data from the mesh's model canvas. Vertex selection marks survive for
        /// positions that are still there.
        /// </summary>
        public void Reset(EditableMesh mesh, EDBResetFlags flags)
        {
            VertexDict old = vertexDict;
            vertexDict = new VertexDict();
            if (mesh == null)
                return;
            List<SimplePolygon> polygons = mesh.GetPolygons(0);
            for (int i = 0; i < polygons.Count; i++)
                vertexDict.AddPolygon(polygons[i]);
            for (int i = 0; old != null && i < old.GetVertexCount(); i++)
            {
                VertexInfo info = old.GetVertexInfo(i);
                if (info.selection == SelectionType.UnSelected)
                    continue;
                VertexInfo now = vertexDict.FindVertexByPos(info.pos);
                if (now != null)
                    now.selection = info.selection;
            }
        }
    }
}
