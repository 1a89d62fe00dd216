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

    /// <summary>Geodesic distance on the WGS84 ellipsoid in metres (Vincenty's inverse formula).</summary>
    public double Distance(Position2D other)
    {
        const double a = 6_378_137, f = 1 / 298.257223563, b = a * (1 - f);
        var l = other.Longitude.ToRadian().Value - Longitude.ToRadian().Value;
        var u1 = Math.Atan((1 - f) * Math.Tan(Latitude.ToRadian().Value));
        var u2 = Math.Atan((1 - f) * Math.Tan(other.Latitude.ToRadian().Value));
        double sinU1 = Math.Sin(u1), cosU1 = Math.Cos(u1), sinU2 = Math.Sin(u2), cosU2 = Math.Cos(u2);
        double lambda = l, sinSigma, cosSigma, sigma, cos2Alpha, cos2SigmaM;
        for (var iteration = 0; ; iteration++)
        {
            double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
            sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
            if (sinSigma == 0)
                return 0;
            cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
            sigma = Math.Atan2(sinSigma, cosSigma);
            var sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
            cos2Alpha = 1 - sinAlpha * sinAlpha;
            cos2SigmaM = cos2Alpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cos2Alpha;
            var c = f / 16 * cos2Alpha * (4 + f * (4 - 3 * cos2Alpha));
            var previous = lambda;
            lambda = l + (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
            // Nearly antipodal points may not converge; the last estimate is then kept.
            if (Math.Abs(lambda - previous) < 1e-12 || iteration == 200)
                break;
        }
        var u2b = cos2Alpha * (a * a - b * b) / (b * b);
        var bigA = 1 + u2b / 16384 * (4096 + u2b * (-768 + u2b * (320 - 175 * u2b)));
        var bigB = u2b / 1024 * (256 + u2b * (-128 + u2b * (74 - 47 * u2b)));
        var deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
            - bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
        return b * bigA * (sigma - deltaSigma);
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
    public static PolygonUtm2D ToUtm(ref GeoPolygon2D polygon, UtmZone zone) => polygon.ToUtm(zone);

    /// <summary>The polygon's outline (metres in the zone) as WGS84 positions.</summary>
    public static GeoPolygon2D ToWgs84From(ref Polygon2D polygon, UtmZone zone) =>
        new([.. polygon.PolyLine2D.Points.Select(p => new PositionUtm2D(new Metre(p.X), new Metre(p.Y)).ToGcs(zone))]);
}
