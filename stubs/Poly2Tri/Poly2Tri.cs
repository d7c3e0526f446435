// Stand-in for the Poly2Tri library (not Poly2Tri itself): the members GraphUtils calls, handing the
// triangulation on to NetTopologySuite's ConstrainedDelaunayTriangulator.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Triangulate.Polygon;
using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Delaunay;
using Nts = NetTopologySuite.Geometries;
using Polygon = Poly2Tri.Triangulation.Polygon.Polygon;

namespace Poly2Tri
{
    public static class P2T
    {
        /// <summary>Fills polygon.Triangles; DTSweep is the only algorithm there is.</summary>
        public static void Triangulate(Polygon polygon, TriangulationAlgorithm algorithm)
        {
            Nts.Geometry triangles = ConstrainedDelaunayTriangulator.Triangulate(polygon.Shape());
            polygon.Triangles.Clear();
            for (int i = 0; i < triangles.NumGeometries; i++)
            {
                Nts.Coordinate[] c = triangles.GetGeometryN(i).Coordinates;
                polygon.Triangles.Add(new DelaunayTriangle(c.Take(3).Select(p => new TriangulationPoint(p.X, p.Y)).ToArray()));
            }
        }
    }
}

namespace Poly2Tri.Triangulation
{
    public enum TriangulationAlgorithm { DTSweep }

    public class TriangulationPoint
    {
        public double X;
        public double Y;

        public TriangulationPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>The third value is not kept: only X and Y take part in the plane's geometry.</summary>
        public TriangulationPoint(double x, double y, double z) : this(x, y) { }
    }
}

namespace Poly2Tri.Triangulation.Delaunay
{
    public class DelaunayTriangle
    {
        public readonly TriangulationPoint[] Points;

        public DelaunayTriangle(TriangulationPoint[] points)
        {
            Points = points;
        }
    }
}

namespace Poly2Tri.Triangulation.Polygon
{
    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y) : base(x, y) { }
    }

    public class Polygon
    {
        private static readonly Nts.GeometryFactory Factory = Nts.GeometryFactory.Default;
        private readonly List<PolygonPoint> points;
        private readonly List<Polygon> holes = new List<Polygon>();

        /// <summary>A ring given closed (last point equal to the first) loses the repeated point.</summary>
        public Polygon(IList<PolygonPoint> points)
        {
            this.points = new List<PolygonPoint>(points);
            int last = this.points.Count - 1;
            if (last > 0 && this.points[0].X == this.points[last].X && this.points[0].Y == this.points[last].Y)
            {
                this.points.RemoveAt(last);
            }
        }

        public List<DelaunayTriangle> Triangles { get; } = new List<DelaunayTriangle>();

        public void AddHole(Polygon hole) => holes.Add(hole);

        /// <summary>Strictly inside: not on the border and not in a hole.</summary>
        public bool IsPointInside(TriangulationPoint p) => Shape().Contains(Factory.CreatePoint(new Nts.Coordinate(p.X, p.Y)));

        /// <summary>The area's centroid; NaN for fewer than three points.</summary>
        public TriangulationPoint GetCentroid()
        {
            Nts.Point c = Shape().Centroid;
            return c.IsEmpty ? new TriangulationPoint(double.NaN, double.NaN) : new TriangulationPoint(c.X, c.Y);
        }

        /// <summary>The outline with its holes as a NetTopologySuite polygon (empty below three points).</summary>
        internal Nts.Polygon Shape() => points.Count < 3 ? Factory.CreatePolygon() :
            Factory.CreatePolygon(Ring(points), holes.Where(h => h.points.Count >= 3).Select(h => Ring(h.points)).ToArray());

        private static Nts.LinearRing Ring(List<PolygonPoint> ring) =>
            Factory.CreateLinearRing(ring.Append(ring[0]).Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray());
    }
}
