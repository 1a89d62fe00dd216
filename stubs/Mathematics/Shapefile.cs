// Stand-in for the mathematics library: ESRI shapefile reading (via NetTopologySuite.IO.Esri).
using NetTopologySuite.Geometries;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace Solribex.Mathematics.Infraestrutura.Shapefile;

public class ShapeMap
{
    internal ShapeMap(IReadOnlyList<Shape> shapes) => Shapes = shapes;

    public IReadOnlyList<Shape> Shapes { get; }
}

public abstract class Shape;

/// <summary>A line record: one polyline per part, X/Y as stored in the file.</summary>
public class PolyLineShape : Shape
{
    internal PolyLineShape(IReadOnlyList<PolyLine2D> polyLines) => PolyLines = polyLines;

    public IReadOnlyList<PolyLine2D> PolyLines { get; }
}

/// <summary>A polygon record: one polygon per part, outlined by its exterior ring.</summary>
public class PolygonShape : Shape
{
    internal PolygonShape(IReadOnlyList<Polygon2D> polygons) => Polygons = polygons;

    public IReadOnlyList<Polygon2D> Polygons { get; }
}

public static class ShapeFileReaderExtensions
{
    /// <summary>Reads every line and polygon record; records of other kinds are skipped.</summary>
    public static ShapeMap ReadShapeFile(this Stream shapeFile, Stream dbfFile)
    {
        var shapes = new List<Shape>();
        foreach (var feature in EsriShapefile.ReadAllFeatures(shapeFile, dbfFile))
        {
            if (feature.Geometry is not { } geometry)
                continue;
            var parts = Enumerable.Range(0, geometry.NumGeometries).Select(geometry.GetGeometryN).ToList();
            if (geometry is ILineal)
                shapes.Add(new PolyLineShape([.. parts.OfType<LineString>()
                    .Select(l => new PolyLine2D(l.Coordinates.Select(c => new Point2D(c.X, c.Y)), false))]));
            else if (geometry is IPolygonal)
                shapes.Add(new PolygonShape([.. parts.OfType<Polygon>().Select(p => Polygon2D.FromRing(p.ExteriorRing))]));
        }
        return new ShapeMap(shapes);
    }
}
