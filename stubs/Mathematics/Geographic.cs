// Stand-in for the mathematics library: WGS84 positions, UTM zones (via ProjNET) and conversions
// between geographic and UTM/metre geometry.
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Geographic;

/// <summary>A WGS84 position in degrees.</summary>
public class Position2D
{
    public static Position2D Zero = new(new ArcDegree(0), new ArcDegree(0));

    /// <exception cref="ArgumentOutOfRangeException">|latitude| over 90 or |longitude| over 180.</exception>
    public Position2D(ArcDegree latitude, ArcDegree longitude)
    {
        if (!(Math.Abs(latitude.Value) <= 90))
            throw new ArgumentOutOfRangeException(nameof(latitude), latitude.Value, "Latitude outside [-90, 90].");
        if (!(Math.Abs(longitude.Value) <= 180))
            throw new ArgumentOutOfRangeException(nameof(longitude), longitude.Value, "Longitude outside [-180, 180].");
        Latitude = latitude;
        Longitude = longitude;
    }

    public ArcDegree Latitude { get; }
    public ArcDegree Longitude { get; }

    /// <summary>Distance in metres, measured in the UTM zone of this position.</summary>
    public double Distance(Position2D other)
    {
        var zone = UtmZone.DaPosicao(this);
        return ToUtm(zone).ToMetrePoint().Distance(other.ToUtm(zone).ToMetrePoint());
    }

    public PositionUtm2D ToUtm(UtmZone zone) => zone.ConvertGeoToUtm(this);

    public override string ToString() => $"({Latitude.Value}, {Longitude.Value})";
}

/// <summary>A position in metres (easting X, northing Y) with a third component, an angle.</summary>
public struct PositionUtm2D
{
    public static readonly PositionUtm2D Zero = default;

    public PositionUtm2D(Metre x, Metre y, Radian position3 = default)
    {
        X = x;
        Y = y;
        Position3 = position3;
    }

    /// <summary>The correlation between a position in metres and the precise position: their difference, with the precise angle.</summary>
    public PositionUtm2D(Point2D position, PositionUtm2D precise)
        : this(new Metre(position.X - precise.X.Value), new Metre(position.Y - precise.Y.Value), precise.Position3) { }

    public Metre X { get; }
    public Metre Y { get; }
    public Radian Position3 { get; }

    public readonly Point2D ToMetrePoint() => new(X.Value, Y.Value);
    public readonly Position2D ToGcs(UtmZone zone)
    {
        var copy = this;
        return zone.ConvertUtmToGeo(ref copy);
    }
}

/// <summary>A standard WGS84 UTM zone. Compared by reference.</summary>
public class UtmZone
{
    private readonly MathTransform toUtm;
    private readonly MathTransform toGeo;

    public UtmZone(int numero, bool norte)
    {
        Numero = numero;
        Norte = norte;
        var transformation = new CoordinateTransformationFactory()
            .CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WGS84_UTM(numero, norte));
        toUtm = transformation.MathTransform;
        toGeo = toUtm.Inverse();
    }

    public int Numero { get; }
    public bool Norte { get; }

    /// <summary>The zone containing the position (no Norway/Svalbard exceptions).</summary>
    public static UtmZone DaPosicao(Position2D position) =>
        new(Math.Clamp((int)Math.Floor((position.Longitude.Value + 180) / 6) + 1, 1, 60), position.Latitude.Value >= 0);

    public virtual PositionUtm2D ConvertGeoToUtm(in Position2D position)
    {
        double x, y;
        lock (toUtm)
            (x, y) = toUtm.Transform(position.Longitude.Value, position.Latitude.Value);
        return new PositionUtm2D(new Metre(x), new Metre(y));
    }

    public virtual Position2D ConvertUtmToGeo(ref PositionUtm2D position)
    {
        double longitude, latitude;
        lock (toGeo)
            (longitude, latitude) = toGeo.Transform(position.X.Value, position.Y.Value);
        return new Position2D(new ArcDegree(latitude), new ArcDegree(longitude));
    }
}

/// <summary>The UTM zone of the origin, with coordinates relative to the origin's UTM coordinates.</summary>
public class UtmZoneRelative : UtmZone
{
    private readonly double x0, y0;

    public UtmZoneRelative(in Position2D origin) : this(origin, DaPosicao(origin)) { }

    private UtmZoneRelative(Position2D origin, UtmZone zone) : base(zone.Numero, zone.Norte)
    {
        var utm = base.ConvertGeoToUtm(origin);
        (x0, y0) = (utm.X.Value, utm.Y.Value);
    }

    public override PositionUtm2D ConvertGeoToUtm(in Position2D position)
    {
        var utm = base.ConvertGeoToUtm(position);
        return new PositionUtm2D(new Metre(utm.X.Value - x0), new Metre(utm.Y.Value - y0));
    }

    public override Position2D ConvertUtmToGeo(ref PositionUtm2D position)
    {
        var absolute = new PositionUtm2D(new Metre(position.X.Value + x0), new Metre(position.Y.Value + y0));
        return base.ConvertUtmToGeo(ref absolute);
    }
}

public class GeoPolyLine2D(params Position2D[] points)
{
    public static readonly GeoPolyLine2D Zero = new();

    public int Length => Points.Count;
    public IReadOnlyList<Position2D> Points { get; } = points;

    public PolyLineUtm2D ToUtm(UtmZone zone) => new([.. Points.Select(p => zone.ConvertGeoToUtm(p))]);
}

public readonly struct GeoPolygon2D(Position2D[] points)
{
    public static readonly GeoPolygon2D Zero = default;

    private readonly Position2D[]? points = points;

    public IReadOnlyList<Position2D> Points => points ?? [];

    public PolygonUtm2D ToUtm(UtmZone zone) => new([.. Points.Select(p => zone.ConvertGeoToUtm(p))]);
}

public readonly struct PolyLineUtm2D
{
    private readonly PositionUtm2D[]? points;

    internal PolyLineUtm2D(PositionUtm2D[] points) => this.points = points;

    public PolyLine2D ToMetrePolyLine() => new((points ?? []).Select(p => p.ToMetrePoint()), false);
}

public readonly struct PolygonUtm2D
{
    private readonly PositionUtm2D[]? points;

    internal PolygonUtm2D(PositionUtm2D[] points) => this.points = points;

    public Polygon2D ToMetrePolygon()
    {
        var outline = new PolyLine2D((points ?? []).Select(p => p.ToMetrePoint()), false);
        return new Polygon2D(ref outline);
    }
}

public static class UtmConversions
{
    public static PositionUtm2D ToUtm(in Position2D position, UtmZone zone) => zone.ConvertGeoToUtm(position);
    public static PolyLineUtm2D ToUtm(in GeoPolyLine2D line, UtmZone zone) => line.ToUtm(zone);
    public static PolygonUtm2D ToUtm(GeoPolygon2D polygon, UtmZone zone) => polygon.ToUtm(zone);
    public static Position2D ToGcs(ref PositionUtm2D position, UtmZone zone) => zone.ConvertUtmToGeo(ref position);
}

public static class GeoConversions
{
    /// <summary>The polygon's outline (metres in the zone) as WGS84 positions.</summary>
    public static GeoPolygon2D ToWgs84From(ref Polygon2D polygon, UtmZone zone) =>
        new([.. polygon.PolyLine2D.Points.Select(p => new PositionUtm2D(new Metre(p.X), new Metre(p.Y)).ToGcs(zone))]);
}
