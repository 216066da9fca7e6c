/*
 * Converts points between view coordinates and a world space whose origin is the view centre and
 * whose Y axis points up. The conversions use an IViewInfo's size, anchor, scale and translation.
 * Scaling is about the anchor point, placed at AnchorX and AnchorY fractions of the viewport.
 * ToViewPoint flips Y about the centre, scales about the anchor and then translates; ToWorldPoint
 * undoes those steps in reverse order. GetBoundingBox gives the axis-aligned extent and centre of
 * a set of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    /// <summary>
    /// Holds the minimum corner, maximum corner and centre, each fixed by the constructor.
    /// </summary>
    public class BoundingBox
    {
        public Point Min { get; private set; }
        public Point Max { get; private set; }
        public Point Center { get; private set; }

        public BoundingBox(Point aMin, Point aMax, Point aCenter)
        {
            Min = aMin;
            Max = aMax;
            Center = aCenter;
        }
    }

    public static class ViewHelper
    {
        public static Point GetAnchorPointInViewCoordinates(this IViewInfo aViewInfo)
        {
            return GetAnchorPointInViewCoordinates(
                aViewInfo.ViewportWidth,
                aViewInfo.ViewportHeight,
                aViewInfo.AnchorX,
                aViewInfo.AnchorY);
        }

        /// <summary>
        /// Turns fractional anchors into a position: a 200 by 100 view with anchors 0.5 and 0.5
        /// gives (100, 50).
        /// </summary>
        public static Point GetAnchorPointInViewCoordinates(
            double aWidth,
            double aHeight,
            double anAnchorX,
            double anAnchorY)
        {
            return new Point(
                aWidth * anAnchorX,
                aHeight * anAnchorY);
        }

        /// <summary>
        /// Scales the offset from the centre, not the point itself: (110, 45) scaled by 2 about
        /// (100, 50) becomes (120, 40).
        /// </summary>
        public static Point ToScaledPointInViewCoordinates(
            this Point aPoint,
            double aScale,
            Point aScaleCentre)
        {
            var d = aPoint.Offset(-aScaleCentre.X, -aScaleCentre.Y);
            var scaled = new Point(d.X * aScale, d.Y * aScale);
            return scaled.Offset(aScaleCentre.X, aScaleCentre.Y);
        }

        /// <summary>
        /// The world origin sits at the view centre, for example (100, 50) in a 200 by 100 view.
        /// </summary>
        public static Point GetWorldOriginInViewCoordinates(double aWidth, double aHeight)
        {
            return new Point(aWidth / 2.0, aHeight / 2.0);
        }

        public static Point ToWorldPoint(this IViewInfo aViewInfo, Point aViewPoint)
        {
            return ToWorldPoint(
                aViewPoint,
                aViewInfo.AnchorX,
                aViewInfo.AnchorY,
                aViewInfo.ViewportWidth,
                aViewInfo.ViewportHeight,
                aViewInfo.ViewportScale,
                aViewInfo.ViewportTranslationX,
                aViewInfo.ViewportTranslationY);
        }

        /// <summary>
        /// Reverses ToViewPoint. With a 200 by 100 view, anchors 0.5 and no translation, view point
        /// (120, 40) at scale 2 is scaled by 0.5 about (100, 50) to (110, 45). The centre is then
        /// subtracted and Y flipped, giving world (10, 5).
        /// </summary>
        private static Point ToWorldPoint(
            this Point aViewPoint,
            double anAnchorX,
            double anAnchorY,
            double aViewWidth,
            double aViewHeight,
            double aScale,
            double aTranslationX,
            double aTranslationY)
        {
            var lAnchorPointInViewCoordinates = GetAnchorPointInViewCoordinates(
                aViewWidth,
                aViewHeight,
                anAnchorX,
                anAnchorY);

            var lScaledViewPoint = new Point(aViewPoint.X - aTranslationX, aViewPoint.Y - aTranslationY).ToScaledPointInViewCoordinates(1.0 / aScale, lAnchorPointInViewCoordinates);
            var lWorldViewPoint = GetWorldOriginInViewCoordinates(aViewWidth, aViewHeight);
            // Negating Y turns the downward view axis into the upward world axis.
            return new Point((lScaledViewPoint.X - lWorldViewPoint.X), -1.0 * (lScaledViewPoint.Y - lWorldViewPoint.Y));
        }

        public static Point ToViewPoint(this IViewInfo aViewInfo, Point aWorldPoint)
        {
            return ToViewPoint(
                aWorldPoint,
                aViewInfo.AnchorX,
                aViewInfo.AnchorY,
                aViewInfo.ViewportWidth,
                aViewInfo.ViewportHeight,
                aViewInfo.ViewportScale,
                aViewInfo.ViewportTranslationX,
                aViewInfo.ViewportTranslationY);
        }

        /// <summary>
        /// World (10, 5) in a 200 by 100 view becomes (110, 45) after the shift and Y flip. Scale 2
        /// about anchor (100, 50) then gives (120, 40), and the translation is added last.
        /// </summary>
        private static Point ToViewPoint(
            this Point aWorldPoint,
            double anAnchorX,
            double anAnchorY,
            double aViewWidth,
            double aViewHeight,
            double aScale,
            double aTranslationX,
            double aTranslationY)
        {
            var lViewOrigin = new Point(aViewWidth / 2.0, aViewHeight / 2.0);
            var lScaledWorldPoint = new Point(aWorldPoint.X + lViewOrigin.X, -1.0 * (aWorldPoint.Y - lViewOrigin.Y))
                .ToScaledPointInViewCoordinates(
                    aScale,
                    GetAnchorPointInViewCoordinates(aViewWidth, aViewHeight, anAnchorX, anAnchorY));

            return lScaledWorldPoint.Offset(aTranslationX, aTranslationY);
        }

        /// <summary>
        /// Lengths only scale and ignore anchor and translation: 10 world units at scale 2 are 20
        /// view units, and ViewToWorldUnits divides back.
        /// </summary>
        public static double WorldToViewUnits(double aWorldLength, double aScale)
        {
            return aWorldLength * aScale;
        }

        public static double ViewToWorldUnits(double aViewLength, double aScale)
        {
            return aViewLength / aScale;
        }

        /// <summary>
        /// Returns null for a null or empty input. A single point gives a zero-size box whose
        /// corners and centre are that point.
        /// </summary>
        public static BoundingBox GetBoundingBox(params Point[] aPoints)
        {
            if (aPoints == null)
            {
                return null;
            }

            if (aPoints.Length > 0)
            {
                double minX = aPoints[0].X;
                double minY = aPoints[0].Y;
                double maxX = aPoints[0].X;
                double maxY = aPoints[0].Y;

                for (var i = 1; i < aPoints.Length; i++)
                {
                    minX = Math.Min(minX, aPoints[i].X);
                    minY = Math.Min(minY, aPoints[i].Y);
                    maxX = Math.Max(maxX, aPoints[i].X);
                    maxY = Math.Max(maxY, aPoints[i].Y);
                }

                return new BoundingBox(
                    new Point(minX, minY),
                    new Point(maxX, maxY),
                    new Point((minX + maxX) / 2.0, (minY + maxY) / 2.0));
            }

            return null;
        }

        /// <summary>
        /// A null collection becomes a null array through ?., so this overload also returns null.
        /// </summary>
        public static BoundingBox GetBoundingBox(IReadOnlyCollection<Point> aPoints)
        {
            return GetBoundingBox(aPoints?.ToArray());
        }
    }
}
