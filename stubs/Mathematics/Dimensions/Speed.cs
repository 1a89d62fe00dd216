// Stand-in for the mathematics library: speed units.
namespace Solribex.Mathematics.Model.Dimensions.Speed;

public class KilometrePerHour(float value)
{
    public float Value { get; } = value;

    public static bool operator >(KilometrePerHour left, KilometrePerHour right) => left.Value > right.Value;
    public static bool operator <(KilometrePerHour left, KilometrePerHour right) => left.Value < right.Value;
}
