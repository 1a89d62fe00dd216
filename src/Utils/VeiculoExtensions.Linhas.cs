using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
public static partial class VeiculoExtensions
{
    /// <summary>
    /// Extends both ends straight, along the first and the last segment, by extensionDistance
    /// metres. A polyline with fewer than two points is returned as it is.
    /// </summary>
    public static PolyLine2D ExtendPolyline(this PolyLine2D polyline, float extensionDistance)
    {
        if (polyline.Length < 2)
            return polyline;

        var inicio = new Vector2D(polyline[1], polyline[0]).Normalize();
        var fim = new Vector2D(polyline[polyline.Length - 2], polyline[polyline.Length - 1]).Normalize();

        var points = new List<Point2D>(polyline.Length + 2)
        {
            new Point2D(polyline[0].X + inicio.X * extensionDistance, polyline[0].Y + inicio.Y * extensionDistance)
        };
        points.AddRange(polyline.Points);
        points.Add(new Point2D(polyline[polyline.Length - 1].X + fim.X * extensionDistance, polyline[polyline.Length - 1].Y + fim.Y * extensionDistance));

        return new PolyLine2D(points, false);
    }

    /// <summary>
    /// Parallel of the polyline at a signed normal distance: positive to the right of the
    /// direction of the line, negative to the left. Inner vertices are moved along the bisector
    /// of their two segments so both stay at the same distance.
    /// </summary>
    public static PolyLine2D TranslatePolyline(PolyLine2D polyline, float distance)
    {
        var points = new Point2D[polyline.Length];
        for (int i = 0; i < polyline.Length; i++)
        {
            // Right-hand normal of a direction (x, y) is (y, -x).
            var antes = i > 0 ? new Vector2D(polyline[i - 1], polyline[i]).Normalize() : new Vector2D(polyline[i], polyline[i + 1]).Normalize();
            var depois = i < polyline.Length - 1 ? new Vector2D(polyline[i], polyline[i + 1]).Normalize() : antes;
            var normal = new Vector2D(antes.Y + depois.Y, -antes.X - depois.X).Normalize();
            var escala = distance / (normal.X * antes.Y - normal.Y * antes.X);

            points[i] = new Point2D(polyline[i].X + normal.X * escala, polyline[i].Y + normal.Y * escala);
        }

        return new PolyLine2D(points, false);
    }

    /// <summary>
    /// Adds vertices so no piece is longer than segmentDistance metres. The original vertices are
    /// kept.
    /// </summary>
    public static PolyLine2D SegmentPolyline(this PolyLine2D polyline, float segmentDistance)
    {
        var points = new List<Point2D>();
        for (int i = 0; i < polyline.Length - 1; i++)
        {
            var pedacos = Math.Max(1, (int)Math.Ceiling(polyline[i].Distance(polyline[i + 1]) / segmentDistance));
            for (int j = 0; j < pedacos; j++)
            {
                points.Add(new Point2D(polyline[i].X + (polyline[i + 1].X - polyline[i].X) * j / pedacos,
                    polyline[i].Y + (polyline[i + 1].Y - polyline[i].Y) * j / pedacos));
            }
        }

        if (polyline.Length > 0)
            points.Add(polyline[polyline.Length - 1]);

        return new PolyLine2D(points, false);
    }
}
