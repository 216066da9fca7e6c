/*
 * Base of the project view models. It keeps the application manager, the unit of work and the id
 * of the project that was open when the view model was built, and each subclass says how its page
 * data is saved.
 */
using System.Threading.Tasks;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNorBase
{
    public abstract class BaseSmartViewModel : BaseViewModel
    {
        protected BaseSmartViewModel(ApplicationManager anApplicationManager, UnitOfWorkForSmart aDataSource)
        {
            ApplicationManager = anApplicationManager;
            DataSource = aDataSource;
            // The id is an int copied once, so a later change of ApplicationManager.ProjectID does
            // not reach this view model.
            ProjectId = anApplicationManager.ProjectID;
        }

        protected ApplicationManager ApplicationManager { get; }

        public UnitOfWorkForSmart DataSource { get; }

        public virtual int ProjectId { get; protected set; }

        public abstract void SavePageData();

        /// <summary>Completes once the work already queued on the UI thread has run.</summary>
        protected Task WaitForUIActionsToComplete()
        {
            var completion = new TaskCompletionSource<bool>();
            // Awaiting this on the UI thread does not block, because the completion is only queued
            // and runs later.
            Device.BeginInvokeOnMainThread(() => completion.SetResult(true));
            return completion.Task;
        }
    }
}
