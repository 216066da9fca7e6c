/*
 * Holds the settings of a drawn shape as bindable properties. No drawing happens in this class:
 * each setting is only stored and read through GetValue and SetValue, so bindings and styles can
 * set it.
 */
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    /// <summary>
    /// A drawn shape (see <see cref="ShapeType"/>) filled with Color and outlined with StrokeColor.
    /// BaseUpperShiftPercentage shifts the upper base of a trapeze by that share of the width.
    /// </summary>
    public class ShapeView : View
    {
        /// <summary>
        /// Without a binding or setter, the shape is a box.
        /// </summary>
        public static readonly BindableProperty ShapeTypeProperty =
            BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(ShapeView), ShapeType.Box);

        /// <summary>
        /// Color.Default for both fill and stroke until one is set.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShapeView), Color.Default);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ShapeView), Color.Default);

        /// <summary>
        /// The default is 1f and not 1 because the getter unboxes the stored value to float, and
        /// unboxing a boxed int to float fails.
        /// </summary>
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(ShapeView), 1f);

        /// <summary>
        /// The default 0f leaves the upper base unshifted.
        /// </summary>
        public static readonly BindableProperty BaseUpperShiftPercentageProperty =
            BindableProperty.Create(nameof(BaseUpperShiftPercentage), typeof(float), typeof(ShapeView), 0f);

        public ShapeType ShapeType
        {
            get => (ShapeType)GetValue(ShapeTypeProperty);
            // SetValue raises the property change only when the value differs from the one stored.
            set => SetValue(ShapeTypeProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public float BaseUpperShiftPercentage
        {
            get => (float)GetValue(BaseUpperShiftPercentageProperty);
            set => SetValue(BaseUpperShiftPercentageProperty, value);
        }
    }
}
