/*
 * Renders the Xamarin.Forms RoomView on Android as a circle split by a horizontal line, with the
 * room name above the line and "Area AreaUnit" below it. When HasNonZeroArea is true, it adds a
 * box to the right holding the PG count, an icon glyph and the pipe spacing. RoomRenderer creates
 * the Room view with the screen density. It redraws it when IsResultUpToDate changes, which
 * switches the count and spacing texts between the stroke colour and gray. The icon font is loaded
 * once and shared by every Room.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Views;

using TalnoVo.Controls.Droid;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RoomView), typeof(TalnoVo.Smart.NorneNor_Droid.VisualItems.RoomRenderer))]

namespace TalnoVo.Smart.NorneNor_Droid.VisualItems
{
    public class Room : View
    {
        private readonly float _pixelDensity;

        public RoomView RoomView { get; set; }

        public Room(Context context, RoomView aRoomView, float aPixelDensity)
            : base(context)
        {
            _pixelDensity = aPixelDensity;
            RoomView = aRoomView;
        }

        /// <summary>
        /// Shared by all Room instances; filled lazily by GetISSmartFont on the first draw that
        /// reaches the register section.
        /// </summary>
        private static Typeface _isSmartFont;

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var strokeWidth = DrawHelper.DipToPx(RoomView.StrokeWidth, _pixelDensity);
            // The radius switches to RadiusSelected while IsSelected and is shrunk by two stroke
            // widths. If the radius converts to 80px and the stroke to 4px, radiusPixel is 72.
            var radiusPixel = DrawHelper.DipToPx(RoomView.IsSelected ? RoomView.RadiusSelected : RoomView.Radius, _pixelDensity) - 2 * strokeWidth;
            var strokePaint = DrawHelper.GetStrokePaint(strokeWidth, RoomView.StrokeColor.ToAndroid());

            // The centre comes from half the element's Width and Height, measured from the canvas
            // origin rather than from GetX/GetY as in Manifold.
            var xCenter = DrawHelper.DipToPx(RoomView.Width / 2, _pixelDensity);
            var yCenter = DrawHelper.DipToPx(RoomView.Height / 2, _pixelDensity);

            var fillPaint = DrawHelper.GetFillPaint(RoomView.FillColor.ToAndroid());
            // Fill is drawn before the stroke so the outline stays visible on top.
            canvas.DrawCircle(xCenter, yCenter, radiusPixel, fillPaint);
            canvas.DrawCircle(xCenter, yCenter, radiusPixel, strokePaint);
            canvas.DrawLine(xCenter - radiusPixel, yCenter, xCenter + radiusPixel, yCenter, strokePaint);

            //Draw room name
            Paint textPaint = DrawHelper.GetTextPaint(strokeWidth / 4f, RoomView.StrokeColor.ToAndroid());
            // The name is sized at half the radius and its baseline sits a third of the radius
            // above the centre line; with radiusPixel 72 that is size 36, baseline 24px above.
            textPaint.TextSize = radiusPixel * 0.5f;
            float measuredTextWidth = textPaint.MeasureText(RoomView.Name);
            canvas.DrawText(RoomView.Name, xCenter - measuredTextWidth / 2, yCenter - radiusPixel / 3, textPaint);

            //draw room area
            var roomArea = $"{RoomView.Area} {RoomView.AreaUnit}";
            Paint textPaintArea = DrawHelper.GetTextPaint(strokeWidth / 8f, RoomView.StrokeColor.ToAndroid());
            textPaintArea.TextSize = radiusPixel * 0.35f;
            float measuredTextWidthArea = textPaintArea.MeasureText(roomArea);
            // The area baseline sits half a radius plus one stroke width below the centre, keeping
            // it clear of the dividing line.
            var yAreaBaseLine = yCenter + radiusPixel / 2 + strokeWidth;
            canvas.DrawText(roomArea, xCenter - measuredTextWidthArea / 2, yAreaBaseLine, textPaintArea);

            //Draw register
            if (RoomView.HasNonZeroArea)
            {
                var widthRectF = radiusPixel * 0.15f;
                var widthText = radiusPixel * 0.10f;
                var heightRectF = radiusPixel * 1.0f;
                var heightRectFWithEars = radiusPixel * 1.5f;

                // The box starts 0.15r right of the circle's edge, is 1.5r wide and r tall,
                // centred vertically. With r = 72 it spans xCenter+82.8 to xCenter+190.8 and
                // yCenter-36 to yCenter+36.
                RectF boxRect = new RectF(xCenter + radiusPixel + widthRectF,
                    yCenter - heightRectF / 2,
                    xCenter + radiusPixel + widthRectF + heightRectFWithEars,
                    yCenter + heightRectF / 2);

                canvas.DrawRect(boxRect, fillPaint);
                canvas.DrawRect(boxRect, strokePaint);

                var xLeft = boxRect.Left;
                // Horizontal anchor for the icon, at 45% of the box width from its left edge.
                var xCenterR = boxRect.Left + heightRectFWithEars * 0.45f;
                var xRight = boxRect.Right;

                // Q register
                string pgCount = RoomView.PGCount;
                
                // Only the exact string "0" suppresses the count; any other value, including an
                // empty string, is drawn.
                if (pgCount != "0")
                {
                    // Gray marks a result that is not up to date; OnElementPropertyChanged
                    // triggers the redraw that switches it back.
                    Paint textPaintQ = DrawHelper.GetTextPaint(strokeWidth / 8f, RoomView.IsResultUpToDate ? RoomView.StrokeColor.ToAndroid() : Color.Gray);
                    textPaintQ.TextSize = radiusPixel * 0.3f;
                    canvas.DrawText(pgCount, xLeft + widthText, yCenter + textPaintQ.TextSize / 2, textPaintQ);
                }

                // F register
                var fIcon = RoomView.Icon;
                Paint textPaintF = DrawHelper.GetTextPaint(strokeWidth / 8f, RoomView.StrokeColor.ToAndroid());
                textPaintF.SetTypeface(GetISSmartFont(this.Context));
                textPaintF.TextSize = radiusPixel * 0.8f;
                float measuredFIconWidth = textPaintF.MeasureText(fIcon);
                // The icon is centred on xCenterR, and its baseline sits a third of the text size
                // below the centre.
                canvas.DrawText(fIcon, xCenterR - measuredFIconWidth / 2, yCenter + textPaintF.TextSize / 3, textPaintF);

                // P register
                var pipeSpacing = RoomView.PipeSpacing;
                Paint textPaintP = DrawHelper.GetTextPaint(strokeWidth / 8f, RoomView.IsResultUpToDate ? RoomView.StrokeColor.ToAndroid() : Color.Gray);
                textPaintP.TextSize = radiusPixel * 0.3f;
                float measuredPWidth = textPaintP.MeasureText(pipeSpacing);
                // The pipe spacing is right-aligned so its text ends exactly at the box's right
                // edge.
                canvas.DrawText(pipeSpacing, xRight - measuredPWidth, yCenter + textPaintP.TextSize / 2, textPaintP);
            }
        }

        private static Typeface GetISSmartFont(Context aContext)
        {
            // The first call loads the font from the app assets and stores it; later calls return
            // the stored Typeface.
            return _isSmartFont ?? (_isSmartFont = Typeface.CreateFromAsset(aContext.Assets, "ISSmartFont-normal.otf"));
        }
    }

    public class RoomRenderer : ViewRenderer<RoomView, Room>
    {
        public RoomRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RoomView> e)
        {
            base.OnElementChanged(e);
            // Nothing is done when the element did not actually change or there is no element to
            // render.
            if (e.OldElement == Element || Element == null)
                return;

            // On an element swap the existing control is first pointed at the new element, and
            // then a fresh Room replaces it anyway.
            if (e.OldElement != null)
                Control.RoomView = e.NewElement;

            SetNativeControl(new Room(Context, Element, Resources.DisplayMetrics.Density));
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only this property forces a redraw, because it decides gray versus stroke colour for
            // the register texts; other property changes are not handled here.
            if (e.PropertyName == "IsResultUpToDate")
            {
                Control.Invalidate();
            }
        }
    }
}
