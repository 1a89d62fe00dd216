// Stand-in for the mathematics library: colours, paints and legends for map layers.
namespace Solribex.Mathematics.Model.Drawing;

public readonly record struct Color(int A, int R, int G, int B);

public static class Colors
{
    public static Color Red { get; } = new(255, 255, 0, 0);
    public static Color Orange { get; } = new(255, 255, 165, 0);
    public static Color Purple { get; } = new(255, 128, 0, 128);
    public static Color Yellow { get; } = new(255, 255, 255, 0);
    public static Color White { get; } = new(255, 255, 255, 255);
}

/// <summary>How a layer element is painted: line width/style id, colour and whether shapes are filled.</summary>
public class Paint(float paintId, Color color, bool fill = false)
{
    public float PaintId { get; } = paintId;
    public Color Color { get; } = color;
    public bool Fill { get; } = fill;
}

/// <summary>One legend entry: values from Min to Max are drawn with Color/Paint.</summary>
public class ColorRange(Color color, Paint paint, float min, float max)
{
    public Color Color { get; } = color;
    public Paint Paint { get; } = paint;
    public float Min { get; } = min;
    public float Max { get; } = max;
}

public interface LegendWithPaint
{
    Color GetColor(float value);
    Paint GetPaint(float value);
    IEnumerable<ColorRange> GetRanges();
}
