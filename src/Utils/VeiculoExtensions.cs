/*
 * Geometry helpers for positions, points, edges and polylines: rotating a UTM offset into a
 * heading frame, two point-to-edge distance measures, building edges and perpendiculars, two
 * polyline simplifiers, segment distance and segment intersection, and extending a polyline along
 * its end curvature. Both simplifiers first drop consecutive points closer than 1e-6, then test
 * each vertex against the last kept point rather than the previous input point. The curve-aware
 * simplifier and the extension share GetTurnAngle for signed turns. ExtendPolylineInCurve calls
 * GetCurveExtensions once per end and passes the points reversed for the front, so each end is
 * handled as the tail of a list.
 */
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Framework.Modelo;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao;
using Solribex.Mathematics.Model.Dimensions.Length;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
public static partial class VeiculoExtensions
{
    public static PositionUtm2D ToHeadingAxis(this PositionUtm2D positionUtm2D, ArcDegree heading)
    {
        // The heading is converted from compass to Cartesian degrees, then to radians. With a
        // Cartesian angle of 90° (sin 1, cos 0) the offset is unchanged; with 0° it becomes (-Y,
        // X).
        var angle = heading.FromCompassToCartesianAngle().Value * (Math.PI / 180.0);
        var x = positionUtm2D.X.Value * Math.Sin(angle) - positionUtm2D.Y.Value * Math.Cos(angle);
        var y = positionUtm2D.X.Value * Math.Cos(angle) + positionUtm2D.Y.Value * Math.Sin(angle);

        return new PositionUtm2D(new Metre(x), new Metre(y));
    }

    public static double DistancePointSegment(this Point2D point, Edge2D edge, ArcDegree heading)
    {
        var direction = new Vector2D(edge.StartPoint, edge.EndPoint);
        direction = direction.Normalize();
        // Starts from the library's normal distance, then picks a sign from the heading quadrant
        // and from whichever axis dominates the normalized edge direction (Y when the two are
        // equal). The return negates the result once more. Example: heading 45° and an edge
        // pointing +X give -d here, so d is returned.
        var dist = edge.SegmentOf().DistanceFromPointNormal(point);
        // Headings below 0 match no case, so only the final negation applies.
        switch (heading.Value)
        {
            case >= 0 and < 90:
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                    dist = -1 * Math.Sign(direction.X) * dist;
                else
                    dist = -1 * Math.Sign(direction.Y) * dist;
                break;
            case >= 90 and < 180:
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                    dist = -1 * Math.Sign(direction.X) * dist;
                else
                    dist = Math.Sign(direction.Y) * dist;
                break;
            case >= 180 and < 270:
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                    dist = Math.Sign(direction.X) * dist;
                else
                    dist = Math.Sign(direction.Y) * dist;
                break;
            case >= 270:
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                    dist = Math.Sign(direction.X) * dist;
                else
                    dist = -1 * Math.Sign(direction.Y) * dist;
                break;
        }

        return -dist;
    }

    public static double MinDistancePointEdgeAbsolute(this Point2D point, Edge2D edge)
    {
        var normal = edge.SegmentOf().DistanceFromPointNormal(point);
        var distSp = edge.StartPoint.Distance(point);
        var distEp = edge.EndPoint.Distance(point);

        // Takes the smallest of the three distances.
        return double.Min(double.Min(normal, distSp), distEp);
    }

    public static Point2D Normalize(this Point2D p)
    {
        // Treats the point as a vector: (3,4) has norm 5 and becomes (0.6,0.8).
        var norm = Math.Sqrt(p.X * p.X + p.Y * p.Y);
        if (norm < 0.000_001f) return Point2D.Zero; // Evita divisão por zero no ponto zero

        return new Point2D(p.X / norm, p.Y / norm);
    }

    public static Edge2D[] GetEdgesFromPolyline(this PolyLine2D polyline)
    {
        // n points give n-1 edges and one point gives an empty array. Zero points give a negative
        // array size, which throws OverflowException.
        var edges = new Edge2D[polyline.Points.Count - 1];
        for (int i = 0; i < polyline.Points.Count - 1; i++)
        {
            edges[i] = new Edge2D(polyline.Points[i], polyline.Points[i + 1]);
        }

        return edges;
    }

