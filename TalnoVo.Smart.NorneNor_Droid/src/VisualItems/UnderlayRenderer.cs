/*
 * Shows the Xamarin.Forms UnderlayView's image bytes as a bitmap on Android. UnderlayRenderer
 * creates an Underlay view for each element, passing the screen density. Underlay decodes the
 * bytes once when it is constructed, stretches the whole bitmap into the element's converted size
 * on every draw, and releases the bitmap on dispose.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

using TalnoVo.Controls.Droid;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(UnderlayView), typeof(TalnoVo.Smart.NorneNor_Droid.VisualItems.UnderlayRenderer))]

namespace TalnoVo.Smart.NorneNor_Droid.VisualItems
{
    class UnderlayRenderer : ViewRenderer<UnderlayView, Underlay>
    {
        public UnderlayRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UnderlayView> e)
        {
            base.OnElementChanged(e);
            // Nothing is done when the element did not actually change or there is no element to
            // render.
            if (e.OldElement == Element || Element == null)
                return;

            if (e.OldElement != null)
                Control.UnderlayView = e.NewElement;

            // The bitmap is decoded in the Underlay constructor, so each new element's image is
            // decoded when its native view is created.
            SetNativeControl(new Underlay(Context, Element, Resources.DisplayMetrics.Density));
        }
    }

    public class Underlay : View
    {
        private readonly float _pixelDensity;
        /// <summary>
        /// Decoded once from UnderlayImageBytes and reused for every draw until Dispose.
        /// </summary>
        private readonly Bitmap _bmp;

        public UnderlayView UnderlayView { get; set; }

        public Underlay(Context context, UnderlayView aUnderlayView, float aPixelDensity)
            : base(context)
        {
            _pixelDensity = aPixelDensity;
            UnderlayView = aUnderlayView;
            _bmp = BitmapFactory.DecodeByteArray(UnderlayView.UnderlayImageBytes, 0, UnderlayView.UnderlayImageBytes.Length);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var x = GetX();
            var y = GetY();
            var width = DrawHelper.DipToPx(UnderlayView.Width, _pixelDensity);
            var height = DrawHelper.DipToPx(UnderlayView.Height, _pixelDensity);

            // The whole source bitmap is scaled into a destination rectangle with corners (x, y)
            // and (width, height) as absolute coordinates. A null paint uses default drawing
            // settings.
            canvas.DrawBitmap(_bmp, new Rect(0, 0, _bmp.Width, _bmp.Height), new RectF(x, y, width, height), null);
        }

        protected override void Dispose(bool disposing)
        {
            // The bitmap is released before the base dispose runs.
            _bmp?.Dispose();
            base.Dispose(disposing);
        }
    }
}
