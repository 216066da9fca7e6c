/*
 * Builds the gesture-enabled absolute layout from its paired XAML markup.
 */
using MR.Gestures;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
	public partial class StoreyImageViewControl : AbsoluteLayout
	{
		public StoreyImageViewControl() { InitializeComponent(); }
	}
}
