
/*
 * Menu item that also exposes an integer Id.
 */
namespace TalnoVo.Smart.NorneNor.MenuPage
{
    public interface IWithIdMenuItem : IMenuItemViewModel
    {
        int Id { get;}
    }
}
