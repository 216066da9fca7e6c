using Android.Graphics;

namespace TalnoVo.Controls.Droid
{
    /// <summary>
    /// Paints and unit conversion for the views drawn on a canvas.
    /// </summary>
    public static class DrawHelper
    {
        /// <summary>Density-independent pixels to screen pixels, e.g. 10 dip at density 2 is 20 px.</summary>
        public static float DipToPx(double aDip, float aPixelDensity)
        {
            return (float)(aDip * aPixelDensity);
        }

        public static Paint GetStrokePaint(float aStrokeWidth, Color aColor)
        {
            var paint = new Paint { AntiAlias = true, Color = aColor, StrokeWidth = aStrokeWidth };
            paint.SetStyle(Paint.Style.Stroke);
            return paint;
        }

        public static Paint GetFillPaint(Color aColor)
        {
            var paint = new Paint { AntiAlias = true, Color = aColor };
            paint.SetStyle(Paint.Style.Fill);
            return paint;
        }

        /// <summary>The caller sets the text size.</summary>
        public static Paint GetTextPaint(float aStrokeWidth, Color aColor)
        {
            var paint = new Paint { AntiAlias = true, Color = aColor, StrokeWidth = aStrokeWidth };
            paint.SetStyle(Paint.Style.FillAndStroke);
            return paint;
        }
    }
}
