using TalnoVo.Smart.Lang.Resources;

// ReSharper disable once CheckNamespace

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// Kind of StoreyImageView Actions
    /// </summary>
    internal enum UserActionKind
    {
        /// <summary>
        /// Gesture currently in progress on the storey image; None means idle.
        /// </summary>
        None,
        Moving,
        Scaling,
        Editing,
    }
}
