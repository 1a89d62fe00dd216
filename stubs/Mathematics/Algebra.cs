// Stand-in for the mathematics library: plane vectors.
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Algebra.DoublePrecision;

public readonly struct Vector2D(double x, double y)
{
    /// <summary>The vector from start to end.</summary>
    public Vector2D(in Point2D start, in Point2D end) : this(end.X - start.X, end.Y - start.Y) { }

    public double X { get; } = x;
    public double Y { get; } = y;

    /// <summary>Unit vector of the same direction; the zero vector stays zero.</summary>
    public Vector2D Normalize()
    {
        var length = Math.Sqrt(X * X + Y * Y);
        return length == 0 ? this : new Vector2D(X / length, Y / length);
    }
}

public static class VectorMath
{
    /// <summary>Direction of the vector in degrees, clockwise from +Y (north) like a heading, in (-180, 180].</summary>
    public static double GetAngle(Vector2D vector) => Math.Atan2(vector.X, vector.Y) * 180 / Math.PI;
}
