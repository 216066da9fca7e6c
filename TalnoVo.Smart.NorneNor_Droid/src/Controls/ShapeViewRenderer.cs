/*
 * Renders a Forms ShapeView on Android. The renderer builds one Shape view per element, passing
 * the display density, and redraws it on every property change. In each OnDraw, Shape reads the
 * element's size, colours, stroke width and shape type afresh, converts them from dip to pixels,
 * and paints the fill and then the stroke.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Views;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TalnoVo.Controls.ShapeView), typeof(TalnoVo.Controls.Droid.ShapeViewRenderer))]

namespace TalnoVo.Controls.Droid
{
    /// <summary>
    /// Draws a ShapeView over its whole box: a box, a circle, or a trapeze whose upper base is
    /// shortened by BaseUpperShiftPercentage of the width, on the left for a negative share and on
    /// the right for a positive one. A default colour is not drawn.
    /// </summary>
    public class Shape : View
    {
        private readonly float _pixelDensity;

        public ShapeView ShapeView { get; set; }

        public Shape(Context context, ShapeView aShapeView, float aPixelDensity)
            : base(context)
        {
            _pixelDensity = aPixelDensity;
            ShapeView = aShapeView;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // E.g. 50 dip at density 2 gives 100 px.
            var strokeWidth = DrawHelper.DipToPx(ShapeView.StrokeWidth, _pixelDensity);
            var width = DrawHelper.DipToPx(ShapeView.Width, _pixelDensity);
            var height = DrawHelper.DipToPx(ShapeView.Height, _pixelDensity);
            // Fill comes before stroke so the outline lies over the fill's edge; a default colour,
            // or a stroke width of zero or less, leaves a null slot that is skipped below.
            var paints = new[]
            {
                ShapeView.Color.IsDefault ? null : DrawHelper.GetFillPaint(ShapeView.Color.ToAndroid()),
                ShapeView.StrokeColor.IsDefault || strokeWidth <= 0 ? null : DrawHelper.GetStrokePaint(strokeWidth, ShapeView.StrokeColor.ToAndroid())
            };

            // The stroke is kept inside the box.
            var inset = strokeWidth / 2;
            foreach (var paint in paints)
            {
                if (paint == null)
                {
                    continue;
                }

                switch (ShapeView.ShapeType)
                {
                    case ShapeType.Circle:
                        // E.g. a 100×60 px box with a 4 px stroke gives centre (50, 30) and radius
                        // 28, so the outline stays inside the smaller side.
                        canvas.DrawCircle(width / 2, height / 2, System.Math.Min(width, height) / 2 - inset, paint);
                        break;
                    case ShapeType.VerticalTrapeze:
                        // E.g. width 100 and -20 % give a shift of -20, so the upper-left corner
                        // moves in to x 20 while the upper right stays at width minus inset; +20 %
                        // instead moves the upper right to x 80.
                        var shift = width * ShapeView.BaseUpperShiftPercentage / 100;
                        var path = new Path();
                        path.MoveTo(inset, height - inset);
                        path.LineTo(System.Math.Max(inset, -shift), inset);
                        path.LineTo(System.Math.Min(width - inset, width - shift), inset);
                        path.LineTo(width - inset, height - inset);
                        path.Close();
                        canvas.DrawPath(path, paint);
                        break;
                    default:
                        canvas.DrawRect(new RectF(inset, inset, width - inset, height - inset), paint);
                        break;
                }
            }
        }
    }

    public class ShapeViewRenderer : ViewRenderer<ShapeView, Shape>
    {
        public ShapeViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ShapeView> e)
        {
            base.OnElementChanged(e);
            // Nothing to build when the element is unchanged or the renderer has lost its element.
            if (e.OldElement == Element || Element == null)
                return;

            SetNativeControl(new Shape(Context, Element, Resources.DisplayMetrics.Density));
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Control is null until OnElementChanged has set it.
            Control?.Invalidate();
        }
    }
}
