// Stand-in for OpenCV for Unity's Point and Size, written for this project: plain value holders with double coordinates.
namespace OpenCVForUnity
{
    /// <summary>
    /// A class, as in OpenCV for Unity: == compares references, Equals compares coordinates.
    /// </summary>
    public class Point
    {
        public double x, y;

        public Point()
        {
        }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public Point clone()
        {
            return new Point(x, y);
        }

        public override bool Equals(object obj)
        {
            Point p = obj as Point;
            return !ReferenceEquals(p, null) && p.x == x && p.y == y;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() * 31 + y.GetHashCode();
        }

        public override string ToString()
        {
            return "{" + x + ", " + y + "}";
        }
    }

    public class Size
    {
        public double width, height;

        public Size()
        {
        }

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return width + "x" + height;
        }
    }
}
