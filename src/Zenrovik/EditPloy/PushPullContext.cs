/*
 * Bundles what one polygon's push/pull needs: its helper, border checker, candidate polygons with
 * IDs, the selected entry and two property objects. CandidatePolygons builds a plain polygon list
 * from the candidates once and caches it. Invalidate drops that cache and passes invalidation on
 * to the selected entry and to every non-null candidate.
 */
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    public class PushPullContext
    {
        public PushPullHelper helper;
        public PushPullBorderChecker borderChecker;
        public List<PolygonAndID> candidatePolygonsAndIDs;
        public PolygonAndID selectedPolygonAndID;
        public PushPullToolProperties properties;
        public PushPullToolPropertiesNoValidate properties1;
        public bool isPolygonAdjacent = true;
        List<SimplePolygon> candidatePolygons_;

        public List<SimplePolygon> CandidatePolygons
        {
            get
            {
                // The list is built only once, so after replacing candidatePolygonsAndIDs, call
                // Invalidate or the old list comes back. It stays null while there are no
                // candidates.
                if (candidatePolygons_ == null && candidatePolygonsAndIDs != null)
                {
                    candidatePolygons_ = new List<SimplePolygon>();
                    for (int i = 0; i < candidatePolygonsAndIDs.Count; i++)
                    {
                        candidatePolygons_.Add(candidatePolygonsAndIDs[i].Polygon);
                    }
                }
                return candidatePolygons_;
            }
        }

        public void Invalidate()
        {
            candidatePolygons_ = null;
            if (selectedPolygonAndID != null)
            {
                selectedPolygonAndID.Invalidate();
            }
            // The null check sits in the loop condition, so a null list simply skips the loop.
            for (int i = 0; candidatePolygonsAndIDs != null && i < candidatePolygonsAndIDs.Count; i++)
            {
                if(candidatePolygonsAndIDs[i] != null)
                {
                    candidatePolygonsAndIDs[i].Invalidate();
                }
            }
        }
    }
}