    /// <summary>
    /// O polyline retornado tem 2500 m para esquerda e direita
    /// </summary>
    public static PolyLine2D GetPerpendicularLine(this PolyLine2D polyline)
    {
        // Needs at least two points; only the direction of the last segment is used.
        var penultimatePoint = polyline[polyline.Length - 2];
        var lastPoint = polyline[polyline.Length - 1];

        var v = new Vector2D(penultimatePoint, lastPoint).Normalize();

        // (-y, x) is the direction rotated 90° counterclockwise. For a last segment pointing +X,
        // the left point sits 2500 above the end point in Y and the right point sits 2500 below
        // it.
        var vPerpendicular = new Vector2D(-v.Y, v.X);

        var leftPoint = new Point2D(lastPoint.X + vPerpendicular.X * 2500, lastPoint.Y + vPerpendicular.Y * 2500);
        var rightPoint = new Point2D(lastPoint.X - vPerpendicular.X * 2500, lastPoint.Y - vPerpendicular.Y * 2500);

        var points = new Point2D[] { leftPoint, rightPoint };
        return new PolyLine2D(points);
    }

    public static PolyLine2D SimplifyPolyLine2D(this PolyLine2D polyLine2D, double simplifyDistance, ArcDegree deltaAngle)
    {
        if (polyLine2D.Points.Count <= 2)
            return polyLine2D;

        var distinctPoints = new List<Point2D>();

        foreach (var point in polyLine2D.Points)
        {
            if (distinctPoints.Count == 0 || distinctPoints[distinctPoints.Count - 1].Distance(point) > 0.000001)
            {
                distinctPoints.Add(point);
            }
        }

        if (distinctPoints.Count <= 2)
        {
            return new PolyLine2D(distinctPoints, false);
        }

        var simplified = new List<Point2D>();
        simplified.Add(distinctPoints[0]);

        var angleThreshold = deltaAngle.Value * (Math.PI / 180.0); // converte para radianos
        // Vértices com desvio acima de 120° são descartados
        var maxTurnAngle = 120.0 * (Math.PI / 180.0);

        for (int i = 1; i < distinctPoints.Count - 1; i++)
        {
            // Distances and angles are measured from the last kept point, so skipped points let
            // the gap grow until a vertex is far enough away.
            var prev = simplified[simplified.Count - 1];
            var curr = distinctPoints[i];
            var next = distinctPoints[i + 1];

            if (prev.Distance(curr) <= Math.Max(simplifyDistance, 0.000_001))
                continue; // distância mínima atingida

            var v1 = new Vector2D(prev, curr);
            var v2 = new Vector2D(curr, next);

            var angle1 = Math.Atan2(v1.Y, v1.X);
            var angle2 = Math.Atan2(v2.Y, v2.X);
            // This is the absolute change of direction folded into [0, π]: 170° followed by -170°
            // differ by 340°, which folds to 20°. Vertices that turn more than 120°, or no more
            // than the threshold, are dropped.
            var delta = Math.Abs(angle1 - angle2);
            if (delta > Math.PI)
                delta = 2 * Math.PI - delta;

            // Descarta desvios acima de 120°
            if (delta > maxTurnAngle)
                continue;

            if (delta > angleThreshold)
                simplified.Add(curr);
        }

        // Garante o último ponto, removendo o anterior se estiver muito perto dele
        if (simplified.Count > 1 && simplified[simplified.Count - 1].Distance(distinctPoints[distinctPoints.Count - 1]) <= Math.Max(simplifyDistance, 0.000_001))
            simplified.RemoveAt(simplified.Count - 1);

        // The final point is added unless the last kept point already coincides with it. Removal
        // needs Count above 1, so the first point is never removed, even when it lies close to the
        // last.
        if (simplified.Count == 0 || simplified[simplified.Count - 1].Distance(distinctPoints[distinctPoints.Count - 1]) > 0.000_001)
            simplified.Add(distinctPoints[distinctPoints.Count - 1]);

        return new PolyLine2D(simplified, false);
    }

