using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	public partial class InsetTool
	{
		/// <summary>
		/// Finds an edge that the two polygons share (running opposite ways, as between
		/// neighbouring faces, or the same way); pair holds its index in polygon0 (Key) and in
		/// polygon1 (Value).
		/// </summary>
		static bool FindPairEdges(SimplePolygon polygon0, SimplePolygon polygon1, out KeyValuePair<int, int> pair)
		{
			pair = new KeyValuePair<int, int>(-1, -1);
			if (polygon0 == null || polygon1 == null)
				return false;
			for (int i = 0; i < polygon0.GetEdgeCount(); i++)
			{
				Edge edge = polygon0.GetPureEdge(i);
				int j = polygon1.FindEdgeIndex(edge.Clone().Invert());
				if (j < 0)
					j = polygon1.FindEdgeIndex(edge);
				if (j >= 0)
				{
					pair = new KeyValuePair<int, int>(i, j);
					return true;
				}
			}
			return false;
		}
	}
}
