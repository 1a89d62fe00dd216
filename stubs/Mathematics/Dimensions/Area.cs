// Stand-in for the mathematics library: area units.
namespace Solribex.Mathematics.Model.Dimensions.Area;

public readonly struct SquareMetre(double value)
{
    public double Value { get; } = value;

    public Hectare ToHectare() => new(Value / 10_000);
}

public readonly struct Hectare(double value)
{
    public double Value { get; } = value;
}