    public static PolyLine2D SimplifyPolyLine2DCurves(this PolyLine2D polyLine2D, double simplifyDistance, ArcDegree deltaAngle)
    {
        if (polyLine2D.Points.Count <= 2)
            return polyLine2D;

        var distinctPoints = new List<Point2D>();

        foreach (var point in polyLine2D.Points)
        {
            if (distinctPoints.Count == 0 || distinctPoints[distinctPoints.Count - 1].Distance(point) > 0.000001)
            {
                distinctPoints.Add(point);
            }
        }

        if (distinctPoints.Count <= 2)
        {
            return new PolyLine2D(distinctPoints, false);
        }

        var simplified = new List<Point2D>();
        simplified.Add(distinctPoints[0]);

        var angleThreshold = deltaAngle.Value * (Math.PI / 180.0); // converte para radianos
        var maxTurnAngle = 120.0 * (Math.PI / 180.0);
        const double maxOrientationChangeRad = 178.0 * (Math.PI / 180.0);
        const double orientationWindow = 0.0001;

        // Holds the running signed turn since the last change of turn direction, the current
        // direction (+1 counterclockwise, -1 clockwise, 0 none yet) and whether the walk ended
        // early.
        double accumulatedCurvature = 0.0;
        int currentOrientation = 0;
        bool stoppedByCurvature = false;

        for (int i = 1; i < distinctPoints.Count - 1; i++)
        {
            var prev = simplified[simplified.Count - 1];
            var curr = distinctPoints[i];
            var next = distinctPoints[i + 1];

            if (prev.Distance(curr) <= Math.Max(simplifyDistance, 0.000_001))
                continue;

            double turnAngle = GetTurnAngle(prev, curr, next);
            double absTurnAngle = Math.Abs(turnAngle);

            // 1. CORTE POR ÂNGULO VÉRTICE
            if (absTurnAngle > maxTurnAngle)
                continue;

            // 2. CORTE POR ORIENTAÇÃO (ZIG-ZAG)
            if (absTurnAngle > orientationWindow)
            {
                // Turns within 0.0001 rad keep the current direction and its total. A turn of the
                // other sign restarts the total from zero.
                int newOrientation = Math.Sign(turnAngle);
                if (currentOrientation == 0 || newOrientation != currentOrientation)
                {
                    accumulatedCurvature = 0.0;
                    currentOrientation = newOrientation;
                }
            }

            // Once the same-direction total would reach 178°, this vertex is kept and the walk
            // stops, so later points, including the final one, are not added. Example: turns of
            // 60°, 60° and 60° in one direction total 180° at the third vertex, which ends the
            // walk.
            if (Math.Abs(accumulatedCurvature + turnAngle) >= maxOrientationChangeRad)
            {
                simplified.Add(curr);
                stoppedByCurvature = true;
                break;
            }

            // Turns are added to the total before the threshold test, so gentle vertices that are
            // then dropped still count toward the 178° stop.
            accumulatedCurvature += turnAngle;

            // 3. REDUÇÃO (SIMPLIFICAÇÃO)
            if (absTurnAngle <= angleThreshold)
                continue;

            simplified.Add(curr);
        }

        // FINALIZAÇÃO Adiciona o último ponto se necessário. REDUÇÃO (SIMPLIFICAÇÃO) do último, se muito perto do ponto anterior
        if (!stoppedByCurvature)
        {
            if (simplified.Count > 1 && simplified[simplified.Count - 1].Distance(distinctPoints[distinctPoints.Count - 1]) <= Math.Max(simplifyDistance, 0.000_001))
                simplified.RemoveAt(simplified.Count - 1);

            if (simplified.Count == 0 || simplified[simplified.Count - 1].Distance(distinctPoints[distinctPoints.Count - 1]) > 0.000_001)
                simplified.Add(distinctPoints[distinctPoints.Count - 1]);
        }

        return new PolyLine2D(simplified, false);
    }

    public static double SquaredDistanceToSegment(this Point2D point, Point2D lineStart, Point2D lineEnd)
    {
        var abX = lineEnd.X - lineStart.X;
        var abY = lineEnd.Y - lineStart.Y;
        var apX = point.X - lineStart.X;
        var apY = point.Y - lineStart.Y;
        var ab_ab = abX * abX + abY * abY;
        var ap_ab = apX * abX + apY * abY;
        // t is the projection of the point onto the segment as a fraction of its length, clamped
        // to [0,1]; a zero-length segment uses its start. Example: segment (0,0)-(10,0) and point
        // (15,3) give t 1.5, clamped to 1, closest point (10,0) and result 25+9 = 34.
        var t = ab_ab == 0 ? 0 : ap_ab / ab_ab;
        t = Math.Max(0, Math.Min(1, t));
        var closestX = lineStart.X + t * abX;
        var closestY = lineStart.Y + t * abY;
        var dx = point.X - closestX;
        var dy = point.Y - closestY;

        return (dx * dx + dy * dy);
    }

