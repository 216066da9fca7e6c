/*
 * Adds a name, fill and stroke colours for upper and lower beams, and a world height excluding the
 * label to a visual item.
 */
using Xamarin.Forms;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public interface IManifoldVI : IVisualItem
    {
        string Name { get; }

        Color UpperBeamFillColor { get; }
        Color UpperBeamStrokeColor { get; }
        Color LowerBeamFillColor { get; }
        Color LowerBeamStrokeColor { get; }

        double WorldHeightWithoutLabel { get; }
    }
}
