/*
 * Visual item whose only added member is an underlay image as bytes.
 */
using Xamarin.Forms;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public interface IUnderlayVI : IVisualItem
    {
        byte[] UnderlayImageBytes { get; }
    }
}
