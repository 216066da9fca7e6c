/*
 * Lists the heating system kinds: none, floor or wall.
 */
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    public enum HeatingSystemType
    {
        None,
        Floor,
        Wall
    }
}
