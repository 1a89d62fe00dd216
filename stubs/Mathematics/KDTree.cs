// Stand-in for the mathematics library: nearest-neighbour search over indexed plane points
// (an exact linear scan rather than a real KD-tree; fast enough for some 10^4 points per query).
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;

public struct NeighbourResult<T>(T point, double distance) where T : Point2DIndexable
{
    public T Point { get; } = point;
    public T Value => Point;
    public double Distance { get; } = distance;
}

public class NearestNeighbour2D<T> where T : Point2DIndexable
{
    /// <summary>Walks the neighbours loaded by TreeNode2D.GetKNearestNeighbours as a k-nearest max-heap yields them: farthest first.</summary>
    public struct Enumerator
    {
        private NeighbourResult<T>[]? results;
        private int next;

        internal Enumerator(NeighbourResult<T>[] results) => this.results = results;

        public void Reset() => next = 0;

        public bool MoveNext(ref NeighbourResult<T> result)
        {
            if (results == null || next >= results.Length)
                return false;
            result = results[next++];
            return true;
        }
    }
}

public class TreeNode2D<T> where T : Point2DIndexable
{
    private readonly List<T> points = [];

    /// <summary>The bucket capacity only tunes the real tree; here all points live in one list.</summary>
    public TreeNode2D(int bucketCapacity) { }

    public void AddPoint(T point) => points.Add(point);

    /// <summary>Up to maxCount points within maxDistance of point, nearest first.</summary>
    public IEnumerable<NeighbourResult<T>> NearestNeighbours(Point2D point, int maxCount, double maxDistance) =>
        Nearest(point, maxCount, maxDistance);

    /// <summary>Loads the enumerator with the count nearest points, nearest first.</summary>
    public void GetKNearestNeighbours(ref NearestNeighbour2D<T>.Enumerator enumerator, ref Point2D point, int count) =>
        enumerator = new NearestNeighbour2D<T>.Enumerator([.. Enumerable.Reverse(Nearest(point, count, double.PositiveInfinity))]);

    public void Dispose() => points.Clear();

    private NeighbourResult<T>[] Nearest(Point2D point, int count, double maxDistance)
    {
        if (count <= 0)
            return [];
        // Bounded insertion into a sorted list, on squared distances: O(n·count), cheap for the small counts used.
        var best = new List<(T Point, double Squared)>(count + 1);
        var limit = maxDistance * maxDistance;
        foreach (var candidate in points)
        {
            double dx = candidate.Position.X - point.X, dy = candidate.Position.Y - point.Y;
            var squared = dx * dx + dy * dy;
            if (squared > limit || (best.Count == count && squared >= best[^1].Squared))
                continue;
            var index = best.FindIndex(r => r.Squared > squared);
            best.Insert(index < 0 ? best.Count : index, (candidate, squared));
            if (best.Count > count)
                best.RemoveAt(count);
        }
        return [.. best.Select(r => new NeighbourResult<T>(r.Point, Math.Sqrt(r.Squared)))];
    }
}
