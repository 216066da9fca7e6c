/*
 * Adds room display data to a visual item: radii for normal and selected states, a selection flag,
 * and the name, area, unit, pipe spacing and PG count as strings, plus colours and an icon.
 */
using TalnoVo.Smart.Core.Data;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public interface IRoomVI : IVisualItem
    {
        double Radius { get; }
        double RadiusSelected { get; }
        bool IsSelected { get; }

        string Name { get; }
        string Area { get; }
        bool HasNonZeroArea { get; }
        string AreaUnit { get; }
        string PipeSpacing { get; }
        Color FillColor { get; }
        Color StrokeColor { get; }
        string PGCount { get; }
        string Icon { get; }
    }
}
