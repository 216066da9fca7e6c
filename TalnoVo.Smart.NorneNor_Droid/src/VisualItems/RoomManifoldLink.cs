/*
 * Renders a RoomManifoldLinkView on Android as one straight line across its box. The renderer
 * makes a RoomManifoldLink for each new element and passes it the display density. On every draw,
 * the view reads stroke width, size, colour and diagonal from that element and converts dip to
 * pixels. Only a change of IsReverseDiagonal makes the renderer ask for a redraw.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Views;

using TalnoVo.Controls.Droid;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RoomManifoldLinkView), typeof(TalnoVo.Smart.NorneNor_Droid.VisualItems.RoomManifoldLinkRenderer))]

namespace TalnoVo.Smart.NorneNor_Droid.VisualItems
{
    /// <summary>
    /// Draws the link between a room and its manifold along the diagonal of the view's box, from
    /// top left to bottom right, or from bottom left to top right when IsReverseDiagonal is set.
    /// </summary>
    public class RoomManifoldLink : View
    {
        private readonly float _pixelDensity;

        public RoomManifoldLinkView RoomManifoldLinkView { get; set; }

        public RoomManifoldLink(Context context, RoomManifoldLinkView aRoomManifoldLinkView, float aPixelDensity)
            : base(context)
        {
            _pixelDensity = aPixelDensity;
            RoomManifoldLinkView = aRoomManifoldLinkView;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The element's size and stroke are in dip; at density 2, a 50 x 30 box gives a line
            // from 0,0 to 100,60 px.
            var strokeWidth = DrawHelper.DipToPx(RoomManifoldLinkView.StrokeWidth, _pixelDensity);
            var width = DrawHelper.DipToPx(RoomManifoldLinkView.Width, _pixelDensity);
            var height = DrawHelper.DipToPx(RoomManifoldLinkView.Height, _pixelDensity);
            var strokePaint = DrawHelper.GetStrokePaint(strokeWidth, RoomManifoldLinkView.StrokeColor.ToAndroid());

            if (RoomManifoldLinkView.IsReverseDiagonal)
                canvas.DrawLine(0, height, width, 0, strokePaint);
            else
                canvas.DrawLine(0, 0, width, height, strokePaint);
        }
    }

    class RoomManifoldLinkRenderer : ViewRenderer<RoomManifoldLinkView, RoomManifoldLink>
    {
        public RoomManifoldLinkRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RoomManifoldLinkView> e)
        {
            base.OnElementChanged(e);
            // Returns when the element is unchanged or removed, so a null element never gets a
            // native view.
            if (e.OldElement == Element || Element == null)
                return;

            // The density is read once here and kept by the native view for every later draw.
            SetNativeControl(new RoomManifoldLink(Context, Element, Resources.DisplayMetrics.Density));
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Redraws when a moved room or manifold turns the link to the other diagonal.
            if (e.PropertyName == nameof(RoomManifoldLinkView.IsReverseDiagonal))
            {
                // Changes of colour, stroke width or size do not invalidate here.
                Control.Invalidate();
            }
        }
    }
}
