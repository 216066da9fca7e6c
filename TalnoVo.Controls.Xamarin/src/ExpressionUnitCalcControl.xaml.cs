/*
 * Code-behind for a StackLayout whose child views are defined in its XAML markup and loaded by
 * InitializeComponent.
 */
using Xamarin.Forms;

namespace TalnoVo.Controls
{
	public partial class ExpressionUnitCalcControl : StackLayout
	{
		public ExpressionUnitCalcControl()
		{
			InitializeComponent();
		}
	}
}
