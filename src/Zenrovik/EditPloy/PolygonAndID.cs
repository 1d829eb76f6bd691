using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public enum EditableMeshCanvasSelect
    {
        Model = 0,
        Shelf = 1
    }

    public enum EOppositeDirection
    {
        Backward,
        Forward
    }

    /// <summary>
    /// A polygon kept by its instance ID as well, so that it can be found again in the mesh after
    /// an undo replaced the polygon objects.
    /// </summary>
    [Serializable]
    public class PolygonAndID
    {
        SimplePolygon polygon_;
        ulong id_;

        public PolygonAndID()
        {
        }

        public PolygonAndID(SimplePolygon polygon)
        {
            Polygon = polygon;
        }

        public SimplePolygon Polygon
        {
            get { return polygon_; }
            set
            {
                polygon_ = value;
                id_ = value != null ? value.instanceID : 0;
            }
        }

        public ulong ID { get { return id_; } }

        /// <summary>
        /// Looks the polygon up again by its ID in the active model (both canvases).
        /// </summary>
        public void Invalidate()
        {
            if (id_ == 0 || EditPolyEx.Context == null || EditPolyEx.Context.EditableMesh == null)
                return;
            SimplePolygon found = EditPolyEx.Context.EditableMesh.FindPolygonByID(id_);
            if (found != null)
                polygon_ = found;
        }

        public PolygonAndID Clone()
        {
            return new PolygonAndID() { polygon_ = polygon_, id_ = id_ };
        }
    }

    /// <summary>
    /// The edge of a polygon closest to a picking ray.
    /// </summary>
    public class ClosestEdge
    {
        public Edge edge;
        public Vector3 posOnEdge;
        public SimplePolygon polygon;
    }

    /// <summary>
    /// Remembers the canvas of a mesh (the active model's when none is given) and puts it back when
    /// disposed, so code inside a using block may switch canvases freely.
    /// </summary>
    public class CanvasReconstructor : IDisposable
    {
        EditableMesh mesh_;
        int canvas_;

        public CanvasReconstructor() : this(null)
        {
        }

        public CanvasReconstructor(EditableMesh mesh)
        {
            if (mesh == null && EditPolyEx.Context != null)
                mesh = EditPolyEx.Context.EditableMesh;
            mesh_ = mesh;
            if (mesh_ != null)
                canvas_ = mesh_.Canvas;
        }

        public void Dispose()
        {
            if (mesh_ != null)
                mesh_.Canvas = canvas_;
        }
    }
}
