// Stand-in for the mathematics library: plane geometry in metres (points, edges, polylines,
// polygons); buffers are computed with NetTopologySuite.
using System.Collections;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using Solribex.Mathematics.Model.Dimensions.Length;

namespace Solribex.Mathematics.Model.Geometry.DoublePrecision;

public class Point2D(double x, double y)
{
    public static readonly Point2D Zero = new(0, 0);

    public double X { get; } = x;
    public double Y { get; } = y;

    public double Distance(Point2D other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
    public double AbsoluteDistance(Point2D other) => Distance(other);

    public override string ToString() => $"({X}, {Y})";
}

/// <summary>A point with an id, as stored in the KD-tree.</summary>
public class Point2DIndexable
{
    public Point2DIndexable() : this(Point2D.Zero, 0) { }

    protected Point2DIndexable(Point2D position, uint id)
    {
        Position = position;
        Id = id;
    }

    public Point2D Position { get; }
    public uint Id { get; }
}

public struct Edge2D(Point2D startPoint, Point2D endPoint)
{
    public Point2D StartPoint = startPoint;
    public Point2D EndPoint = endPoint;

    public readonly Segment2D SegmentOf() => new(StartPoint, EndPoint);
}

public readonly struct Segment2D(Point2D start, Point2D end)
{
    /// <summary>
    /// Signed perpendicular distance from the point to the infinite line through the segment:
    /// positive to the right of the direction start→end, negative to the left.
    /// </summary>
    public double DistanceFromPointNormal(in Point2D point)
    {
        double dx = end.X - start.X, dy = end.Y - start.Y;
        var length = Math.Sqrt(dx * dx + dy * dy);
        if (length == 0)
            return start.Distance(point);
        return (dy * (point.X - start.X) - dx * (point.Y - start.Y)) / length;
    }
}

public static class Distance2D
{
    public static Metre Calculate(ref Point2D from, Point2D to) => new(from.Distance(to));
}

public class PolyLine2D : IEnumerable<Point2D>
{
    public static readonly PolyLine2D Zero = new();

    private readonly List<Point2D> points;

    public PolyLine2D(params Point2D[] points) : this(points, false) { }

    /// <summary>With closed, the first point is repeated at the end unless it is there already.</summary>
    public PolyLine2D(IEnumerable<Point2D> points, bool closed)
    {
        this.points = [.. points];
        if (closed && this.points.Count > 1 && this.points[0].Distance(this.points[^1]) > 0)
            this.points.Add(this.points[0]);
    }

    /// <summary>Number of points.</summary>
    public int Length => points.Count;
    public IReadOnlyList<Point2D> Points => points;
    public Point2D this[int index] => points[index];

    /// <summary>Appends the point to this polyline and returns it; the shared Zero is never changed (a new polyline is returned).</summary>
    public PolyLine2D AddPoint(Point2D point)
    {
        if (ReferenceEquals(this, Zero))
            return new PolyLine2D(point);
        points.Add(point);
        return this;
    }

    /// <summary>The area within distance of the path; flat cuts the ends square at the end points.</summary>
    public Polygon2D Buffer(double distance, bool flat) =>
        Polygon2D.FromNts(ToNts().Buffer(distance, new BufferParameters { EndCapStyle = flat ? EndCapStyle.Flat : EndCapStyle.Round }));

    /// <summary>The area from left metres on the left to right metres on the right of the path.</summary>
    public Polygon2D Buffer(double left, double right, bool flat)
    {
        var line = ToNts();
        NetTopologySuite.Geometries.Geometry area = line.Factory.CreatePolygon();
        // NTS single-sided buffers: positive distance on the left, negative on the right.
        foreach (var side in new[] { left, -right })
        {
            if (side == 0 || line.NumPoints < 2)
                continue;
            var parameters = new BufferParameters { IsSingleSided = true, EndCapStyle = flat ? EndCapStyle.Flat : EndCapStyle.Round };
            area = area.Union(line.Buffer(side, parameters));
        }
        return Polygon2D.FromNts(area);
    }