    public static double SquaredDistanceToSegment(this Point2D point, Edge2D edge)
    {
        return SquaredDistanceToSegment(point, edge.StartPoint, edge.EndPoint);
    }

    private static bool TryGetIntersection(Point2D p1, Point2D p2, Point2D p3, Point2D p4, out Point2D intersection)
    {
        intersection = default;

        // Solves p1 + u·s1 = p3 + t·s2 by Cramer's rule, with det as the cross product of the two
        // directions.
        var s1_x = p2.X - p1.X; // Direção A, X
        var s1_y = p2.Y - p1.Y; // Direção A, Y
        var s2_x = p4.X - p3.X; // Direção B, X
        var s2_y = p4.Y - p3.Y; // Direção B, Y

        // Valor do determinante
        var det = -s2_x * s1_y + s1_x * s2_y;

        // Se det ~ 0, as retas são paralelas ou colineares
        if (Math.Abs(det) < 1e-6)
            return false;

        // Calcula o parâmetro t (onde cruza no segmento A-B)
        var t = (-s1_y * (p1.X - p3.X) + s1_x * (p1.Y - p3.Y)) / det;
        // u is the fraction along p1–p2 and t is the fraction along p3–p4; the point is built from
        // u on the first segment. Both ranges are inclusive, so meeting at an endpoint counts.
        var u = (s2_x * (p1.Y - p3.Y) - s2_y * (p1.X - p3.X)) / det;

        // O cruzamento só é válido se ambos pertencem aos segmentos [0,1]
        if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
        {
            // Ponto de interseção
            intersection = new Point2D(p1.X + u * s1_x, p1.Y + u * s1_y);
            return true;
        }

        return false;
    }

    private static PolyLine2D ExtendPolylineInCurve(
    this PolyLine2D polyline,
    float extensionDistance,  // metros
    float maxAngle,           // graus
    float step = 1f)
    {
        // Input that is short by Length, or has fewer than three points, falls back to the
        // straight ExtendPolyline.
        if (polyline.Length <= 3 || polyline.Points.Count < 3)
        {
            return polyline.ExtendPolyline(extensionDistance);
        }

        // An extension of 0.01 m or less returns the polyline unchanged.
        if (extensionDistance <= 0.01f)
            return polyline;

        // Cria listas para ponta inicial e final
        var front = polyline.Points.AsEnumerable().Reverse().ToList(); // Agora, o front termina em polyline.FirstPoint
        var extFront = GetCurveExtensions(front, extensionDistance, maxAngle, step);
        extFront.Reverse(); // Reverte pontos extendidos antes de juntar

        var back = polyline.Points.ToList();
        var extBack = GetCurveExtensions(back, extensionDistance, maxAngle, step);

        // Concatena: extensão inicial + original + extensão final
        var result = new PolyLine2D();
        foreach (var pt in extFront)
            result.AddPoint(pt);

        for (int i = 0; i < polyline.Points.Count; i++)
            result.AddPoint(polyline.Points[i]);

        foreach (var pt in extBack)
            result.AddPoint(pt);

        return result;
    }
    private static double GetTurnAngle(Point2D p0, Point2D p1, Point2D p2)
    {
        // Veja vectores
        var vx1 = p1.X - p0.X;
        var vy1 = p1.Y - p0.Y;
        var vx2 = p2.X - p1.X;
        var vy2 = p2.Y - p1.Y;

        var angle1 = Math.Atan2(vy1, vx1);
        var angle2 = Math.Atan2(vy2, vx2);

        // Signed turn at p1 from direction p0→p1 to direction p1→p2, wrapped into [-π, π]; a
        // positive value means counterclockwise. Example: heading east then north gives +π/2.
        var delta = angle2 - angle1;
        while (delta > Math.PI) delta -= 2 * Math.PI;
        while (delta < -Math.PI) delta += 2 * Math.PI;
        return delta;
    }

