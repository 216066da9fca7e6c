/*
 * A ShapeView that carries an integer ID set by whoever creates it.
 */
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class VisualItemView : ShapeView
    {
        public int ID { get; set; }
    }
}
