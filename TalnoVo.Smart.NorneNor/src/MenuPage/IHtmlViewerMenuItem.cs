/*
 * Menu item that also names HTML data and a page title.
 */
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    public interface IHtmlViewerMenuItem: IMenuItemViewModel
    {
        string HtmlDataName { get; }
        string PageTitle { get; }
    }
}
