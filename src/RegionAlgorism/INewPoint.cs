/*
 * Contract that maps one 2D point to another point.
 */
namespace RegionAlgorism
{
    public interface INewPoint
    {
        AnalyticGeometry2D.Point NewPoint(AnalyticGeometry2D.Point p);
    }
}
