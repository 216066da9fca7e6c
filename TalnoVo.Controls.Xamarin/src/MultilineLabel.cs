/*
 * Subclasses Label without adding members, so it behaves as a plain Label under its own type name.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class MultilineLabel : Label
    {
        public MultilineLabel() : base()
        {
        }
    }
}
