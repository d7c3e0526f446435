/*
 * Tests the polygon utilities on plain squares, an L shape and a 4×4 square with a 1×1 hole in its
 * middle. The helpers build rings of corner points, turn them into a GraphTraverse by linking each
 * point to the next, and sum the areas of the triangles that come back. A triangulation that
 * leaves the hole out covers 16 − 1 = 15. A triangle whose centroid falls inside the hole shows
 * that the hole was filled. The other tests cover splitting a graph of rings into polygons,
 * polygon area, the point-in-polygon checks and hasNewPolygon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CAD.Tests
{
    public class GraphUtilsTests
    {
        // An L: the 4×4 square less its top right quarter, the notch.
        private static readonly Vector3[] L =
        {
            new Vector3(0, 0), new Vector3(4, 0), new Vector3(4, 2), new Vector3(2, 2), new Vector3(2, 4), new Vector3(0, 4),
        };

        /// <summary>
        /// Corners run counter-clockwise from (x, y) with y up; Square(1.5f, 1.5f, 1), for example,
        /// spans 1.5 to 2.5 on both axes.
        /// </summary>
        private static List<Vector3> Square(float x, float y, float size) => new List<Vector3>
        {
            new Vector3(x, y), new Vector3(x + size, y), new Vector3(x + size, y + size), new Vector3(x, y + size),
        };

        // The 1×1 hole in the middle of Square(0, 0, 4).
        private static List<Vector3> Hole() => Square(1.5f, 1.5f, 1);

        private static List<List<Vector3>> Rings(params List<Vector3>[] rings) => rings.ToList();

        /// <summary>
        /// Each ring becomes a closed loop of edges, and rings passed together share one graph, so
        /// two rings with common corners meet at the same points.
        /// </summary>
        private static GraphTraverse<Vector3> Graph(params List<Vector3>[] rings)
        {
            var g = new GraphTraverse<Vector3>();
            foreach (List<Vector3> ring in rings)
            {
                for (int i = 0; i < ring.Count; i++)
                {
                    // The modulo closes the ring: with four corners, i = 3 links ring[3] back to
                    // ring[0].
                    g.AddEdge(ring[i], ring[(i + 1) % ring.Count]);
                }
            }
            return g;
        }

        /// <summary>
        /// The three corners of each triangle are measured as a polygon of their own, so the total
        /// is the area the triangulation covers.
        /// </summary>
        private static double Area(List<GraphTraverse<Vector3>.Triangle> triangles) =>
            triangles.Sum(t => GraphUtils.GetPolygonArea(new List<Vector3> { t.Q0.data, t.Q1.data, t.Q2.data }));

        /// <summary>
        /// The centroid is the mean of the three corners, and it must lie strictly inside the
        /// hole's 1.5 to 2.5 bounds on both axes.
        /// </summary>
        private static bool CentredInHole(GraphTraverse<Vector3>.Triangle t)
        {
            float x = (t.Q0.data.x + t.Q1.data.x + t.Q2.data.x) / 3;
            float y = (t.Q0.data.y + t.Q1.data.y + t.Q2.data.y) / 3;
            return x > 1.5f && x < 2.5f && y > 1.5f && y < 2.5f;
        }

        [Fact]
        public void SquareWithHoleTriangulatesAroundTheHole()
        {
            var triangles = GraphUtils.GetAllTriangles(Rings(Square(0, 0, 4)), Rings(Hole()));
            // The last argument is the number of decimal places compared, so 15 must match to four
            // places.
            Assert.Equal(15, Area(triangles), 4);
            Assert.DoesNotContain(triangles, CentredInHole);
        }

        [Fact]
        public void GraphHoleIsLeftOutUntilRemoved()
        {
            var g = Graph(Square(0, 0, 4));
            // AddHole and RemoveHole each get a fresh list from Hole(), so the test relies on the
            // hole being matched by its point values, not by the list object.
            GraphUtils.AddHole(g, Hole());
            var holed = GraphUtils.GetAllTriangles(g);
            Assert.Equal(15, Area(holed), 4);
            Assert.DoesNotContain(holed, CentredInHole);
            GraphUtils.RemoveHole(g, Hole());
            // Once the hole is removed, the full 4×4 area of 16 comes back.
            Assert.Equal(16, Area(GraphUtils.GetAllTriangles(g)), 4);
        }

        [Fact]
        public void HoleOfFewerThanThreePointsIsIgnored()
        {
            // Two points enclose nothing, so both the ring route and the graph route must still
            // cover the full 16.
            var line = new List<Vector3> { new Vector3(1, 1), new Vector3(3, 3) };
            Assert.Equal(16, Area(GraphUtils.GetAllTriangles(Rings(Square(0, 0, 4)), Rings(line))), 4);
            var g = Graph(Square(0, 0, 4));
            GraphUtils.AddHole(g, line);
            Assert.Equal(16, Area(GraphUtils.GetAllTriangles(g)), 4);
        }

        [Fact]
        public void SquaresSharingAnEdgeMakeTwoPolygons()
        {
            // Both rings contain the side between (10, 0) and (10, 10), but the second runs it in
            // the opposite direction; each resulting polygon must still measure 10 × 10 = 100.
            var polygons = GraphUtils.GetPolygon(Graph(Square(0, 0, 10), Square(10, 0, 10)));
            Assert.Equal(2, polygons.Count);
            Assert.All(polygons, p => Assert.Equal(100, GraphUtils.GetPolygonArea(p), 4));
        }

        [Fact]
        public void SquareInsideAnotherLeavesOnlyTheInnerOne()
        {
            var inner = Assert.Single(GraphUtils.GetPolygon(Graph(Square(0, 0, 10), Square(4, 4, 2))));
            // Both lists are sorted by x and then by y, so neither the starting corner nor the
            // direction of the returned polygon matters.
            Assert.Equal(Square(4, 4, 2).OrderBy(v => v.x).ThenBy(v => v.y), inner.OrderBy(v => v.x).ThenBy(v => v.y));
        }

        [Fact]
        public void AnOuterSquareGoesBeforeItsOverlappingInnerOnes()
        {
            // The outer square goes for the last one inside it, which then goes for overlapping the first.
            var left = Assert.Single(GraphUtils.GetPolygon(Graph(Square(4, 4, 3), Square(0, 0, 10), Square(1, 1, 5))));
            // Only the 3×3 square listed first is left, with an area of 9; the 5×5 square spans 1
            // to 6 and so crosses it rather than holding it.
            Assert.Equal(9, GraphUtils.GetPolygonArea(left), 4);
        }

        [Fact]
        public void LShapeHasItsArea() => Assert.Equal(12, GraphUtils.GetPolygonArea(L.ToList()), 4);

        /// <summary>
        /// (1, 1) lies in the lower-left arm, (3, 3) in the notch, and (5, 1) right of the shape
        /// altogether.
        /// </summary>
        [Theory]
        [InlineData(1, 1, true)]
        [InlineData(3, 3, false)] // the notch
        [InlineData(5, 1, false)]
        public void PointTestsAnswerRightlyOnAnLShape(float x, float y, bool inside)
        {
            // The array and list forms of ptInPolygon, and IsInPolygon, are all given the same
            // vertices and must agree on each point.
            var vertexes = L.Select(v => new GraphTraverse<Vector3>.Vertex(v)).ToArray();
            var test = new GraphTraverse<Vector3>.Vertex(new Vector3(x, y));
            Assert.Equal(inside, GraphUtils.ptInPolygon(vertexes, test));
            Assert.Equal(inside, GraphUtils.ptInPolygon(vertexes.ToList(), test));
            Assert.Equal(inside, GraphUtils.IsInPolygon(vertexes, test));
        }

        [Fact]
        public void HasNewPolygonOnlyForAPointTheGraphHolds()
        {
            var g = Graph(Square(0, 0, 4));
            // (4, 4) is a corner the graph holds; (2, 2) lies inside the square but is no point of
            // the graph.
            Assert.True(GraphUtils.hasNewPolygon(g, new Vector3(4, 4)));
            Assert.False(GraphUtils.hasNewPolygon(g, new Vector3(2, 2)));
        }
    }
}
