/*
 * Drives one "+" or "-" button beside a storey row, which adds or deletes a storey through
 * StoreyManager and then has the owning view model save and reload. A flag checked under a lock
 * makes a tap that arrives while an action is running return at once. Deletion first checks the
 * owner's permission and asks the user to confirm. Sync support compares instances by storey and
 * action type and copies both onto another instance by re-running Setup.
 */
using TalnoVo.Controls;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.Lang.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static TalnoVo.Smart.Core.MainModule.StoreyManager;

namespace TalnoVo.Smart.NorneNor.ProjectPage
{
    public class AddOrDeleteStoreyViewModel : BaseViewModel, ISyncable
    {
        AddOrDeleteStoreyType _addOrDeleteStoreyType;

        readonly object _locker = new object();
        /// <summary>
        /// Set under _locker when an action starts and cleared in StoreyAction's finally block;
        /// while it is true, further taps return at once.
        /// </summary>
        bool _actionSemaphoreIsOn = false;

        public AddOrDeleteStoreyViewModel(StoreyViewModel aStoreyViewModel, AddOrDeleteStoreyType aAddOrDeleteStoreyType)
        {
            Setup(aStoreyViewModel, aAddOrDeleteStoreyType);
        }

        /// <summary>
        /// Shared by the constructor and CopyTo; the change notices make bindings reread ButtonText
        /// and RowHeight when an instance is given another storey.
        /// </summary>
        void Setup(StoreyViewModel aStoreyViewModel, AddOrDeleteStoreyType aAddOrDeleteStoreyType)
        {
            this.StoreyViewModel = aStoreyViewModel;
            _addOrDeleteStoreyType = aAddOrDeleteStoreyType;

            OnPropertyChanged("ButtonText");
            OnPropertyChanged("RowHeight");
        }

        public StoreyViewModel StoreyViewModel { get; private set; }

        /// <summary>
        /// Half the storey row height: for example, 60 gives 30, or 29 on iOS.
        /// </summary>
        public float RowHeight => StoreyViewModel.RowHeight / 2 - (Device.RuntimePlatform == Device.iOS ? 1 : 0);

        public string ButtonText => _addOrDeleteStoreyType == AddOrDeleteStoreyType.DeleteStorey ? "-" : "+";

        /// <summary>
        /// A new Command is built on each read.
        /// </summary>
        public Command StoreyActionCommand => new Command(StoreyAction);

        async void StoreyAction()
        {
            lock (_locker)
            {
                if (_actionSemaphoreIsOn) return;
                _actionSemaphoreIsOn = true;
            }

            try
            {
                if (_addOrDeleteStoreyType == AddOrDeleteStoreyType.DeleteStorey)
                {
                    if (!StoreyViewModel.Owner.CanDeleteStorey())
                    {
                        await ProjectPageViewModel.DenyDeleteStorey();
                        return;
                    }

                    if (!await Application.Current.MainPage.DisplayAlert(string.Empty, TextResources.StoreyDeleteAreYouSure, TextResources.rsBtnOK, TextResources.rsBtnCancel))
                        return;
                }

                // The storey change runs off the UI thread; SaveAndReloadData runs only after it
                // finishes.
                await Task.Run(StoreyActionInternal);

                StoreyViewModel.Owner.SaveAndReloadData();
            }
            finally
            {
                // Cleared on every exit path, including the early returns for denial or cancel.
                _actionSemaphoreIsOn = false;
            }
        }

        void StoreyActionInternal()
        {
            if (_addOrDeleteStoreyType == AddOrDeleteStoreyType.DeleteStorey)
                StoreyManager.DeleteStorey(StoreyViewModel.DataSource, StoreyViewModel.ProjectId, StoreyViewModel.Storey.Id);
            else
                StoreyManager.AddStorey(StoreyViewModel.DataSource, StoreyViewModel.ProjectId, StoreyViewModel.Storey.Id, _addOrDeleteStoreyType);
        }

        bool ISyncable.IsEqualTo(ISyncable aOther)
        {
            var asAddOrDeleteStoreyViewModel = aOther as AddOrDeleteStoreyViewModel;
            return asAddOrDeleteStoreyViewModel != null 
                && asAddOrDeleteStoreyViewModel.StoreyViewModel == StoreyViewModel 
                && asAddOrDeleteStoreyViewModel._addOrDeleteStoreyType == _addOrDeleteStoreyType;
        }

        void ISyncable.CopyTo(ISyncable aOther)
        {
            // The direct cast requires aOther to be an AddOrDeleteStoreyViewModel.
            var asAddOrDeleteStoreyViewModel = (AddOrDeleteStoreyViewModel)aOther;
            asAddOrDeleteStoreyViewModel.Setup(StoreyViewModel, _addOrDeleteStoreyType);
        }
    }
}
