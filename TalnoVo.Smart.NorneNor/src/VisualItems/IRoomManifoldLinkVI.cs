/*
 * Visual item linking one Room to one Manifold, with stroke colour, diagonal direction and an
 * automatic-manifold flag.
 */
using Xamarin.Forms;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public interface IRoomManifoldLinkVI : IVisualItem
    {
        Color StrokeColor { get; }
        bool IsReverseDiagonal { get; }

        Room Room { get; }
        Manifold Manifold { get; }

        bool IsManifoldAuto { get; }
    }
}
