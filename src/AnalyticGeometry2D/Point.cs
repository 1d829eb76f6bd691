/*
 * A mutable 2D point with float coordinates and value equality: instances with exactly the same x
 * and y are equal, hash alike and compare as zero, so they act as one key in dictionaries and
 * sets. The Distance overloads give the Euclidean distance, computed in double and returned as
 * float.
 */
using System;
using UnityEngine;

namespace AnalyticGeometry2D
{
    public class Point : IComparable
    {
        /// <summary>
        /// These fields are public and mutable, yet they feed Equals and GetHashCode. Changing them
        /// while the point is a key in a dictionary or set leaves it filed under its old hash.
        /// </summary>
        public float x;
        public float y;

        public Point(Point point)
        {
            this.x = point.x;
            this.y = point.y;
        }

        public Point(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Point(Vector2 v2)
        {
            x = v2.x;
            y = v2.y;
        }

        public static float Distance(Point p1,Point p2)
        {
            var x = p2.x - p1.x;
            var y = p2.y - p1.y;

            return (float)Math.Sqrt(x * x + y * y);
        }

        public float Distance(Point p)
        {
            var x1 = p.x - x;
            var y1 = p.y - y;

            return (float)Math.Sqrt(x1 * x1 + y1 * y1);
        }

        public float Distance(float _x, float _y)
        {
            var x1 = x - _x;
            var y1 = y - _y;
            return (float)Math.Sqrt(x1 * x1 + y1 * y1);
        }

        /// <summary>
        /// Orders by x, then by y: (1,5) sorts before (2,0), and (2,0) before (2,1). A null
        /// argument sorts before this point.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            Point otherComponent = obj as Point;
            if (this.x == otherComponent.x && this.y == otherComponent.y)
                return 0;
            if (this.x > otherComponent.x || (this.x== otherComponent.x && this.y > otherComponent.y))
                return 1;
            return -1;
        }

        public override bool Equals(object obj)
        {
            Point other = obj as Point;
            return other != null &&
                   x == other.x &&
                   y == other.y;
        }

        /// <summary>
        /// Casting to object keeps the null checks from calling this operator again. Two nulls are
        /// equal, and a null against a point is not.
        /// </summary>
        public static bool operator ==(Point p1, Point p2)
        {
            if ((object)p1 != null)
                return p1.Equals(p2);
            else
                return (object)p2 == null;
        }

        public static bool operator !=(Point p1, Point p2)
        {
            if ((object)p1 != null)
                return !p1.Equals(p2);
            else
                return !((object)p2 == null);
        }

        public override int GetHashCode()
        {
            var hashCode = 1502939088;
            hashCode = hashCode * -1521134288 + x.GetHashCode();
            hashCode = hashCode * -1521134288 + y.GetHashCode();
            return hashCode;
        }
    }
}
