#:project ../CAD.csproj
// Two 4×4 squares side by side, sharing an edge, with a 2×2 hole in the left one: the graph's polygons,
// its triangles, an area and a point test. Run from the repo root: dotnet run --file examples/triangulate.cs
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

var g = new GraphTraverse<Vector3>();
Vector3[] outline = { new(0, 0), new(4, 0), new(8, 0), new(8, 4), new(4, 4), new(0, 4) };
for (int i = 0; i < outline.Length; i++)
{
    g.AddEdge(outline[i], outline[(i + 1) % outline.Length]);
}
g.AddEdge(outline[1], outline[4]);
GraphUtils.AddHole(g, new List<Vector3> { new(1, 1), new(3, 1), new(3, 3), new(1, 3) });

foreach (List<Vector3> polygon in GraphUtils.GetPolygon(g))
{
    Console.WriteLine($"polygon {string.Join(" ", polygon)}  area {GraphUtils.GetPolygonArea(polygon)}");
}
var triangles = GraphUtils.GetAllTriangles(g);
foreach (var t in triangles)
{
    Console.WriteLine($"triangle {t.Q0.data} {t.Q1.data} {t.Q2.data}");
}
double covered = triangles.Sum(t => GraphUtils.GetPolygonArea(new List<Vector3> { t.Q0.data, t.Q1.data, t.Q2.data }));
Console.WriteLine($"{triangles.Count} triangles covering {covered} (32 less the hole's 4)");
var vertexes = outline.Select(v => new GraphTraverse<Vector3>.Vertex(v)).ToList();
foreach (Vector3 p in new Vector3[] { new(6, 2), new(9, 2) })
{
    Console.WriteLine($"{p} inside the outline: {GraphUtils.ptInPolygon(vertexes, new GraphTraverse<Vector3>.Vertex(p))}");
}
