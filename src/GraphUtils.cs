/*
 * Turns 2D outlines from a GraphTraverse or from plain Vector3 lists into triangles, and offers
 * area and point-in-polygon tests. Polygons read from the graph first go through OptimizePolygon,
 * which uses Clipper intersections to drop one polygon of each overlapping pair. Both
 * GetAllTriangles overloads close each ring by appending its first point, keep only x and y as
 * Poly2Tri points, and pass outlines and holes to calTriangles. calTriangles attaches each hole to
 * the outlines that contain its centroid, triangulates, and normalises winding. Several methods
 * change the lists they are given: rings are closed in place and pruned polygons are removed from
 * the caller's set.
 */
using System.Collections.Generic;
using UnityEngine;
using Poly2Tri;
using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Delaunay;
using System.Linq;
using Poly2Tri.Triangulation.Polygon;
using System;
using ClipperLib;

/// <summary>
/// 这是一个几何图形相关操作的类，包含的内容有三角形的剖分，多边形的剖分，洞的移除，
/// 以及一些特殊图形的剖分，用于家装相关的几何图形的剖分
/// This is a geometry related operation class, including triangle segmentation, polygon segmentation, hole removal,
/// And some special graphics are divided for the home decoration related geometric graphics
/// </summary>
public class GraphUtils
{

	/// <summary>
	/// 洞这个对象，能添加洞的边框，而不能添加洞的填充物，是一个中间对象，不需要添加进展示列表中
	/// The holes can be added to the frame of the hole, but not the filling of the hole, is an intermediate object, no need to add into the display list
	/// </summary>
	/// <param name="g">用于寻找并存储添加进去的洞的图</param>
	/// <param name="aHole">洞的边框的数据，需要是顺序添加的</param>
	public static void AddHole(GraphTraverse<Vector3> g, List<Vector3> aHole)
	{
		// A null graph or a ring of fewer than three points is ignored without error. Otherwise
		// each point is wrapped in a new Vertex, in the given order, and the graph stores the
		// ring.
		if (g == null)
		{
			return;
		}
		if (aHole == null || aHole.Count < 3)
		{
			return;
		}
		List<GraphTraverse<Vector3>.Vertex> vertexes = new List<GraphTraverse<Vector3>.Vertex>();
		foreach (Vector3 v in aHole)
		{
			vertexes.Add(new GraphTraverse<Vector3>.Vertex(v));
		}
		g.AddHole(vertexes);
	}


	/// <summary>
	/// 添加多个洞
	/// </summary>
	/// <param name="g">The graph.</param>
	/// <param name="Holes">Holes.</param>
	public static void AddHoles(GraphTraverse<Vector3> g, List<List<Vector3>> Holes)
	{
		// Holes itself must not be null, since foreach over a null list throws; null or short
		// rings inside it are skipped by AddHole.
		foreach (List<Vector3> hole in Holes) {
			AddHole (g, hole);
		}
	}

	/// <summary>
	/// Same guards as AddHole; the graph's RemoveHole decides which stored hole matches these newly
	/// built vertices.
	/// </summary>
	public static void RemoveHole(GraphTraverse<Vector3> g, List<Vector3> aHole)
	{
		if (g == null)
		{
			return;
		}
		if (aHole == null || aHole.Count < 3)
		{
			return;
		}
		List<GraphTraverse<Vector3>.Vertex> vertexes = new List<GraphTraverse<Vector3>.Vertex>();
		foreach (Vector3 v in aHole)
		{
			vertexes.Add(new GraphTraverse<Vector3>.Vertex(v));
		}
		g.RemoveHole(vertexes);
	}

	/// <summary>
	/// Removes all holes.
	/// </summary>
	/// <param name="g">The graph.</param>
	/// <param name="Holes">Holes.</param>
	public static void RemoveAllHoles(GraphTraverse<Vector3> g, List<List<Vector3>> Holes)
	{
		foreach (List<Vector3> hole in Holes) {
			RemoveHole (g, hole);
		}
	}

