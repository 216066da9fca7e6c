/*
 * Renders the Xamarin.Forms ManifoldView on Android as two stacked rectangles (an upper and a
 * lower beam, each with its own fill and stroke colours) and the element's Name. ManifoldRenderer
 * is registered through ExportRenderer for ManifoldView. It wraps each element in a Manifold view
 * and passes the screen density, so OnDraw can convert the element's sizes with
 * DrawHelper.DipToPx. OnDraw reads every size, colour and text from the element on each draw and
 * keeps nothing between draws.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;


using TalnoVo.Controls.Droid;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ManifoldView), typeof(TalnoVo.Smart.NorneNor_Droid.VisualItems.ManifoldRenderer))]

namespace TalnoVo.Smart.NorneNor_Droid.VisualItems
{
    public class Manifold : View
    {
        /// <summary>
        /// Screen density captured at construction; every size read from ManifoldView goes through
        /// DipToPx with this value.
        /// </summary>
        private readonly float _pixelDensity;

        public ManifoldView ManifoldView { get; set; }

        public Manifold(Context context, ManifoldView aManifoldView, float aPixelDensity)
            : base(context)
        {
            _pixelDensity = aPixelDensity;
            ManifoldView = aManifoldView;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Drawing is offset by the view's own X/Y position, and the centre is derived from
            // that origin plus half the converted size.
            var x = GetX();
            var y = GetY();
            var strokeWidth = DrawHelper.DipToPx(ManifoldView.StrokeWidth, _pixelDensity);
            var width = DrawHelper.DipToPx(ManifoldView.Width, _pixelDensity);
            var height = DrawHelper.DipToPx(ManifoldView.Height, _pixelDensity);
            var heightNoLabel = DrawHelper.DipToPx(ManifoldView.HeightWithoutLabel, _pixelDensity);

            var xCenter = x + width / 2;
            var yCenter = y + height / 2;

            var strokePaintUpper = DrawHelper.GetStrokePaint(strokeWidth, ManifoldView.UpperBeamStrokeColor.ToAndroid());
            var fillPaintUpper = DrawHelper.GetFillPaint(ManifoldView.UpperBeamFillColor.ToAndroid());

            var strokePaintLower = DrawHelper.GetStrokePaint(strokeWidth, ManifoldView.LowerBeamStrokeColor.ToAndroid());
            var fillPaintLower = DrawHelper.GetFillPaint(ManifoldView.LowerBeamFillColor.ToAndroid());

            // Insetting by half the stroke width keeps each stroke inside the band of height
            // heightNoLabel. With width 100px and stroke 4px, the rectangles run from x+2 to x+98.
            float left = xCenter - width / 2 + strokeWidth / 2;
            float top = yCenter - heightNoLabel / 2 + strokeWidth / 2;

            // The bottom edge comes out at yCenter - strokeWidth/2. The lower beam starts at
            // yCenter + strokeWidth/2, so one stroke width of space separates the beams.
            RectF upperRect = new RectF(left, top, left + width - strokeWidth, top + (heightNoLabel / 2) - strokeWidth);
            canvas.DrawRect(upperRect, fillPaintUpper); // fill upper rectangle
            canvas.DrawRect(upperRect, strokePaintUpper); // draw stroke around upper rectangle

            left = xCenter - width / 2 + strokeWidth / 2;
            top = yCenter + strokeWidth / 2;

            RectF lowerRect = new RectF(left, top, left + width - strokeWidth, top + (heightNoLabel / 2) - strokeWidth);
            canvas.DrawRect(lowerRect, fillPaintLower); // fill lower rectangle
            canvas.DrawRect(lowerRect, strokePaintLower); // draw stroke around lower rectangle

            // At this point top holds the lower beam's top (yCenter + strokeWidth/2), so the text
            // size equals height/2 + strokeWidth/2. For height 60px and stroke 4px, that is 32px,
            // with the baseline at yCenter - 2, the upper beam's bottom edge.
            Paint textPaint = DrawHelper.GetTextPaint(strokeWidth / 4f, ManifoldView.UpperBeamStrokeColor.ToAndroid());
            textPaint.TextSize = (top - y);
            float measuredTextWidth = textPaint.MeasureText(ManifoldView.Name);
            canvas.DrawText(ManifoldView.Name, xCenter - measuredTextWidth / 2, top - strokeWidth, textPaint);
        }

    }

    class ManifoldRenderer : ViewRenderer<ManifoldView, Manifold>
    {
        public ManifoldRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ManifoldView> e)
        {
            base.OnElementChanged(e);
            // Nothing is done when the element did not actually change or there is no element to
            // render.
            if (e.OldElement == Element || Element == null)
                return;

            // On an element swap the existing control is first pointed at the new element, and
            // then a fresh Manifold replaces it anyway.
            if (e.OldElement != null)
                Control.ManifoldView = e.NewElement;

            SetNativeControl(new Manifold(Context, Element, Resources.DisplayMetrics.Density));
        }

    }
}
