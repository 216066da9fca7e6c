/*
 * Declares bindable properties for the gesture-aware box views of the storey image: a base with an
 * ID and an up-to-date flag, plus views for the underlay picture, manifolds, rooms and
 * room-to-manifold links. Every bindable property here is created two-way, so a value changed on
 * the view flows back to its bound source. The classes only hold values and define no drawing or
 * layout of their own.
 */
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
	/// <summary>
	/// Base of the four item views below; it adds an ID and the up-to-date flag to the MR.Gestures
	/// box view.
	/// </summary>
	public class VisualItemView : MR.Gestures.BoxView
	{
        /// <summary>
        /// A plain property, not bindable: setting it raises no change notification, so bindings
        /// will not see later changes.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Two-way, default false. The change callback does nothing.
        /// </summary>
        public static readonly BindableProperty IsResultUpToDateProperty =
            BindableProperty.Create(nameof(IsResultUpToDate), typeof(bool), typeof(VisualItemView), false, BindingMode.TwoWay, propertyChanged: IsResultUpToDatePropertyChanged);

        private static void IsResultUpToDatePropertyChanged(BindableObject aBindable, object aOldvalue, object aNewvalue)
        {
        }

        /// <summary>
        /// The bool cast never meets null here, because the property is typed bool with default
        /// false.
        /// </summary>
        public bool IsResultUpToDate
        {
            get { return (bool)GetValue(IsResultUpToDateProperty); }
            set { SetValue(IsResultUpToDateProperty, value); }
        }
    }

	/// <summary>
	/// View for the storey's background picture, which is carried as raw bytes rather than as a
	/// path or image source.
	/// </summary>
	public class UnderlayView : VisualItemView
	{
		/// <summary>
		/// Defaults to null, so there is no image until a binding supplies one.
		/// </summary>
		public static readonly BindableProperty UnderlayImageBytesProperty =
			BindableProperty.Create(nameof(UnderlayImageBytes), typeof(byte[]), typeof(UnderlayView), default(byte[]), BindingMode.TwoWay);

		public byte[] UnderlayImageBytes
		{
			get { return (byte[])GetValue(UnderlayImageBytesProperty); }
			set { SetValue(UnderlayImageBytesProperty, value); }
		}
	}

	/// <summary>
	/// View for a manifold, with separate fill and stroke colors for an upper and a lower beam and
	/// one stroke width for both.
	/// </summary>
	public class ManifoldView : VisualItemView
	{
		public static readonly BindableProperty HeightWithoutLabelProperty =
			BindableProperty.Create(nameof(HeightWithoutLabel), typeof(float), typeof(ManifoldView), 0f, BindingMode.TwoWay);

		/// <summary>
		/// Declared on ManifoldView, so it is a separate bindable property from
		/// RoomView.NameProperty, even though both use the name "Name".
		/// </summary>
		public static readonly BindableProperty NameProperty =
			BindableProperty.Create(nameof(Name), typeof(string), typeof(ManifoldView), default(string), BindingMode.TwoWay);

		/// <summary>
		/// All four beam colors default to Color.Default, which Xamarin.Forms treats as not set
		/// rather than as a concrete color.
		/// </summary>
		public static readonly BindableProperty UpperBeamFillColorProperty =
			BindableProperty.Create(nameof(UpperBeamFillColor), typeof(Color), typeof(ManifoldView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty UpperBeamStrokeColorProperty =
			BindableProperty.Create(nameof(UpperBeamStrokeColor), typeof(Color), typeof(ManifoldView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty LowerBeamFillColorProperty =
			BindableProperty.Create(nameof(LowerBeamFillColor), typeof(Color), typeof(ManifoldView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty LowerBeamStrokeColorProperty =
			BindableProperty.Create(nameof(LowerBeamStrokeColor), typeof(Color), typeof(ManifoldView), Color.Default, BindingMode.TwoWay);

		/// <summary>
		/// Default 1, like the room and link stroke widths; each of these classes declares its own
		/// stroke width property, since the base class has none.
		/// </summary>
		public static readonly BindableProperty StrokeWidthProperty =
			BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(ManifoldView), 1f, BindingMode.TwoWay);

		public float HeightWithoutLabel
		{
			get { return (float)GetValue(HeightWithoutLabelProperty); }
			set { SetValue(HeightWithoutLabelProperty, value); }
		}

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public Color UpperBeamFillColor
		{
			get { return (Color)GetValue(UpperBeamFillColorProperty); }
			set { SetValue(UpperBeamFillColorProperty, value); }
		}

		public Color UpperBeamStrokeColor
		{
			get { return (Color)GetValue(UpperBeamStrokeColorProperty); }
			set { SetValue(UpperBeamStrokeColorProperty, value); }
		}

		public Color LowerBeamFillColor
		{
			get { return (Color)GetValue(LowerBeamFillColorProperty); }
			set { SetValue(LowerBeamFillColorProperty, value); }
		}

		public Color LowerBeamStrokeColor
		{
			get { return (Color)GetValue(LowerBeamStrokeColorProperty); }
			set { SetValue(LowerBeamStrokeColorProperty, value); }
		}

		public float StrokeWidth
		{
			get { return (float)GetValue(StrokeWidthProperty); }
			set { SetValue(StrokeWidthProperty, value); }
		}
	}

	/// <summary>
	/// View for a room: two radii, a selection flag, colors, several display texts, the heating
	/// system type and the manifold view it belongs to.
	/// </summary>
	public class RoomView : VisualItemView
	{
		/// <summary>
		/// Both radii default to 1, so they are equal until something binds them.
		/// </summary>
		public static readonly BindableProperty RadiusProperty =
			BindableProperty.Create(nameof(Radius), typeof(float), typeof(RoomView), 1f, BindingMode.TwoWay);

		public static readonly BindableProperty RadiusSelectedProperty =
			BindableProperty.Create(nameof(RadiusSelected), typeof(float), typeof(RoomView), 1f, BindingMode.TwoWay);

		public static readonly BindableProperty IsSelectedProperty =
			BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(RoomView), false, BindingMode.TwoWay);

		public static readonly BindableProperty StrokeColorProperty =
			BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(RoomView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty FillColorProperty =
			BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(RoomView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty StrokeWidthProperty =
			BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(RoomView), 1f, BindingMode.TwoWay);

		public static readonly BindableProperty NameProperty =
			BindableProperty.Create(nameof(Name), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		/// <summary>
		/// Area, PGCount and PipeSpacing are strings, so the source supplies them already
		/// formatted; this code neither computes nor formats numbers.
		/// </summary>
		public static readonly BindableProperty AreaProperty =
			BindableProperty.Create(nameof(Area), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		public static readonly BindableProperty AreaUnitProperty =
			BindableProperty.Create(nameof(AreaUnit), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		/// <summary>
		/// Stored apart from Area: nothing here derives it from the Area text, so the source must
		/// keep the two consistent.
		/// </summary>
		public static readonly BindableProperty HasNonZeroAreaProperty =
			BindableProperty.Create(nameof(HasNonZeroArea), typeof(bool), typeof(RoomView), false, BindingMode.TwoWay);

		public static readonly BindableProperty PGCountProperty =
			BindableProperty.Create(nameof(PGCount), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		public static readonly BindableProperty PipeSpacingProperty =
			BindableProperty.Create(nameof(PipeSpacing), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		/// <summary>
		/// Defaults to HeatingSystemType.None when nothing is bound.
		/// </summary>
		public static readonly BindableProperty HeatingSystemTypeProperty =
			BindableProperty.Create(nameof(HeatingSystemType), typeof(HeatingSystemType), typeof(RoomView), HeatingSystemType.None, BindingMode.TwoWay);

		/// <summary>
		/// Holds a reference to another view object rather than an ID, and stays null until bound.
		/// </summary>
		public static readonly BindableProperty ManifoldProperty =
			BindableProperty.Create(nameof(Manifold), typeof(ManifoldView), typeof(RoomView), default(ManifoldView), BindingMode.TwoWay);

		public static readonly BindableProperty IconProperty =
			BindableProperty.Create(nameof(Icon), typeof(string), typeof(RoomView), default(string), BindingMode.TwoWay);

		public float Radius
		{
			get { return (float)GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		public float RadiusSelected
		{
			get { return (float)GetValue(RadiusSelectedProperty); }
			set { SetValue(RadiusSelectedProperty, value); }
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		public Color StrokeColor
		{
			get { return (Color)GetValue(StrokeColorProperty); }
			set { SetValue(StrokeColorProperty, value); }
		}

		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}

		public float StrokeWidth
		{
			get { return (float)GetValue(StrokeWidthProperty); }
			set { SetValue(StrokeWidthProperty, value); }
		}

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public string Area
		{
			get { return (string)GetValue(AreaProperty); }
			set { SetValue(AreaProperty, value); }
		}

		public string AreaUnit
		{
			get { return (string)GetValue(AreaUnitProperty); }
			set { SetValue(AreaUnitProperty, value); }
		}

		public bool HasNonZeroArea
		{
			get { return (bool)GetValue(HasNonZeroAreaProperty); }
			set { SetValue(HasNonZeroAreaProperty, value); }
		}

		public string PGCount
		{
			get { return (string)GetValue(PGCountProperty); }
			set { SetValue(PGCountProperty, value); }
		}

		public string PipeSpacing
		{
			get { return (string)GetValue(PipeSpacingProperty); }
			set { SetValue(PipeSpacingProperty, value); }
		}

		public HeatingSystemType HeatingSystemType
		{
			get { return (HeatingSystemType)GetValue(HeatingSystemTypeProperty); }
			set { SetValue(HeatingSystemTypeProperty, value); }
		}

		public ManifoldView Manifold
		{
			get { return (ManifoldView)GetValue(ManifoldProperty); }
			set { SetValue(ManifoldProperty, value); }
		}

		public string Icon
		{
			get { return (string)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}
	}

	/// <summary>
	/// View for the line joining a room to its manifold, with only stroke settings and a diagonal
	/// flag.
	/// </summary>
	public class RoomManifoldLinkView : VisualItemView
	{
		public static readonly BindableProperty StrokeColorProperty =
			BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(RoomManifoldLinkView), Color.Default, BindingMode.TwoWay);

		public static readonly BindableProperty StrokeWidthProperty =
			BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(RoomManifoldLinkView), 1f, BindingMode.TwoWay);

		/// <summary>
		/// Defaults to false and only stores the flag; no code here changes the view's geometry
		/// from it.
		/// </summary>
		public static readonly BindableProperty IsReverseDiagonalProperty =
			BindableProperty.Create(nameof(IsReverseDiagonal), typeof(bool), typeof(RoomManifoldLinkView), false, BindingMode.TwoWay);

		public Color StrokeColor
		{
			get { return (Color)GetValue(StrokeColorProperty); }
			set { SetValue(StrokeColorProperty, value); }
		}

		public float StrokeWidth
		{
			get { return (float)GetValue(StrokeWidthProperty); }
			set { SetValue(StrokeWidthProperty, value); }
		}

		public bool IsReverseDiagonal
		{
			get { return (bool)GetValue(IsReverseDiagonalProperty); }
			set { SetValue(IsReverseDiagonalProperty, value); }
		}
	}
}
