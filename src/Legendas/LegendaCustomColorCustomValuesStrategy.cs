/*
 * Maps a value to a colour by exact integer match and lists the entries as single-value colour
 * ranges with paints. The constructor first loads the value–colour pairs into a sorted list keyed
 * by value, then turns each entry into a range. GetColor and GetPaint read that same list and fall
 * back to the default colour when no key matches.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Legendas;

public class LegendaCustomColorCustomValuesStrategy : LegendWithPaint
{
    private Color colorDefault;
    private readonly SortedList<int, Color> colorRanges = new SortedList<int, Color>();
    private List<ColorRange> ranges = new List<ColorRange>();

    public LegendaCustomColorCustomValuesStrategy(Color colorDefault, params IEnumerable<(int value, Color color)> values)
    {
        this.colorDefault = colorDefault;

        BuildRanges(values);
        InitializeColorRanges();
    }

    public Color GetColor(float value)
    {
        // The float is cast to int, which truncates toward zero, so 2.9 and 2.1 both match key 2
        // and -0.5 matches key 0.
        foreach (var range in colorRanges.Where(range => (int)value == range.Key))
            return range.Value;

        return this.colorDefault;
    }

    public Paint GetPaint(float value) => new Paint(paintId: 0, color: GetColor(value));

    public IEnumerable<ColorRange> GetRanges() => ranges;

    private void BuildRanges(IEnumerable<(int value, Color color)> values)
    {
        var orderedValues = values
            .OrderByDescending(p => p.value)
            .ToList();

        // With no pairs, GetRanges reports one red range over all ints, but the colour list stays
        // empty, so GetColor returns the default.
        if (orderedValues.Count == 0)
        {
            this.ranges.Add(new ColorRange(
                color: Colors.Red,
                paint: new Paint(paintId: 0, color: Colors.Red),
                min: int.MinValue,
                max: int.MaxValue));

            return;
        }

        for (int i = 0; i < orderedValues.Count; i++)
        {
            AddToColorRanges(value: orderedValues[i].value, color: orderedValues[i].color);
        }
    }

    /// <summary>
    /// TryAdd keeps the first pair for a repeated value. The descending sort is stable, so that
    /// pair is the earlier one in input order.
    /// </summary>
    private void AddToColorRanges(int value, Color color) => colorRanges.TryAdd(value, color);

    private void InitializeColorRanges()
    {
        foreach (KeyValuePair<int, Color> item in this.colorRanges)
        {
            this.ranges.Add(new ColorRange(color: item.Value, paint: new Paint(paintId: 0, color: item.Value), min: item.Key, max: item.Key));
        }
    }
}