    /// <summary>The parallel path offset metres to the right of the direction of travel (negative: left).</summary>
    public PolyLine2D TranslateX(double offset)
    {
        var n = points.Count;
        if (n < 2)
            return new PolyLine2D(points, false);
        var result = new Point2D[n];
        for (var i = 0; i < n; i++)
        {
            var (ax, ay) = RightNormal(Math.Max(i - 1, 0));
            var (bx, by) = RightNormal(Math.Min(i, n - 2));
            // Mitre joint: the point at distance offset from both adjacent segments.
            var denominator = 1 + ax * bx + ay * by;
            var (mx, my) = denominator < 1e-9 ? (ax, ay) : ((ax + bx) / denominator, (ay + by) / denominator);
            result[i] = new Point2D(points[i].X + mx * offset, points[i].Y + my * offset);
        }
        return new PolyLine2D(result);
    }

    public IEnumerator<Point2D> GetEnumerator() => points.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private (double X, double Y) RightNormal(int segment)
    {
        double dx = points[segment + 1].X - points[segment].X, dy = points[segment + 1].Y - points[segment].Y;
        var length = Math.Sqrt(dx * dx + dy * dy);
        return length == 0 ? (0, 0) : (dy / length, -dx / length);
    }

    internal NetTopologySuite.Geometries.Geometry ToNts() => points.Count switch
    {
        0 => NtsGeometry.Factory.CreateLineString(),
        1 => NtsGeometry.Factory.CreatePoint(NtsGeometry.Coordinate(points[0])),
        _ => NtsGeometry.Factory.CreateLineString([.. points.Select(NtsGeometry.Coordinate)]),
    };
}

public class Polygon2D
{
    public static readonly Polygon2D Zero = new(new PolyLine2D());

    public Polygon2D(ref PolyLine2D outline) : this(outline) { }

    private Polygon2D(PolyLine2D outline) => PolyLine2D = outline;

    /// <summary>The outline (exterior ring).</summary>
    public PolyLine2D PolyLine2D { get; }

    /// <summary>Enclosed area in square metres (shoelace formula; the outline is closed implicitly).</summary>
    public double Area()
    {
        var points = PolyLine2D.Points;
        double sum = 0;
        for (var i = 0; i < points.Count; i++)
        {
            var (p, q) = (points[i], points[(i + 1) % points.Count]);
            sum += p.X * q.Y - q.X * p.Y;
        }
        return Math.Abs(sum) / 2;
    }

    /// <summary>The polygon grown by distance metres (negative shrinks it).</summary>
    public Polygon2D Buffer(double distance, bool flat)
    {
        var points = PolyLine2D.Points;
        if (points.Count < 3)
            return Zero;
        var ring = points.Select(NtsGeometry.Coordinate).ToList();
        if (!ring[0].Equals2D(ring[^1]))
            ring.Add(ring[0].Copy());
        if (ring.Count < 4)
            return Zero;
        var polygon = NtsGeometry.Factory.CreatePolygon([.. ring]);
        var parameters = new BufferParameters { JoinStyle = flat ? JoinStyle.Mitre : JoinStyle.Round };
        // Buffer(0) first mends a self-crossing outline.
        return FromNts((polygon.IsValid ? polygon : polygon.Buffer(0)).Buffer(distance, parameters));
    }

    /// <summary>The largest polygon of an NTS result, outline without the closing point; empty gives Zero.</summary>
    internal static Polygon2D FromNts(NetTopologySuite.Geometries.Geometry geometry)
    {
        var largest = Enumerable.Range(0, geometry.NumGeometries).Select(geometry.GetGeometryN)
            .OfType<Polygon>().Where(p => !p.IsEmpty).MaxBy(p => p.Area);
        return largest == null ? Zero : FromRing(largest.ExteriorRing);
    }

    internal static Polygon2D FromRing(LineString ring) =>
        new(new PolyLine2D(ring.Coordinates.Take(ring.NumPoints - 1).Select(c => new Point2D(c.X, c.Y)), false));
}

internal static class NtsGeometry
{
    public static readonly GeometryFactory Factory = new();

    public static Coordinate Coordinate(Point2D point) => new(point.X, point.Y);
}
