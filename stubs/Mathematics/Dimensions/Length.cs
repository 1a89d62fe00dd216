// Stand-in for the mathematics library: length units.
namespace Solribex.Mathematics.Model.Dimensions.Length;

public readonly struct Metre(double value)
{
    public static readonly Metre Zero = new(0);

    public double Value { get; } = value;
    public bool IsNaN => double.IsNaN(Value);
    public double AbsoluteMetres => Math.Abs(Value);

    public static Metre operator -(Metre value) => new(-value.Value);
    public static bool operator >(Metre left, Metre right) => left.Value > right.Value;
    public static bool operator <(Metre left, Metre right) => left.Value < right.Value;
}
