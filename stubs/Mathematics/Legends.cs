// Stand-in for the mathematics library: ready-made legends.
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Mathematics.Model.Legends;

/// <summary>Legend with one colour and paint for every value.</summary>
public class LegendaFixa(Color color, Paint? paint = null) : LegendWithPaint
{
    private readonly Paint paint = paint ?? new Paint(0, color);

    public Color GetColor(float value) => color;
    public Paint GetPaint(float value) => paint;
    public IEnumerable<ColorRange> GetRanges() => [new ColorRange(color, paint, float.MinValue, float.MaxValue)];
}
