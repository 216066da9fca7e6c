/*
 * Computes the vertices of a vertical zigzag polyline, centred on a given x, for drawing a heat
 * radiation line.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    public static class VisualItemsDrawHelper
    {
        public static List<Point> CreateSingleHeatRadiationLine(float aStartMiddlePointX,
            float aStartMiddlePointY,
            float aWidth,
            float aHeight,
            float aSingleZigZagHeight)
        {
            // Startpoint in the middle of the zigzag (otherwise it wouldn't be properly aligned)
            var middlePointX = aStartMiddlePointX + (aWidth / 2);
            var middlePointY = aStartMiddlePointY;

            var endMiddlePointY = middlePointY + aHeight;
            var isLeft = true;

            var drawPointsMiddle = new List<Point>
                {new Point(middlePointX, middlePointY)};

            // Each step swings a full aWidth left, then right, and drops by aSingleZigZagHeight
            // until the end y is reached or passed, so the last point may overshoot. Example:
            // start (0, 0), width 10, height 20 and step 5 give (5,0), (-5,5), (5,10), (-5,15),
            // (5,20).
            while (middlePointY < endMiddlePointY)
            {
                // Middle points
                var nextPointX = isLeft ? middlePointX - aWidth : middlePointX + aWidth;
                var nextPointY = middlePointY + aSingleZigZagHeight;

                drawPointsMiddle.Add(new Point(nextPointX, nextPointY));

                middlePointY = nextPointY;
                isLeft = !isLeft;
                middlePointX = nextPointX;
            }

            return drawPointsMiddle;
        }
    }
}
