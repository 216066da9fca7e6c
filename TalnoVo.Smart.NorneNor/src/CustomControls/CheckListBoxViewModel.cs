/*
 * Shows a checklist that comes from an ICheckListBoxItemsProvider. Setup must be called first: it
 * stores the provider, copies its title, lets it prepare, and copies its items into ViewItems.
 * Tapping an item flips its IsOn flag through SelectedItem. OK asks the provider to save and then
 * returns to the previous page, while Cancel returns without saving.
 */
using System.Collections.ObjectModel;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
	public class CheckListBoxViewModel : NavigablePageViewModel
	{
		/// <summary>
		/// Null until Setup runs, and GetBackPage, GetNextPage and SaveLocalPageData all use it.
		/// </summary>
		private ICheckListBoxItemsProvider _checkListBoxItemsProvider;
		private bool _isBusy;
		private CheckListBoxItem _selectedItem;

		public string Title { get; set; }

		public CheckListBoxViewModel(ApplicationManager anApplicationManager) : base(anApplicationManager)
		{
		}

		public void Setup(ICheckListBoxItemsProvider aCheckListBoxItemsProvider)
		{
			_checkListBoxItemsProvider = aCheckListBoxItemsProvider;
			Title = _checkListBoxItemsProvider.Title;
			_checkListBoxItemsProvider.Setup();
			LoadData();
		}

		protected override INavigationData GetBackPage()
		{
			// Returns to the page type that was opened before, using the provider's page ID, and
			// GetNextPage builds its target the same way.
			return new NavigationData(ApplicationManager.Menu.GetPrevOpenedPageType(), _checkListBoxItemsProvider.NavigationPageId, null);
		}

		protected override INavigationData GetNextPage()
		{
			return new NavigationData(ApplicationManager.Menu.GetPrevOpenedPageType(), _checkListBoxItemsProvider.NavigationPageId, null);
		}

		public override bool ShowGoNextButton => false;
		public override bool ShowGoBackButton => false;

		public void SaveLocalPageData()
		{
			_checkListBoxItemsProvider.SaveData();
		}

		private void LoadData()
		{
			if (IsBusy)
				return;
			
			IsBusy = true;

			// The collection copies the provider's item references at this moment, so items added
			// to the provider later do not appear here, but flag changes on the shared items do.
			ViewItems = new ObservableCollection<CheckListBoxItem>(_checkListBoxItemsProvider.ViewItems);

			IsBusy = false;

			OnPropertyChanged(nameof(ViewItems));
		}

		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		public CheckListBoxItem SelectedItem
		{
			get => _selectedItem;
			set
			{
				_selectedItem = value;
				if (_selectedItem == null)
					return;

				// Each non-null assignment flips the item's flag, so picking it twice turns it
				// back; a null assignment only clears the stored selection and raises no change.
				_selectedItem.IsOn = !_selectedItem.IsOn;
				
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		public ObservableCollection<CheckListBoxItem> ViewItems { get; set; }

		public Command CancelButtonCommand
		{
			get
			{
				return new Command(() => GoToPrevPage());
			}
		}

		public Command OkButtonCommand
		{
			get
			{
				return new Command(() =>
				{
					SaveLocalPageData();
					GoToPrevPage();
				});
			}
		}
	}
}
