using Xamarin.Forms;
using TalnoVo.Controls.AttachedProperties;

namespace TalnoVo.Controls
{

	public partial class EntryWithSetError : Grid
	{
        public EntryWithSetError()
        {
			InitializeComponent ();
            // Subscribed after InitializeComponent, because the label exists only from then on.
            ValidationErrorMessageLabel.SizeChanged += ValidationErrorMessageLabel_SizeChanged;
        }

        private void ValidationErrorMessageLabel_SizeChanged(object sender, System.EventArgs e)
        {
            // Mirrors the label's laid-out height so it can be bound from outside. It holds the
            // 13.78 default until the first size change.
            ValidationErrorLabelHeight = ValidationErrorMessageLabel.Height;
        }

        /// <summary>
        /// Detaches the handler added in the constructor. Call it when the control is discarded.
        /// </summary>
        public void Dispose()
        {
            ValidationErrorMessageLabel.SizeChanged -= ValidationErrorMessageLabel_SizeChanged;
        }

        /// <summary>
        /// The keyboard
        /// </summary>
        public Keyboard Keyboard
        {
            // Forwards straight to the inner entry. This is not a bindable property, so it can be
            // set but not data-bound.
            get { return TextEntry.Keyboard ; }
            set { TextEntry.Keyboard = value; }
        }
        
        /// <summary>
        /// The font family property
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            "FontFamily",
            typeof(string),
            typeof(EntryWithSetError),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: FontFamilyPropertyChanged);

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Font family property changed.
        /// </summary>
        /// <param name="aBindable">A bindable.</param>
        /// <param name="aOldValue">A old value.</param>
        /// <param name="aNewValue">A new value.</param>
        private static void FontFamilyPropertyChanged(BindableObject aBindable, object aOldValue, object aNewValue)
        {
            // FontFamily only reaches the entry on a change, so the null default leaves the
            // entry's own font.
            var theControl = (EntryWithSetError)aBindable;
            theControl.TextEntry.FontFamily = (string)aNewValue;
        }

        /// <summary>
        /// The normal text color property
        /// </summary>
        public static readonly BindableProperty NormalTextColorProperty = BindableProperty.Create(
            "NormalTextColor",
            typeof(Color),
            typeof(EntryWithSetError),
            Color.Black, 
            BindingMode.TwoWay,
            propertyChanged : NormalTextColorPropertyChanged);
        
        /// <summary>
        /// Only applied while valid, so the error colour stays visible. IsValidPropertyChanged
        /// reads NormalTextColor again when validity returns to true.
        /// </summary>
        private static void NormalTextColorPropertyChanged(BindableObject aBindable, object aOldvalue, object aNewvalue)
        {
            var theControl = (EntryWithSetError)aBindable;
			if (theControl.IsValid && theControl.TextEntry != null)
				theControl.TextEntry.TextColor = (Color)aNewvalue;
        }

        /// <summary>
        /// Gets or sets the color of the normal text.
        /// </summary>
        /// <value>The color of the normal text.</value>
        public Color NormalTextColor {
            get { return (Color)GetValue(NormalTextColorProperty); }
            set { SetValue(NormalTextColorProperty, value); }
        }
        
        /// <summary>
        /// The error text color property
        /// </summary>
        public static readonly BindableProperty ErrorTextColorProperty = BindableProperty.Create(
            "ErrorTextColor",
            typeof(Color),
            typeof(EntryWithSetError),
            Color.Red,
            BindingMode.TwoWay,
            propertyChanged : ErrorTextColorPropertyChanged);
        
        /// <summary>
        /// Only applied while invalid. The error label binds ErrorTextColor directly through
        /// ParentGrid, so it updates either way.
        /// </summary>
        private static void ErrorTextColorPropertyChanged(BindableObject aBindable, object aOldValue, object aNewValue)
        {
            var theControl = (EntryWithSetError)aBindable;
			if (!theControl.IsValid && theControl.TextEntry != null)
				theControl.TextEntry.TextColor = (Color)aNewValue;
        }

