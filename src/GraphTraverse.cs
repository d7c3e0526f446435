using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An undirected graph of drawn points: its edges, the holes drawn in it, and its minimal cycles,
/// which GraphUtils turns into polygons.
/// </summary>
public class GraphTraverse<T>
{
    public class Vertex
    {
        public T data;

        public Vertex(T data)
        {
            this.data = data;
        }

        public override bool Equals(object obj) => obj is Vertex v && EqualityComparer<T>.Default.Equals(data, v.data);
        public override int GetHashCode() => EqualityComparer<T>.Default.GetHashCode(data);
    }

    public class Triangle
    {
        public Vertex Q0;
        public Vertex Q1;
        public Vertex Q2;
    }

    private readonly List<Vertex> vertices = new List<Vertex>();
    private readonly Dictionary<Vertex, int> indices = new Dictionary<Vertex, int>();
    private readonly List<List<int>> neighbours = new List<List<int>>();
    private readonly List<List<Vertex>> holes = new List<List<Vertex>>();

    public void AddEdge(T from, T to)
    {
        int a = IndexOf(new Vertex(from));
        int b = IndexOf(new Vertex(to));
        if (a != b && !neighbours[a].Contains(b))
        {
            neighbours[a].Add(b);
            neighbours[b].Add(a);
        }
    }

    private int IndexOf(Vertex v)
    {
        if (!indices.TryGetValue(v, out int i))
        {
            indices[v] = i = vertices.Count;
            vertices.Add(v);
            neighbours.Add(new List<int>());
        }
        return i;
    }

    public bool hasVertex(Vertex v) => indices.ContainsKey(v);

    public void AddHole(List<Vertex> hole) => holes.Add(new List<Vertex>(hole));

    public void RemoveHole(List<Vertex> hole)
    {
        int i = holes.FindIndex(h => h.SequenceEqual(hole));
        if (i >= 0)
        {
            holes.RemoveAt(i);
        }
    }

    /// <summary>Copies, so that a caller closing a ring in place leaves the stored hole as it was.</summary>
    public List<List<Vertex>> GetHoles() => holes.Select(h => new List<Vertex>(h)).ToList();

    /// <summary>
    /// A minimum cycle basis (Horton): for every root r and edge (x, y), the shortest paths r..x and r..y
    /// joined by the edge make a candidate when they meet only at r. Taken shortest first, a candidate is
    /// kept when its edge set is independent over GF(2) of those kept before. Each cycle is an ordered walk,
    /// not closed.
    /// </summary>
    public List<List<Vertex>> getPolygon()
    {
        var edges = new Dictionary<(int, int), int>();
        for (int a = 0; a < neighbours.Count; a++)
        {
            foreach (int b in neighbours[a].Where(b => a < b))
            {
                edges[(a, b)] = edges.Count;
            }
        }
        var candidates = new List<List<int>>();
        for (int root = 0; root < vertices.Count; root++)
        {
            int[] parent = Enumerable.Repeat(-2, vertices.Count).ToArray();
            parent[root] = -1;
            var queue = new Queue<int>(new[] { root });
            while (queue.Count > 0)
            {
                int a = queue.Dequeue();
                foreach (int b in neighbours[a].Where(b => parent[b] == -2))
                {
                    parent[b] = a;
                    queue.Enqueue(b);
                }
            }
            List<int> PathToRoot(int v)
            {
                var path = new List<int>();
                for (; v != -1; v = parent[v])
                {
                    path.Add(v);
                }
                return path;
            }
            foreach ((int x, int y) in edges.Keys.Where(e => parent[e.Item1] != -2))
            {
                List<int> px = PathToRoot(x), py = PathToRoot(y);
                if (px.Count + py.Count >= 4 && px.Intersect(py).Count() == 1)
                {
                    px.Reverse();
                    candidates.Add(px.Concat(py.Take(py.Count - 1)).ToList());
                }
            }
        }
        var basis = new List<(int pivot, BitArray row)>();
        var cycles = new List<List<Vertex>>();
        foreach (List<int> cycle in candidates.OrderBy(c => c.Count))
        {
            var bits = new BitArray(edges.Count);
            for (int i = 0; i < cycle.Count; i++)
            {
                int a = cycle[i], b = cycle[(i + 1) % cycle.Count];
                bits[edges[(System.Math.Min(a, b), System.Math.Max(a, b))]] = true;
            }
            foreach ((int pivot, BitArray row) in basis)
            {
                if (bits[pivot])
                {
                    bits.Xor(row);
                }
            }
            int first = Enumerable.Range(0, bits.Length).FirstOrDefault(i => bits[i], -1);
            if (first >= 0)
            {
                basis.Add((first, bits));
                cycles.Add(cycle.Select(i => vertices[i]).ToList());
            }
        }
        return cycles;
    }
}
