using TalnoVo.Smart.Lang.Resources;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// StoreyImageView Tools
    /// </summary>
    public enum StoreyImageViewTool
    {
        /// <summary>
        /// Tool selected on the storey image; None means no tool is active.
        /// </summary>
        None,
        Edit,
        Room,
        Manifold,
        Delete,
    }
}
