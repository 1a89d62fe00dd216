// Stand-in for the mathematics library: time units.
namespace Solribex.Mathematics.Model.Dimensions.Time;

public readonly struct Second(float value)
{
    public float Value { get; } = value;

    public static Second operator +(Second left, Second right) => new(left.Value + right.Value);
}

public readonly struct Minute(float value)
{
    public float Value { get; } = value;
}

public readonly struct Millisecond(float value)
{
    public float Value { get; } = value;
}
