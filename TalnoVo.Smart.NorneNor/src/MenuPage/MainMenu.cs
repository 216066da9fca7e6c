/*
 * Builds and caches the list of menu item view models, and picks a data template for each item
 * when the menu list is shown. MenuItems builds the list on its first read and adds one item for
 * each document from the flavor resource provider. It then returns the same collection until
 * InvalidateMenu clears the cache, so the next read rebuilds it with the current resource texts.
 * MenuItemTemplateSelector gives separators and id-bearing items their own templates and every
 * other item the common one.
 */
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.HtmlViewerPage;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.ResultsPage;
using TalnoVo.Smart.NorneNor.SettingsPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using System.Collections.Generic;
using System.Linq;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    static class MainMenu
    {
        /// <summary>
        /// kolejność ma znaczenie, w związku z tym trzymane jako stała
        /// </summary>
        public enum OrderIndex
        {
            /// <summary>
            /// In ascending order the values place the logo separator (0) first. Then come the
            /// project pages (100 to 300), the separator at 1000, settings and start (1100, 1200),
            /// the second separator (1300), and the HTML documents from 1400 upward. The members
            /// are declared in a different order than their values.
            /// </summary>
            SettingsPageMenuItem = 1100,
            StartPageMenuItem = 1200,
            Separator2MenuItem = 1300,
            HtmlViewerPageMenuItem = 1400,

            GeneralPageMenuItem = 100,
            ProjectPageMenuItem = 200,
            ResultsPageMenuItem = 300,

            SeparatorAfterLogoMenuItem = 0,
            SeparatorMenuItem = 1000
        }

        /// <summary>
        /// Cache behind MenuItems; null means the list is built on the next read.
        /// </summary>
        private static IReadOnlyCollection<IMenuItemViewModel> _menuItems = null;
        public static IReadOnlyCollection<IMenuItemViewModel> MenuItems
        {
            get
            {
                if (_menuItems == null)
                {
                    // The null-conditional calls give null when the provider or the flavor
                    // resource provider is null, and then no document items and no second
                    // separator are added.
                    var htmlDocsNameAndResourceId = ApplicationManagerSingleton.Current.DependencyServiceProvider?.Get<NorneNorBase.DependencyServices.IFlavorResourceProvider>()?.MenuHtmlDocs;
                    var retVal = new List<IMenuItemViewModel>
                    {
                        new SeparatorMenuItemViewModel{OrderIndex = (int)OrderIndex.SeparatorAfterLogoMenuItem},

                        new SeparatorMenuItemViewModel{OrderIndex = (int)OrderIndex.SeparatorMenuItem},
                        new CommonMenuItemViewModel{Title = TextResources.strBtnUstawieniaCaption.ToUpper(), TargetType = typeof(SettingsPageView), OrderIndex = (int)OrderIndex.SettingsPageMenuItem},
                        new CommonMenuItemViewModel{Title = TextResources.MenuStartPage.ToUpper(), TargetType = typeof(StartPageView), OrderIndex = (int)OrderIndex.StartPageMenuItem},

                        new ProjectMenuItemViewModel{Title = TextResources.rsDanogi.ToUpper(), TargetType = typeof(GeneralPageView), OrderIndex = (int)OrderIndex.GeneralPageMenuItem},
                        new ProjectMenuItemViewModel{Title = TextResources.strOpisProjektuProjekt.ToUpper(), TargetType = typeof(ProjectPageView), OrderIndex = (int)OrderIndex.ProjectPageMenuItem},
                        new ProjectMenuItemViewModel{Title = TextResources.ResultModuleTitle.ToUpper(), TargetType = typeof(ResultsPageView), OrderIndex = (int)OrderIndex.ResultsPageMenuItem},

                    };

                    // The second separator is added only when at least one document exists, so an
                    // empty document list adds nothing.
                    if (htmlDocsNameAndResourceId != null && htmlDocsNameAndResourceId.Any())
                    {
                        retVal.Add(new SeparatorMenuItemViewModel { OrderIndex = (int)OrderIndex.Separator2MenuItem });
                        // Each document takes the next value from 1400, so three documents get
                        // 1400, 1401 and 1402 in their given order. Item1 is a resource key whose
                        // localized text becomes both the uppercased menu title and the page
                        // title. Item2 is passed on as HtmlDataName.
                        int index = 0;
                        retVal.AddRange(
                            htmlDocsNameAndResourceId.Select(mi => new HtmlViewerMenuItemViewModel
                            {
                                Title = TextResources.ResourceManager.GetString(mi.Item1, TextResources.Culture).ToUpper(),
                                TargetType = typeof(HtmlViewerView),
                                HtmlDataName = mi.Item2,
                                PageTitle = TextResources.ResourceManager.GetString(mi.Item1, TextResources.Culture),
                                OrderIndex = (int)OrderIndex.HtmlViewerPageMenuItem + index++
                            })
                        );
                    }

                    // Titles are read from resources only here, so the cached list keeps its texts
                    // until InvalidateMenu runs.
                    _menuItems = retVal;
                }

                return _menuItems;
            }
        }

        /// <summary>
        /// Drops the cached list; the next read of MenuItems rebuilds it.
        /// </summary>
        public static void InvalidateMenu()
        {
            _menuItems = null;
        }
    }

    public class MenuItemTemplateSelector : Xamarin.Forms.DataTemplateSelector
    {

        public Xamarin.Forms.DataTemplate CommonMenuItem
        {
            get;
            set;
        }

        public Xamarin.Forms.DataTemplate StoreyMenuItem
        {
            get;
            set;
        }

        public Xamarin.Forms.DataTemplate SeparatorMenuItem
        {
            get;
            set;
        }

        /// <summary>
        /// Id-bearing items get StoreyMenuItem and separators get SeparatorMenuItem. Every other
        /// item gets CommonMenuItem, including the common, project and HTML viewer items that
        /// MainMenu builds.
        /// </summary>
        protected override Xamarin.Forms.DataTemplate OnSelectTemplate(object item, Xamarin.Forms.BindableObject container)
        {
            if (item is WithIdMenuItemViewModel)
            {
                return StoreyMenuItem;
            }

            if (item is SeparatorMenuItemViewModel)
                return SeparatorMenuItem;

            return CommonMenuItem;
        }
    }
}
