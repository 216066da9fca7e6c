/*
 * Wraps a numeric text entry and a validation message label in a Grid, and recolors the entry's
 * text from two bindable colors based on a bindable validity flag. IsValid decides whether
 * NormalTextColor or ErrorTextColor is applied. A change to either color shows at once only when
 * it matches the current validity state. The control also follows the label's size through
 * SizeChanged and publishes the label's height outward until Dispose detaches that handler.
 */
using System;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
	public partial class ExpressionEditControl : Grid
	{
        public ExpressionEditControl ()
		{
            // This builds the children declared in XAML, so the label is referenced only after
            // this call.
            InitializeComponent ();
            ValidationErrorMessageLabel.SizeChanged += ValidationErrorMessageLabel_SizeChanged;
		}

        void ValidationErrorMessageLabel_SizeChanged(object sender, EventArgs e)
        {
            // Every time the label is resized, its new Height is copied here, and a OneWayToSource
            // binding pushes that value to the host.
            ValidationErrorLabelHeight = ValidationErrorMessageLabel.Height;
        }

        public void Dispose()
        {
            // Removes the constructor's subscription, so after this the reported height no longer
            // follows the label.
            ValidationErrorMessageLabel.SizeChanged -= ValidationErrorMessageLabel_SizeChanged;
        }

        public static readonly BindableProperty NormalTextColorProperty = BindableProperty.Create(
            propertyName: nameof(NormalTextColor),
            returnType: typeof(Color),
            declaringType: typeof(ExpressionEditControl),
            defaultValue: Color.Black,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: NormalTextColorPropertyChanged);

        static void NormalTextColorPropertyChanged(BindableObject aBindable, object aOldvalue, object aNewvalue)
        {
            var control = (ExpressionEditControl)aBindable;

            // The new color is applied only while the control is valid. While it is invalid, the
            // entry keeps the error color, and this stored color is used when IsValid next becomes
            // true. The null check skips recoloring when there is no entry.
            if (control.IsValid && control.ExpressionTextEntry != null)
            {
                control.ExpressionTextEntry.TextColor = (Color)aNewvalue;
            }
        }

        public Color NormalTextColor
        {
            get { return (Color)GetValue(NormalTextColorProperty); }
            set { SetValue(NormalTextColorProperty, value); }
        }

        public static readonly BindableProperty ErrorTextColorProperty = BindableProperty.Create(
            propertyName: nameof(ErrorTextColor),
            returnType: typeof(Color),
            declaringType: typeof(ExpressionEditControl),
            defaultValue: Color.Red,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ErrorTextColorPropertyChanged);

        static void ErrorTextColorPropertyChanged(BindableObject aBindable, object aOldValue, object aNewValue)
        {
            var control = (ExpressionEditControl)aBindable;

            // This mirrors the normal-color rule: a new error color shows at once only while the
            // control is invalid.
            if (!control.IsValid && control.ExpressionTextEntry != null)
            {
                control.ExpressionTextEntry.TextColor = (Color)aNewValue;
            }
        }

        public Color ErrorTextColor
        {
            get { return (Color)GetValue(ErrorTextColorProperty); }
            set { SetValue(ErrorTextColorProperty, value); }
        }

        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(
            propertyName: nameof(IsValid),
            returnType: typeof(bool),
            declaringType: typeof(ExpressionEditControl),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IsValidPropertyChanged);

        static void IsValidPropertyChanged(BindableObject aBindable, object aOldvalue, object aNewvalue)
        {
            var isValid = (bool)aNewvalue;
            var control = (ExpressionEditControl)aBindable;

            if (control.ExpressionTextEntry != null)
            {
                // For example, setting IsValid to false with default colors turns the text Red,
                // and setting it back to true restores Black. This handler runs only on an actual
                // value change.
                control.ExpressionTextEntry.TextColor = isValid ? control.NormalTextColor : control.ErrorTextColor;
            }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Reports a value for the host to read: a binding carries it to the host's property. It
        /// stays at 1.0 until the label first raises SizeChanged.
        /// </summary>
        public static readonly BindableProperty ValidationErrorLabelHeightProperty = BindableProperty.Create(
            propertyName: nameof(ValidationErrorLabelHeight),
            returnType: typeof(double),
            declaringType: typeof(ExpressionEditControl),
            defaultValue: 1.0,
            defaultBindingMode: BindingMode.OneWayToSource);

        public double ValidationErrorLabelHeight
        {
            get { return (double)GetValue(ValidationErrorLabelHeightProperty); }
            set { SetValue(ValidationErrorLabelHeightProperty, value); }
        }

        public static readonly BindableProperty AutoSelectOnFocusProperty = BindableProperty.Create(
            propertyName: nameof(AutoSelectOnFocus),
            returnType: typeof(bool),
            declaringType: typeof(ExpressionEditControl),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        public bool AutoSelectOnFocus
        {
            get { return (bool)GetValue(AutoSelectOnFocusProperty); }
            set { SetValue(AutoSelectOnFocusProperty, value); }
        }

        public NumericEntry NumericTextEntry
        {
            get 
            {
                // Exposes the XAML entry typed as NumericEntry. It is the same object the color
                // handlers recolor.
                return ExpressionTextEntry;
            }
        }
    }
}
