using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// StoreyImageView UserAction State
    /// </summary>
    public interface IPanningState
    {
        /// <summary>
        /// Called repeatedly while a pan gesture runs, with the world point and the view-space
        /// delta.
        /// </summary>
        void PerformPanning(Point aWorldPosition, Point aViewDeltaDistance);
        /// <summary>
        /// Ends the pan at the given world point.
        /// </summary>
        void EndPanning(Point aWorldPosition);
    }
}
