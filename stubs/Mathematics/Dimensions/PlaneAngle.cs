// Stand-in for the mathematics library: plane angles in degrees and radians.
namespace Solribex.Mathematics.Model.Dimensions.PlaneAngle;

public readonly struct ArcDegree(double value)
{
    public double Value { get; } = value;

    public Radian ToRadian() => new(Value * Math.PI / 180);

    /// <summary>The same direction in [0, 360).</summary>
    public ArcDegree AbsAngle() => new(Normalise(Value));

    /// <summary>Compass heading (0 = north, clockwise) to cartesian angle (0 = east, counter-clockwise), in [0, 360).</summary>
    public ArcDegree FromCompassToCartesianAngle() => new(Normalise(90 - Value));

    public static implicit operator double(ArcDegree value) => value.Value;

    private static double Normalise(double degrees) => (degrees % 360 + 360) % 360;
}

public readonly struct Radian(double value)
{
    public double Value { get; } = value;

    public ArcDegree ToArcDegree() => new(Value * 180 / Math.PI);
}
