using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TalnoVo.Controls;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Lang.Resources;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNorBase
{
    /// <summary>
    /// A page's view model: its own unit of work on the open project, the pages before and after
    /// it, and validation before leaving it.
    /// </summary>
    public abstract class NavigablePageViewModel : BaseSmartViewModel
    {
        protected NavigablePageViewModel(ApplicationManager anApplicationManager)
            : base(anApplicationManager, new UnitOfWorkForSmart(anApplicationManager.SQLiteHandler, anApplicationManager.ObjectIdProvider, anApplicationManager.ProjectID))
        {
        }

        /// <summary>The page that the back button opens; null stays on this page.</summary>
        protected abstract INavigationData GetBackPage();

        /// <summary>The page that the next button opens; null stays on this page.</summary>
        protected abstract INavigationData GetNextPage();

        public virtual bool ShowGoNextButton => true;

        public virtual bool ShowGoBackButton => true;

        public virtual bool IsStartPage => false;

        public virtual bool ValidatePage(NavigationDirection aNavigationDirection, Type aTargetType) => true;

        public override void SavePageData()
        {
            DataSource.Save();
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        protected void GoToPrevPage()
        {
            var backPage = GetBackPage();
            if (backPage != null)
            {
                ApplicationManager.Menu.OpenPage(backPage);
            }
        }

        /// <summary>The back and next buttons: the page is validated before it is left.</summary>
        internal void GoToPage(NavigationDirection aNavigationDirection)
        {
            var page = aNavigationDirection == NavigationDirection.Back ? GetBackPage() : GetNextPage();
            if (page != null && ValidatePage(aNavigationDirection, page.TargetType))
            {
                ApplicationManager.Menu.OpenPage(page);
            }
        }

        protected void OnDataPropertyChanged([CallerMemberName] string aPropertyName = null)
        {
            OnPropertyChanged(aPropertyName);
        }

        protected bool IsDataReloading { get; set; }

        /// <summary>True while the page binds this view model to its controls.</summary>
        protected internal bool IsBindingToControls { get; internal set; }

        protected bool CheckEntriesAreValid(params EntryViewModel[] anEntries) => anEntries.All(e => e == null || e.IsValid);

        protected bool CheckExpressionsAreValid(params IExpressionViewModel[] anExpressions) => anExpressions.All(e => e == null || e.IsValid);

        /// <summary>
        /// An expression editor with its validation message; the dependent expression's editor
        /// re-reads its value after each change of this one.
        /// </summary>
        protected IExpressionViewModel CreateExpressionViewModel(
            IExpressionSimple anExpression,
            bool anIsUnitVisible = false,
            bool anIsPencilAutoVisible = true,
            bool anIsPencilAutoPlaceVisible = true,
            bool anUseSpecialTextForAuto = false,
            string aSpecialTextForAuto = null,
            Func<double, bool> aValidationRule = null,
            string aValidationErrorMessage = null,
            IExpressionViewModel aDependentExpression = null,
            bool showInCelsius = false)
        {
            var expression = ExpressionViewModel.CreateExpressionViewModel(
                anExpression,
                anIsUnitVisible || showInCelsius,
                anIsPencilAutoVisible,
                anIsPencilAutoPlaceVisible,
                anUseSpecialTextForAuto,
                aSpecialTextForAuto,
                aValidationRule);
            expression.ValidationErrorMessage = aValidationErrorMessage;
            if (aDependentExpression is IPropertyChangedForcable dependent)
            {
                expression.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(IExpressionViewModel.Value))
                    {
                        dependent.ForceValuePropertyChanged();
                    }
                };
            }

            return expression;
        }

        /// <summary>
        /// Calls the server's API; never throws and never returns null: a failure gives a result
        /// whose ResultInfo.ExceptionMessage says why.
        /// </summary>
        protected async Task<TResult> PerformCommunicationAndCheckStatus<TRequest, TResult>(string anApiName, TRequest aRequest)
            where TResult : IMobileAppResult, new()
        {
            try
            {
                var networkConnection = ApplicationManager.DependencyServiceProvider?.Get<INetworkConnection>();
                networkConnection?.CheckNetworkConnection();
                if (networkConnection?.IsConnected == false)
                {
                    return Failed<TResult>(TextResources.NoInternetConnection);
                }

                var result = await MobileServiceReference.MobileService.InvokeApiAsync<TRequest, TResult>(anApiName, aRequest).ConfigureAwait(false);
                if (result?.ResultInfo != null)
                {
                    // The menu's footer shows the release of the server that answered last.
                    Device.BeginInvokeOnMainThread(() => ApplicationManager.DebugSettingsValue.ServerPublicationRelease = result.ResultInfo.PublicationRelease);
                }

                return result == null ? Failed<TResult>(TextResources.strKERES_INTERNAL_ERROR) : result;
            }
            catch (Exception e)
            {
                return Failed<TResult>(ApplicationManager.DebugSettingsValue.ShowOriginalException ? e.ToString() : TextResources.ServerConnectionError);
            }
        }

        private static TResult Failed<TResult>(string aMessage) where TResult : IMobileAppResult, new()
        {
            return new TResult { ResultInfo = new MobileAppCalcResultInfo { ExceptionMessage = aMessage } };
        }
    }
}
