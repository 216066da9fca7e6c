/*
 * Holds the current panning state, which callers may read or replace.
 */
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    internal interface IPanningStateContext
    {
        IPanningState PanningState { get; set; }
    }
}
