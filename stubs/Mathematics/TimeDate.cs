// Stand-in for the mathematics library: compact date-times counted from the Unix epoch (UTC).
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Mathematics.Model.TimeDate;

/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
public readonly record struct SolribexEpochDateTime(long Milliseconds)
{
    public static SolribexEpochDateTime FromDateTime(DateTime dateTime) =>
        new((long)(dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds);

    public DateTime ToLocalDateTime() => DateTime.UnixEpoch.AddMilliseconds(Milliseconds).ToLocalTime();
}

/// <summary>Whole seconds since 1970-01-01 UTC.</summary>
public readonly record struct CoarseSolribexEpochDateTime(long Seconds) : IComparable<CoarseSolribexEpochDateTime>
{
    public int CompareTo(CoarseSolribexEpochDateTime other) => Seconds.CompareTo(other.Seconds);

    public static CoarseSolribexEpochDateTime FromDateTime(DateTime dateTime) =>
        new((long)Math.Floor((dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds));

    public DateTime ToLocalDateTime() => DateTime.UnixEpoch.AddSeconds(Seconds).ToLocalTime();

    public static Second operator -(CoarseSolribexEpochDateTime left, CoarseSolribexEpochDateTime right) =>
        new(left.Seconds - right.Seconds);
}