    private static List<Point2D> GetCurveExtensions(List<Point2D> points, float extDist, float maxAngDegree, float step)
    {
        int n = points.Count;
        if (n < 2) return new List<Point2D>();

        // from marks where the trailing single-direction curve starts. With two points the loop
        // below does not run and from stays at 0.
        int from = n - 2;
        int orientation = 0;

        // Descobre a partir de qual segmento a curva se inicia com um único sentido
        for (int i = n - 2; i >= 1; i--)
        {
            // Walks the vertices backward from the end. Near-straight vertices and same-sign turns
            // extend the stretch by one, and the first opposite turn stops it at that vertex.
            // Example: five points turning one way at vertex 1 and the other way at vertices 2 and
            // 3 end with from 1.
            double turn = GetTurnAngle(points[i - 1], points[i], points[i + 1]);

            if (Math.Abs(turn) > 0.0001) // mínimo para considerar curva
            {
                int newOrientation = Math.Sign(turn);

                if (orientation == 0)
                {
                    orientation = newOrientation;
                }
                else if (newOrientation != orientation)
                {
                    from = i;
                    break;
                }
            }

            from = i - 1;
        }

        // Acumula o ângulo de giro dos vértices no trecho considerado
        double accTurn = 0;
        double sumSegLen = 0;

        // Turns are summed only at vertices after from, so an opposite turn that stopped the walk
        // is left out. Lengths include the segment starting at from. The ratio of the two gives
        // the average turn per metre.
        for (int i = from + 1; i < n - 1; i++)
        {
            accTurn += GetTurnAngle(points[i - 1], points[i], points[i + 1]);
        }

        // Soma os comprimentos reais brutos dos segmentos
        for (int i = Math.Max(0, from); i < n - 1; i++)
        {
            sumSegLen += points[i].Distance(points[i + 1]);
        }

        // A path shorter than 0.001 m gets a zero rate, which makes the extension one straight
        // segment along the last direction.
        double turnPerMeter = sumSegLen > 0.001 ? accTurn / sumSegLen : 0;
        double heading = Math.Atan2(
            points[points.Count - 1].Y - points[points.Count - 2].Y,
            points[points.Count - 1].X - points[points.Count - 2].X
        );

        // Extensão
        var remaining = (double)extDist;
        var acc = 0.0;
        var cur = points[points.Count - 1];
        var maxAng = maxAngDegree * (Math.PI / 180.0);
        var result = new List<Point2D>();

        // Walks step metres at a time, turning the heading by rate times step, until the total
        // turn reaches maxAng. The last curved step is shortened to land on the cap, and the rest
        // is one straight segment. Example: 0.01 rad/m, 10° (0.1745 rad), step 1 and 30 m give 17
        // full steps, one step of about 0.45 m, then about 12.55 m straight.
        while (remaining > 0)
        {
            if (Math.Abs(acc) >= maxAng - (1e-5) || Math.Abs(turnPerMeter) < 1e-6)
            {
                // Reta: avança tudo como linha
                cur = new Point2D(cur.X + Math.Cos(heading) * remaining,
                                  cur.Y + Math.Sin(heading) * remaining);
                result.Add(cur);
                break;
            }

            // Calcula distância restante antes de estourar maxAng
            double angleLeft = maxAng - Math.Abs(acc);
            double maxDistStep = angleLeft / Math.Abs(turnPerMeter);

            // Passo normal
            double stepLocal = Math.Min(step, remaining);

            // Se, exato, este passo ultrapassaria o maxAng, faz a extensão até bater limite exato!
            if (stepLocal > maxDistStep)
                stepLocal = maxDistStep;

            // Faz o passo visual ORTOGONAL ao heading! (centro de giro é na perpendicular)
            double turnAmt = turnPerMeter * stepLocal;
            heading += turnAmt;
            acc += Math.Abs(turnAmt);
            cur = new Point2D(
                cur.X + Math.Cos(heading) * stepLocal,
                cur.Y + Math.Sin(heading) * stepLocal
            );
            result.Add(cur);
            remaining -= stepLocal;
        }

        return result;
    }
}