        /// <summary>
        /// Gets or sets the color of the error text.
        /// </summary>
        /// <value>The color of the error text.</value>
        public Color ErrorTextColor {
            get { return (Color)GetValue(ErrorTextColorProperty); }
            set { SetValue(ErrorTextColorProperty, value); }
        }
        
        /// <summary>
        /// The placeholder text color property
        /// </summary>
        public static readonly BindableProperty PlaceHolderTextColorProperty = BindableProperty.Create(
            "PlaceHolderTextColor",
            typeof(Color),
            typeof(EntryWithSetError),
            Color.Gray,
            BindingMode.TwoWay,
            propertyChanged : PlaceHolderTextColorPropertyChanged);

        /// <summary>
        /// Gets or sets the color of the placeholder text.
        /// </summary>
        /// <value>The color of the placeholder text.</value>
        public Color PlaceHolderTextColor {
            get { return (Color)GetValue(PlaceHolderTextColorProperty); }
            set { SetValue(PlaceHolderTextColorProperty, value); }
        }

        /// <summary>
        /// Placeholder colour also reaches the entry whenever IsValid changes.
        /// </summary>
        private static void PlaceHolderTextColorPropertyChanged(BindableObject aBindable, object aOldValue, object aNewValue)
        {
            var theControl = (EntryWithSetError)aBindable;
			if (theControl.TextEntry != null)
				theControl.TextEntry.PlaceholderColor = (Color)aNewValue;
        }

        /// <summary>
        /// The is valid control property
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(
            "IsValid",
            typeof(bool),
            typeof(EntryWithSetError),
            true,
            BindingMode.TwoWay,
            propertyChanged : IsValidPropertyChanged);
        
        /// <summary>
        /// Keeps the entry's colours in step with validity: valid shows NormalTextColor, invalid
        /// shows ErrorTextColor. The placeholder colour is reapplied too, because defaults never
        /// raise propertyChanged, so the Gray default would otherwise not reach the entry.
        /// </summary>
        private static void IsValidPropertyChanged(BindableObject aBindable, object aOldvalue, object aNewvalue)
        {
            var theIsValid = (bool)aNewvalue;
            var theControl = (EntryWithSetError)aBindable;

            // TextEntry is null if a change arrives before InitializeComponent has assigned the
            // named field.
            if (theControl.TextEntry != null)
            {
                theControl.TextEntry.TextColor = theIsValid ? theControl.NormalTextColor : theControl.ErrorTextColor;
                theControl.TextEntry.PlaceholderColor = theControl.PlaceHolderTextColor;
            }
        }
        
        /// <summary>
        /// Gets or sets whether the value is valid.
        /// </summary>
        /// <value>Whether the value is valid.</value>
        public bool IsValid
        {
            get { return (bool) GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// The Height of the Validation Error Label
        /// </summary>
        public static readonly BindableProperty ValidationErrorLabelHeightProperty = BindableProperty.Create(
            "ValidationErrorLabelHeight",
            typeof(double),
            typeof(EntryWithSetError),
            13.78,
            BindingMode.OneWayToSource,
            propertyChanged: null);

        public double ValidationErrorLabelHeight
        {
            get { return (double)GetValue(ValidationErrorLabelHeightProperty); }
            set { SetValue(ValidationErrorLabelHeightProperty, value); }
        }

        /// <summary>
        /// The AutoSelectOnFocus Needed for the Select Attached Property
        /// </summary>
        public static readonly BindableProperty AutoSelectOnFocusProperty = BindableProperty.Create(
            "AutoSelectOnFocus",
            typeof(bool),
            typeof(EntryWithSetError),
            true,
            BindingMode.TwoWay,
            propertyChanged: null);

        /// <summary>
        /// The inner entry's attached property binds here two-way through ParentGrid, so changes
        /// flow in both directions.
        /// </summary>
        public bool AutoSelectOnFocus
        {
            get { return (bool)GetValue(AutoSelectOnFocusProperty); }
            set { SetValue(AutoSelectOnFocusProperty, value); }
        }
    }
}
