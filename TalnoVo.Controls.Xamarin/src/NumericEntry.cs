/*
 * An Entry that sets its keyboard to the numeric layout when it is constructed.
 */
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class NumericEntry : Entry
    {
        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
   }
}
