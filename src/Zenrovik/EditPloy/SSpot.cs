/*
 * Holds one picked or snapped point on the mesh: its position, UV, plane, edge, snap status and
 * axis flags, plus a polygon record created on first use.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public struct SSpot
	{
		/// <summary>
		/// Both getter and setter create the backing record on first use, so a default SSpot never
		/// meets a null record. Because SSpot is a struct, that creation only lasts when called on
		/// a variable, not on a temporary copy.
		/// </summary>
		public SimplePolygon Polygon
		{
			get
			{
				if (this.polygonAndID_ == null)
				{
					this.polygonAndID_ = new PolygonAndID();
				}
				return this.polygonAndID_.Polygon;
			}
			set
			{
				if (this.polygonAndID_ == null)
				{
					this.polygonAndID_ = new PolygonAndID();
				}
				this.polygonAndID_.Polygon = value;
			}
		}

		public void Invalidate()
		{
			if (this.polygonAndID_ != null)
			{
				this.polygonAndID_.Invalidate();
			}
		}

		/// <summary>
		/// The polygon record is cloned, so the copy and the original do not share it. All other
		/// fields are assigned as they are.
		/// </summary>
		public SSpot Clone()
		{
			return new SSpot
			{
				pos = pos,
				uv = uv,
				plane = plane,
				edge = edge,
				snapStatus = snapStatus,
				principalAxis = principalAxis,
				XAxis = XAxis,
				YAxis = YAxis,
				ZAxis = ZAxis,
				polygonAndID_ = (polygonAndID_ != null) ? polygonAndID_.Clone() : null
			};
		}

		/// <summary>
		/// Vertex counts as on an edge, but StartingVertex does not.
		/// </summary>
		public bool IsOnEdge()
		{
			return this.snapStatus == ESnapStatus.Edge || this.snapStatus == ESnapStatus.EdgeCenter || this.snapStatus == ESnapStatus.Vertex;
		}

		/// <summary>
		/// StartingVertex counts as on a vertex even though IsOnEdge excludes it.
		/// </summary>
		public bool IsOnVertex()
		{
			return this.snapStatus == ESnapStatus.Vertex || this.snapStatus == ESnapStatus.StartingVertex;
		}

		public Vector3 pos;

		public Vector2 uv;

		public PlaneEx plane;

		public Edge edge;

		public ESnapStatus snapStatus;

		public bool principalAxis;

		public bool XAxis;

		public bool YAxis;

		public bool ZAxis;

		private PolygonAndID polygonAndID_;
	}
}
