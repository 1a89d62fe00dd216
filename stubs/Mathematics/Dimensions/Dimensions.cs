// Stand-in for the mathematics library: dimensionless quantities.
namespace Solribex.Mathematics.Model.Dimensions;

public readonly struct Percent(float value)
{
    public float Value { get; } = value;
}
