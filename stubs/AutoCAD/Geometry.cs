// Stand-in for AutoCAD, not AutoCAD's own code: the part of Autodesk.AutoCAD.Geometry that the
// plug-in uses, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public Vector3d GetAsVector()
        {
            return new Vector3d(X, Y, Z);
        }

        public static Point3d operator +(Point3d point, Vector3d vector)
        {
            return new Point3d(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);
        }

        public static Point3d operator /(Point3d point, double value)
        {
            return new Point3d(point.X / value, point.Y / value, point.Z / value);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d && this == (Point3d)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }
    }

    public struct Vector3d
    {
        /// <summary>
        /// Internal here, so only Point3d.GetAsVector makes vectors, whereas AutoCAD's Vector3d has
        /// a public constructor.
        /// </summary>
        internal Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    public struct Extents3d
    {
        internal Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }

        public Point3d MaxPoint { get; }
    }

    public class Point3dCollection : IEnumerable
    {
        private readonly List<Point3d> m_points = new List<Point3d>();

        public int Count
        {
            get { return m_points.Count; }
        }

        public void Add(Point3d point)
        {
            m_points.Add(point);
        }

        public IEnumerator GetEnumerator()
        {
            return m_points.GetEnumerator();
        }
    }
}
