// Stand-in for the ClipperLib library (not ClipperLib itself): the members GraphUtils calls, handing the work on to Clipper2.
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        /// <summary>Truncates toward zero, as GraphUtils expects (1234.5 becomes 1234).</summary>
        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }
    }

    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection }

    public class Clipper
    {
        private readonly C2.Clipper64 clipper = new C2.Clipper64();

        public void Clear() => clipper.Clear();

        /// <summary>GraphUtils gives closed paths only.</summary>
        public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            var converted = new C2.Paths64(paths.Select(ToPath));
            if (polyType == PolyType.ptClip)
            {
                clipper.AddClip(converted);
            }
            else
            {
                clipper.AddSubject(converted);
            }
        }

        /// <summary>Even-odd fill, as Clipper's Execute defaults to.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            var closedPaths = new C2.Paths64();
            bool done = clipper.Execute(C2.ClipType.Intersection, C2.FillRule.EvenOdd, closedPaths);
            solution.Clear();
            solution.AddRange(closedPaths.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()));
            return done;
        }

        public static double Area(List<IntPoint> poly) => C2.Clipper.Area(ToPath(poly));

        private static C2.Path64 ToPath(List<IntPoint> path) => new C2.Path64(path.Select(p => new C2.Point64(p.X, p.Y)));
    }
}
