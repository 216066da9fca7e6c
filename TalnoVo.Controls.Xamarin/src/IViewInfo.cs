/*
 * Describes a viewport's anchor, size and scale as read-only values, letting callers change only
 * its X and Y translation.
 */
namespace TalnoVo.Controls
{
    public interface IViewInfo
    {
        double AnchorX { get; }
        double AnchorY { get; }
        double ViewportWidth { get; }
        double ViewportHeight { get; }
        double ViewportScale { get; }
        double ViewportTranslationX { get; set; }
        double ViewportTranslationY { get; set; }
    }
}
