/*
 * Inherits NoHighlightableListView without adding members, so it keeps the clear-on-tap behaviour
 * under its own type name.
 */
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class NoScrollableNoHighlightableListView : NoHighlightableListView
    {
        public NoScrollableNoHighlightableListView() : base()
        {
        }
    }
}
