/*
 * Base page that asks the subclass for its view model and binds it. For a navigable view model, it
 * also builds the back and next toolbar buttons and passes appearing and disappearing on. Neither
 * constructor binds anything, so a subclass must call CreateAndBindPageViewModel itself, and
 * PageViewModel is null until it does.
 */
using System;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNorBase
{
    /// <summary>
    /// A page bound to its view model. The page's back and next buttons sit in its toolbar, shown
    /// as the view model asks.
    /// </summary>
    public abstract class CustomPageView : ContentPage, IDisposable
    {
        protected CustomPageView()
        {
        }

        /// <summary>
        /// The navigation data is not read here; a subclass takes what it needs from it.
        /// </summary>
        protected CustomPageView(INavigationData aNavigationData)
        {
        }

        protected BaseSmartViewModel PageViewModel { get; private set; }

        private NavigablePageViewModel NavigableViewModel => PageViewModel as NavigablePageViewModel;

        protected void CreateAndBindPageViewModel(int anId = 0, object anAdditionalData = null)
        {
            PageViewModel = CreatePageViewModel(anId, anAdditionalData);
            var navigable = NavigableViewModel;
            if (navigable == null)
            {
                BindingContext = PageViewModel;
                return;
            }

            // Raised only around the BindingContext assignment, so any setter that the initial
            // binding calls sees IsBindingToControls as true.
            navigable.IsBindingToControls = true;
            BindingContext = PageViewModel;
            navigable.IsBindingToControls = false;

            // Cleared first so that binding again does not add a second pair of buttons.
            ToolbarItems.Clear();
            if (navigable.ShowGoBackButton)
            {
                // Each button calls GoToPage, which validates the page before another one is
                // opened.
                ToolbarItems.Add(new ToolbarItem(TextResources.rsPrev, null, () => navigable.GoToPage(NavigationDirection.Back)) { AutomationId = "GoBack" });
            }

            if (navigable.ShowGoNextButton)
            {
                ToolbarItems.Add(new ToolbarItem(TextResources.rsNext, null, () => navigable.GoToPage(NavigationDirection.Forward)) { AutomationId = "GoNext" });
            }
        }

        protected abstract BaseSmartViewModel CreatePageViewModel(int anId, object anAdditionalData);

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigableViewModel?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The view model hears of leaving before the base page handles it, the reverse of the
            // order in OnAppearing.
            NavigableViewModel?.OnDisappearing();
            base.OnDisappearing();
        }

        public virtual void Dispose()
        {
        }
    }
}
