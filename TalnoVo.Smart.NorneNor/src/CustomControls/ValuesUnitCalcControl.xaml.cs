/*
 * Sets up a Grid whose child layout comes from its compiled XAML. It adds two bindable text
 * colors, one for the disabled state and one for the enabled state, which bindings or styles can
 * set like any other Grid property.
 */
using TalnoVo.Controls;
using TalnoVo.Controls.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ValuesUnitCalcControl : Grid
	{
		/// <summary>
		/// The default is black with alpha 47 out of 255, which is about 18% opaque.
		/// </summary>
		public static readonly BindableProperty DisabledTextColorProperty = BindableProperty.Create(nameof(DisabledTextColor),
																																														 typeof(Color),
																																														 typeof(ValuesUnitCalcControl),
																																														 Color.FromRgba(0, 0, 0, 47));

		public static readonly BindableProperty EnabledTextColorProperty = BindableProperty.Create(nameof(EnabledTextColor),
																																													 typeof(Color),
																																													 typeof(ValuesUnitCalcControl),
																																													 Color.Black);
		public Color DisabledTextColor
		{
			get
			{
				return (Color)GetValue(DisabledTextColorProperty);
			}
			set
			{
				SetValue(DisabledTextColorProperty, value);
			}
		}

		public Color EnabledTextColor
		{
			get
			{
				return (Color)GetValue(EnabledTextColorProperty);
			}
			set
			{
				SetValue(EnabledTextColorProperty, value);
			}
		}

		/// <summary>
		/// InitializeComponent builds the XAML children, so it must run before anything touches
		/// them.
		/// </summary>
		public ValuesUnitCalcControl()
		{
			InitializeComponent();
		}
	}
}