	/// <summary>
	/// 优化多边形，消除重叠的部分
	/// </summary>
	/// <param name="polygonSet">Polygon set.</param>
	private static void OptimizePolygon(List<List<GraphTraverse<Vector3>.Vertex>> polygonSet)
	{
		// Prunes overlapping polygons in place. Each polygon is copied twice: as Poly2Tri points,
		// used here only to build log text, and as Clipper integer points. The three lists stay
		// index-aligned, so every removal is applied to all three at the same index.
		int count = 0;
		int polySetCnt = polygonSet.Count;
		bool repeatOptimize = false;
		Polygon p1 = null;
		Polygon p2= null;
		List<List<PolygonPoint>> polygonfatherpoint = new List<List<PolygonPoint>>();
		List<List<IntPoint>> fatherpointts = new List<List<IntPoint>>();
		List<List<IntPoint>> opSubj = new List<List<IntPoint>>(1);
		Clipper pClipper = new Clipper();
		List<List<IntPoint>> opClip = new List<List<IntPoint>>();
		foreach (List<GraphTraverse<Vector3>.Vertex> item in polygonSet)
		{
			List<PolygonPoint> ppp = new List<PolygonPoint>();
			List<IntPoint> pppts = new List<IntPoint>();
			foreach (GraphTraverse<Vector3>.Vertex ov in item)
			{
				PolygonPoint ptp = new PolygonPoint(ov.data.x,ov.data.y);
				ppp.Add(ptp);
				// Clipper works on integers, so coordinates are scaled by 1000 and truncated; x =
				// 1.2345 becomes 1234. Areas are therefore in units of 1,000,000 per square unit.
				IntPoint ptss = new IntPoint(ov.data.x*1000, ov.data.y*1000);
				pppts.Add(ptss);
			}
			polygonfatherpoint.Add (ppp);
			fatherpointts.Add (pppts);
		}
		// Runs at most one pass per original polygon. A pass ends early after removing p1, and the
		// next pass starts again from the end of the shrunken lists.
		for (; count < polySetCnt; count++)
		{
			repeatOptimize = false;
			// p1 walks from the last polygon down to index 1 and is tested against every earlier
			// polygon p2.
			for (int po1 = polygonfatherpoint.Count - 1; po1 >= 1; po1--) {
				// Removals shrink the lists, so po1 is pulled back into range before indexing.
				if (po1 >= polygonfatherpoint.Count) {
					po1 = polygonfatherpoint.Count - 1;
				}

				p1 = new Polygon (polygonfatherpoint [po1]);
				List<List<IntPoint>> opSubj_ = new List<List<IntPoint>>() { fatherpointts [po1] };
                for (int po2 = po1 - 1; po2 >= 0; po2--)
				{
					p2 = new Polygon(polygonfatherpoint[po2]);
					List<List<IntPoint>> opClip_ = new List<List<IntPoint>>() { fatherpointts [po2] };

					opClip.Clear ();
					pClipper.Clear ();
					pClipper.AddPaths(opSubj_, PolyType.ptSubject, true);
					pClipper.AddPaths(opClip_, PolyType.ptClip, true);
					// A non-empty intersection result means the pair overlaps; disjoint pairs give
					// an empty result and are kept.
					pClipper.Execute(ClipType.ctIntersection, opClip);
					if (opClip.Count > 0)
					{
                        // Compares p1's area with the area of the first intersection path. If they
                        // differ by less than 10,000,000 scaled units (10 square units), p2 is
                        // removed; otherwise p1 is. Example: a 2×2 square p1 lying wholly inside
                        // p2 gives 4,000,000 for both, a difference of 0, so p2 is dropped.
                        if (System.Math.Abs(System.Math.Abs(Clipper.Area(opSubj_[0])) - System.Math.Abs(Clipper.Area(opClip[0]))) < 10000000)
                        {
                            Debug.Log("p1:" + p1 + "  p2:" + p2 + " p2 removed");
                            // polygonSet is the caller's list, so this removal is visible to
                            // whoever called GetPolygon2.
                            polygonSet.Remove(polygonSet[po2]);
							polygonfatherpoint.Remove (polygonfatherpoint [po2]);
							fatherpointts.Remove (fatherpointts [po2]);
							// p1 sat after p2, so it moved down one place.
							po1--;
						} else {
							Debug.Log ("p1:"+p1+"  p2:"+p2+" p1 removed");
							polygonSet.Remove (polygonSet [po1]);
							polygonfatherpoint.Remove (polygonfatherpoint [po1]);
							fatherpointts.Remove (fatherpointts [po1]);
							// The flag also breaks out of the po1 loop, ending this pass.
							repeatOptimize = true;
                            break;
						}
					}

				}
				if (repeatOptimize) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// 判断是否是新的多边形，因为有时候绘制多边形的时候，点可能跟之前的点重合
	/// Determines whether a new polygon. Sometimes when a polygon is drawn, the point may coincide with the previous point.
	/// </summary>
	/// <returns><c>true</c> if has new polygon the specified g endPt; otherwise, <c>false</c>.</returns>
	/// <param name="g">The graph.</param>
	/// <param name="endPt">End point.</param>
	public static bool hasNewPolygon(GraphTraverse<Vector3> g, Vector3 endPt)
	{
		// Wraps endPt in a Vertex and asks the graph whether it already holds such a vertex. True
		// means the point lands on an existing vertex, as when a drawn outline returns to its
		// start.
		GraphTraverse<Vector3>.Vertex ve = new GraphTraverse<Vector3>.Vertex(endPt);
		return g.hasVertex(ve);
	}


	/// <summary>
	/// 计算几何图形的三角形剖分
	/// Calculation of triangular subdivision of geometric graphs
	/// </summary>
	/// <returns>The all triangles.</returns>
	/// <param name="polys">polygon的外边框 The frame of the polygon</param>
	/// <param name="holes">polygon的内部的洞  The inner hole of polygon</param>
	public static List<GraphTraverse<Vector3>.Triangle> GetAllTriangles(List<List<Vector3>> polys, List<List<Vector3>> holes)
	{
		List<Polygon> polyHoles = new List<Polygon>();
		if (holes != null)
		{
			foreach (List<Vector3> holeV in holes)
			{
				// Rings of fewer than three points cannot enclose area and are skipped.
				if (holeV.Count < 3)
				{
					continue;
				}
				Vector3 startV = holeV[0];
				// Closes the ring by appending its first point to the caller's list, so [A,B,C]
				// becomes [A,B,C,A]. Vector3.Equals needs exact component equality, so a nearly
				// closed ring still gets the extra point.
				if (!startV.Equals(holeV[holeV.Count - 1]))
				{
					holeV.Add(holeV[0]);
				}
				List<PolygonPoint> polygonPoints = new List<PolygonPoint>();
				foreach (Vector3 vertex in holeV)
				{
					// Only x and y are kept; z is dropped.
					PolygonPoint p = new PolygonPoint(vertex.x, vertex.y);
					polygonPoints.Add(p);
				}
				polyHoles.Add(new Polygon(polygonPoints));
			}
		}
		List<Polygon> polys_p = new List<Polygon>();
		foreach (List<Vector3> polyV in polys)
		{
			if (polyV.Count < 3)
			{
				continue;
			}
			Vector3 startV = polyV[0];
			if (!startV.Equals(polyV[polyV.Count - 1]))
			{
				polyV.Add(polyV[0]);
			}
			List<PolygonPoint> polygonPoints = new List<PolygonPoint>();
			foreach (Vector3 vertex in polyV)
			{
				PolygonPoint p = new PolygonPoint(vertex.x, vertex.y);
				polygonPoints.Add(p);
			}
			Polygon poly = new Polygon(polygonPoints);
			polys_p.Add(poly);
		}
		return calTriangles(polys_p, polyHoles);
	}


	/// <summary>
	/// 计算几何图形的三角形剖分
	/// Calculation of triangular subdivision of geometric graphs
	/// </summary>
	/// <returns>The all triangles.</returns>
	/// <param name="polys">polygon的外边框 The frame of the polygon</param>
	/// <param name="Holes">polygon的内部的洞  The inner hole of polygon</param>
	public static List<GraphTraverse<Vector3>.Triangle> calTriangles(List<Polygon> polys, List<Polygon> Holes)
	{
		List<GraphTraverse<Vector3>.Triangle> triangles = new List<GraphTraverse<Vector3>.Triangle>();
		foreach (Polygon poly in polys)
		{
			// A hole is attached to every outline whose interior contains the hole's centroid, so
			// a hole lying in two overlapping outlines is added to both. A hole whose centroid
			// falls outside every outline is not used.
			foreach (Polygon hole in Holes)
			{
				TriangulationPoint point = new TriangulationPoint(hole.GetCentroid().X, hole.GetCentroid().Y, 3);

				if (poly.IsPointInside(point))
				{
					poly.AddHole(hole);
				}
			}
			// Triangulates poly in place, filling poly.Triangles.
			P2T.Triangulate(poly, TriangulationAlgorithm.DTSweep);
			foreach (DelaunayTriangle item in poly.Triangles)
			{
				// Output vertices lie in the z = 0 plane, whatever z the input had.
				GraphTraverse<Vector3>.Vertex v1 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)item.Points[0].X, (float)item.Points[0].Y, 0));
				GraphTraverse<Vector3>.Vertex v2 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)item.Points[1].X, (float)item.Points[1].Y, 0));
				GraphTraverse<Vector3>.Vertex v3 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)item.Points[2].X, (float)item.Points[2].Y, 0));
				GraphTraverse<Vector3>.Triangle tr = new GraphTraverse<Vector3>.Triangle()
				{
					Q0 = v1,
					Q1 = v2,
					Q2 = v3
				};
				//通过判断三角形是否是顺时针还是逆时针让swf显示出来的效果一样
				//Judging whether the triangle is clockwise or counterclockwise, let the swf display the same effect
				if (!(((tr.Q1.data.x - tr.Q0.data.x) * (tr.Q2.data.y - tr.Q0.data.y) - (tr.Q2.data.x - tr.Q0.data.x) * (tr.Q1.data.y - tr.Q0.data.y)) < 0))
				{
					GraphTraverse<Vector3>.Vertex ex = tr.Q1;
					tr.Q1 = tr.Q2;
					tr.Q2 = ex;
				}

				GraphTraverse<Vector3>.Vertex[] Varr = { v1, v2, v3 };
				Varr
					.OrderBy(p => p.data.x)
					.ThenBy(p => p.data.y)
					.ThenBy(p => p.data.z)
					.ToList();
				// A triangle is skipped when an already collected one has corners equal under ==
				// to tr's corners, in the same order.
				if (!triangles.Exists(p => p.Q0 == tr.Q0 && p.Q1 == tr.Q1 && p.Q2 == tr.Q2))
				{
					triangles.Add(tr);
				}
			}
		}

		return triangles;
	}

	public static List<GraphTraverse<Vector3>.Triangle> GetAllTriangles(GraphTraverse<Vector3> g)
	{
		// Outlines come from the graph already pruned by OptimizePolygon.
		List<List<GraphTraverse<Vector3>.Vertex>> pols = GetPolygon2(g);

		List<Polygon> holes = new List<Polygon>();
		foreach (List<GraphTraverse<Vector3>.Vertex> curHole in g.GetHoles())
		{
			List<PolygonPoint> polygonPoints = new List<PolygonPoint>();
			for (int i = 0; i < curHole.Count; i++)
			{
				GraphTraverse<Vector3>.Vertex vertex = curHole[i];
				// Hole rings of fewer than three vertices contribute no points. For longer rings
				// the closing vertex is appended to the list from GetHoles during the loop.
				// Because Count grows, the loop then also visits that appended vertex.
				if (curHole.Count >= 3)
				{
					if (!curHole[0].Equals(curHole[curHole.Count - 1]))
					{
						curHole.Add(curHole[0]);
					}
					PolygonPoint p = new PolygonPoint(vertex.data.x, vertex.data.y);
					polygonPoints.Add(p);
				}
			}
			holes.Add(new Polygon(polygonPoints));
		}
		List<Polygon> pls = new List<Polygon>();
		foreach (List<GraphTraverse<Vector3>.Vertex> polyV in pols)
		{
			// Outlines of fewer than three vertices are skipped; longer ones are closed in place
			// before conversion.
			if (polyV.Count >= 3)
			{
				if (!polyV[0].Equals(polyV[polyV.Count - 1]))
				{
					polyV.Add(polyV[0]);
				}
				List<GraphTraverse<Vector3>.Vertex> arr = new List<GraphTraverse<Vector3>.Vertex>();
				arr.AddRange(polyV.ToArray());
				List<PolygonPoint> polygonPoints = new List<PolygonPoint>();
				foreach (GraphTraverse<Vector3>.Vertex vertex in arr)
				{
					PolygonPoint p = new PolygonPoint(vertex.data.x, vertex.data.y);
					polygonPoints.Add(p);
				}
				Polygon poly = new Polygon(polygonPoints);
				pls.Add(poly);
			}
		}
		return calTriangles(pls, holes);
	}


	/// <summary>
	/// Returns the same pruned polygons as GetPolygon2, copied into new Vector3 lists.
	/// </summary>
	public static List<List<Vector3>> GetPolygon(GraphTraverse<Vector3> g)
	{
		List<List<GraphTraverse<Vector3>.Vertex>> polys = GetPolygon2(g);
		List<List<Vector3>> ret = new List<List<Vector3>>();
		foreach (List<GraphTraverse<Vector3>.Vertex> item in polys)
		{
			List<Vector3> vv = new List<Vector3>();
			foreach (GraphTraverse<Vector3>.Vertex v in item)
			{
				Vector3 v3 = new Vector3(v.data.x, v.data.y, v.data.z);
				vv.Add(v3);
			}
			ret.Add(vv);
		}
		return ret;
	}

	public static List<List<GraphTraverse<Vector3>.Vertex>> GetPolygon2(GraphTraverse<Vector3> g)
	{
		// OptimizePolygon prunes this list in place, so the returned list is the graph's result
		// minus the removed overlaps.
		List<List<GraphTraverse<Vector3>.Vertex>> polys = g.getPolygon();
		OptimizePolygon(polys);
		return polys;
	}

	private static int ptInLineType(Vector3 p1, Vector3 p2, Vector3 p3)
	{
		return 0;
	}


	/// <summary>
	/// Trapezoid form of the shoelace sum over x and y, wrapping from the last point back to the
	/// first. A ring that is already closed adds a zero-length edge worth 0. Example:
	/// (0,0),(1,0),(1,1),(0,1) gives 0 + 0 − 1 + 0 = −1. An empty list throws on points[0].
	/// </summary>
	private static double SignedPolygonArea(List<Vector3> points)
	{
		int N = points.Count;
		Vector3[] points_ = new Vector3[N + 1];
		points.CopyTo(points_, 0);
		points_[N] = points[0];
		double area = 0;
		for (int p = 0; p < N; p++)
		{
			area += (points_[p + 1].x - points_[p].x) * (points_[p + 1].y + points_[p].y) / 2;
		}
		return area; //if area &lt; 0 then clockwise else counter-clockwise
	}

	/// <summary>
	/// 求多边形的面积
	/// </summary>
	/// <returns>The polygon size.</returns>
	/// <param name="points">Points.</param>
	public static double GetPolygonArea(List<Vector3> points)
	{
		// Drops the sign, so the square above gives 1 whichever way it is ordered.
		return Math.Abs(SignedPolygonArea(points));
	}

	/// <summary>
	/// For each edge from vertex j (the previous vertex, wrapping) to vertex i, stores the edge's
	/// line as x = constant + y·multiple, where multiple = dx/dy and constant = x_i − y_i·multiple.
	/// Example: i=(0,0), j=(2,2) gives multiple 1 and constant 0, so x = y. Horizontal edges get
	/// multiple 0; ptInPolygon never tests them.
	/// </summary>
	private static void precalc_values(List<GraphTraverse<Vector3>.Vertex> vertexes, out double[] constant, out double[] multiple)
	{
		int i = 0;
		int j = vertexes.Count - 1;
		constant = new double[j + 1];
		multiple = new double[j + 1];
		for (i = 0; i < vertexes.Count; i++)
		{
			if (vertexes[j].data.y == vertexes[i].data.y)
			{
				constant[i] = vertexes[i].data.x;
				multiple[i] = 0;
			}
			else
			{
				constant[i] = vertexes[i].data.x - (vertexes[i].data.y * vertexes[j].data.x) / (vertexes[j].data.y - vertexes[i].data.y) + (vertexes[i].data.y * vertexes[i].data.x) / (vertexes[j].data.y - vertexes[i].data.y);
				multiple[i] = (vertexes[j].data.x - vertexes[i].data.x) / (vertexes[j].data.y - vertexes[i].data.y);
			}
			j = i;
		}
	}
	/// <summary>
	/// 测试一个点是否在多边形内部
	/// </summary>
	/// <returns>The in polygon.</returns>
	/// <param name="vertexes">Vertexes.</param>
	/// <param name="testVertex">Test vertex.</param>
	public static bool ptInPolygon(GraphTraverse<Vector3>.Vertex[] vertexes, GraphTraverse<Vector3>.Vertex testVertex)
	{
		// Copies the array into a list and uses the list overload.
		List<GraphTraverse<Vector3>.Vertex> result = new List<GraphTraverse<Vector3>.Vertex>();
		result.AddRange(vertexes);
		return ptInPolygon(result, testVertex);
	}

	/// <summary>
	/// 测试一个点是否在多边形内部
	/// </summary>
	/// <returns>The in polygon.</returns>
	/// <param name="vertexes">Vertexes.</param>
	/// <param name="testVertex">Test vertex.</param>
	public static bool ptInPolygon(List<GraphTraverse<Vector3>.Vertex> vertexes, GraphTraverse<Vector3>.Vertex testVertex)
	{
		// Even-odd test with a ray toward smaller x. Each edge that straddles the test point's y
		// toggles the result when its x at that y lies left of the point. The straddle check is
		// half-open, using < on one end and >= on the other, so a vertex on the ray is counted
		// once. Example: square (0,0),(2,0),(2,2),(0,2) and point (1,1): the left edge crosses at
		// x=0 < 1 and toggles, while the right edge crosses at x=2 and does not, so the result is
		// true.
		int poly_corners = vertexes.Count;
		int i = 0;
		int j = poly_corners - 1;
		bool oddNodes = false;
		double[] constant = null;
		double[] multiple = null;
		precalc_values(vertexes, out constant, out multiple);
		for (i = 0; i < poly_corners; i++)
		{
			if ((vertexes[i].data.y < testVertex.data.y && vertexes[j].data.y >= testVertex.data.y
				|| vertexes[j].data.y < testVertex.data.y && vertexes[i].data.y >= testVertex.data.y))
			{
				oddNodes ^= ((testVertex.data.y * multiple[i] + constant[i]) < testVertex.data.x);
			}
			j = i;
		}
		return oddNodes;
	}



	public static void testPtInLineType()
	{
		Vector3 p1 = new Vector3(2, 0, 1);
		Vector3 p2 = new Vector3(4, -4, -1);
		Vector3 p3 = new Vector3(1, -4, -1);
	}

	/// <summary>
	/// 判断点是否在多边形里面
	/// </summary>
	/// <returns><c>true</c> if this instance is in polygon the specified vertexes testVertex; otherwise, <c>false</c>.</returns>
	/// <param name="vertexes">Vertexes.</param>
	/// <param name="testVertex">Test vertex.</param>
	public static bool IsInPolygon(GraphTraverse<Vector3>.Vertex[] vertexes, GraphTraverse<Vector3>.Vertex testVertex)
	{
		Vector3 v1, v2;
		bool IsInPolygon = false;
		// Fewer than three vertices cannot enclose the point, so the result is false.
		if (vertexes.Length < 3)
		{
			return IsInPolygon;
		}
		// Starting from the last vertex makes the first edge run from the last vertex to the
		// first, which closes the ring.
		Vector3 mPolySide = new Vector3(vertexes[vertexes.Length - 1].data.x, vertexes[vertexes.Length - 1].data.y, 0.0f);
		for (int i = 0; i < vertexes.Length; i++)
		{
			Vector3 newPolyCor = new Vector3(vertexes[i].data.x, vertexes[i].data.y, 0.0f);
			if (newPolyCor.x > mPolySide.x)
			{
				v1 = mPolySide;
				v2 = newPolyCor;
			}
			else
			{
				v1 = newPolyCor;
				v2 = mPolySide;
			}
			// The x test passes when the point's x is above one endpoint's x and at most the
			// other's, so vertical edges never pass. The second test holds when the point lies
			// below the edge line, with v1.y truncated to a whole number by the long cast, and
			// each edge passing both tests toggles the result. Example: square
			// (0,0),(2,0),(2,2),(0,2) and point (1,1): only the top edge passes both tests, giving
			// true.
			if ((newPolyCor.x < testVertex.data.x) == (testVertex.data.x <= mPolySide.x)
				&& (testVertex.data.y - (long)v1.y) * (v2.x - v1.x)
				< (v2.y - (long)v1.y) * (testVertex.data.x - v1.x))
			{
				IsInPolygon = !IsInPolygon;
			}
			mPolySide = newPolyCor;
		}
		return IsInPolygon;
	}
}
