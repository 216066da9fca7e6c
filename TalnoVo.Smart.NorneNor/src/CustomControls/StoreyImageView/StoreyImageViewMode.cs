using TalnoVo.Smart.Lang.Resources;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// StoreyImageView Functionality Availability
    /// </summary>
    public enum StoreyImageViewMode
    {
        /// <summary>
        /// Edit allows changing the plan; View only shows it.
        /// </summary>
        Edit,
        View
    }
}
