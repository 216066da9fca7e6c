/*
 * Keeps the side menu's entries and turns a selection into page navigation. Entries from
 * MainMenu.MenuItems are gathered in _menuPageItems, and LoadData copies them, ordered by
 * OrderIndex, into the bound MenuItems collection. The start menu holds common items only;
 * ShowFullMenu adds project items, and RefreshStoreysInMenu adds two entries per heated storey. A
 * selection can come from the SelectedMenuItem setter, from OpenPage or from the
 * press-down/press-up gesture pair. Each passes through page validation and the outgoing page's
 * SavePageData before OpenPageFunc runs, so the host must assign OpenPageFunc and HideMenuFunc
 * before any selection.
 */
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.DataPropagation;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang.Resources;
using MR.Gestures;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
	public class MenuPageViewModel : BaseSmartViewModel, IMenu
	{
		#region Variables

		/// <summary>
		/// Working list that all menu changes edit; MenuItems only shows a sorted copy of it,
		/// rebuilt by LoadData.
		/// </summary>
		private List<IMenuItemViewModel> _menuPageItems;
		private Page _currentSelectedPage;
		private Type _prevOpenedPageType, _currentOpenedPageType;
		private double _contentPageHeight, _menuHeight, _logoHeight;
		/// <summary>
		/// _isFirstRun picks the settings page over the start page, and a false _showMenu (set
		/// through LockShowingMenu) keeps storey entries out of the menu.
		/// </summary>
		private bool _isFirstRun = true, _isBusy, _showMenu = true;
		/// <summary>
		/// OrderIndex of the last item marked selected, used to restore the selection when a new
		/// one is rejected; 0 means nothing can be restored.
		/// </summary>
		private int _lastSelectedIndex;
		private IMenuItemViewModel _selectedMenuItem;
		private ICommand _onMenuPressUpCommand, _onMenuPressDownCommand;
		private NavigablePageViewModel CurrentPageViewModel => (NavigablePageViewModel)_currentSelectedPage?.BindingContext;
		public ObservableCollection<IMenuItemViewModel> MenuItems { get; } = new ObservableCollection<IMenuItemViewModel>();
		/// <summary>
		/// Its Top value of 20 also bounds the tap zones in MenuPressUpCommandExecute.
		/// </summary>
		public Thickness MenuPadding { get; } = new Thickness(0, 20, 0, 0);

		#endregion

		#region Setup

		/// <summary>
		/// The base gets a unit of work with no SQLite handler; menu data is read through
		/// GetTemporaryDataSource instead, and the start menu is built at once.
		/// </summary>
		public MenuPageViewModel(ApplicationManager anApplicationManager) : base(anApplicationManager, new UnitOfWorkForSmart((SQLiteHandler)null, (DataPropagationEngine)null))
		{
			GenerateStartMenu();
		}

		public override int ProjectId
		{
			get { return ApplicationManager.ProjectID; }
			protected set { }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Rebuilds only when the list is null or empty, or holds project items, so an existing
		/// start menu is left as it is.
		/// </summary>
		public void GenerateStartMenu()
		{
			CheckIfFirstRun();
			if ((_menuPageItems?.Any() != true) || _menuPageItems.OfType<IProjectMenuItem>().Any())
			{
				_menuPageItems = new List<IMenuItemViewModel>();
				// Skip(1) leaves out the first entry of MainMenu.MenuItems.
				foreach (var item in MainMenu.MenuItems.Skip(1).OfType<ICommonMenuItem>())
				{
					_menuPageItems.Add(item);
				}
				LoadData();
				DeselectMenuItem();
				OnPropertyChanged(nameof(SelectedMenuItem));
				// The first run, or a missing or invalid designer email, selects the settings
				// entry; otherwise the start entry is selected.
				var searchedOrderIndex = (int)(_isFirstRun ? MainMenu.OrderIndex.SettingsPageMenuItem : MainMenu.OrderIndex.StartPageMenuItem);
				// SelectMenuItem only marks the entry and opens no page; if no entry has the
				// searched index, nothing ends up selected.
				SelectMenuItem(MenuItems.FirstOrDefault(mi => mi.OrderIndex == searchedOrderIndex));
				OnPropertyChanged(nameof(SelectedMenuItem));
			}
		}

		public void BeginInvokeGenerateStartMenu()
		{
			// The continuation runs on the caller's synchronization context, so this must be
			// called from a thread that has one, such as the UI thread.
			WaitForUIActionsToComplete().ContinueWith(t => { GenerateStartMenu(); }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public void LockShowingMenu(bool aLock)
		{
			_showMenu = !aLock;
		}

		/// <summary>
		/// Does nothing once project items are present. It adds them plus the common item with the
		/// lowest OrderIndex, then adds storeys and marks the first project entry. It expects
		/// _menuPageItems to have been built by GenerateStartMenu.
		/// </summary>
		public void ShowFullMenu()
		{
			if (!_menuPageItems.OfType<IProjectMenuItem>().Any())
			{
				foreach (var item in MainMenu.MenuItems.OfType<IProjectMenuItem>())
				{
					_menuPageItems.Add(item);
				}

				var firstCommonItem = MainMenu.MenuItems.OfType<ICommonMenuItem>().OrderBy(mi => mi.OrderIndex).FirstOrDefault();
				if (firstCommonItem != null)
				{
					_menuPageItems.Add(firstCommonItem);
				}
				RefreshStoreysInMenu();
				SelectMenuItem(MenuItems.FirstOrDefault(mi => mi is ProjectMenuItemViewModel));
				OnPropertyChanged(nameof(SelectedMenuItem));
			}
		}

		public void BeginInvokeShowFullMenu()
		{
			// Queued on the UI scheduler rather than run inline.
			Task.Factory.StartNew(ShowFullMenu, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}


		/// <summary>
		/// False when no dependency service provider is set.
		/// </summary>
		private static bool HideStoreys => ApplicationManagerSingleton.Current.DependencyServiceProvider?.Get<IFlavorResourceProvider>().HideStoreysInMainMenu == true;

		/// <summary>
		/// A new unit of work, bound to the current project, on every call.
		/// </summary>
		private UnitOfWorkForSmart GetTemporaryDataSource()
		{
			return new UnitOfWorkForSmart(ApplicationManager.SQLiteHandler, ApplicationManager.ObjectIdProvider, ApplicationManager.ProjectID);
		}

		/// <summary>
		/// A stored designer email that fails validation counts as a first run, so the settings
		/// page is shown.
		/// </summary>
		private void CheckIfFirstRun()
		{
			var staticProjectData = GetTemporaryDataSource().GetStaticProjectData();
			_isFirstRun = staticProjectData.IsFirstRun;
			if (!_isFirstRun && !CheckIsEmailValid(staticProjectData.DesignerEmailAddresses))
			{
				_isFirstRun = true;
			}
		}

		private static bool CheckIsEmailValid(string anEmail)
		{
			return !string.IsNullOrEmpty(anEmail) && Regex.Match
			(
				anEmail.ToLower(),
				@"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
				@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$"
			).Success;
		}

		/// <summary>
		/// When storeys are not hidden, all with-id entries are removed first so that repeated
		/// calls do not duplicate them. LoadData runs in every case.
		/// </summary>
		private void RefreshStoreysInMenu()
		{
			if (!HideStoreys)
			{
				foreach (var withIdMenuItem in _menuPageItems.OfType<IWithIdMenuItem>().ToArray())
				{
					_menuPageItems.Remove(withIdMenuItem);
				}
				// With _showMenu false, storey entries stay removed and none are added.
				if (_showMenu)
				{
					var orderIndex = (int)MainMenu.OrderIndex.ProjectPageMenuItem;
					if (_menuPageItems.FirstOrDefault(mI => mI.OrderIndex == orderIndex) != null)
					{
						// Each heated storey gets two consecutive indexes after
						// ProjectPageMenuItem: with that index n, the first storey takes n+1
						// (data) and n+2 (view), the second n+3 and n+4.
						foreach (var item in GetTemporaryDataSource().GetAllStoreysForProjectOrdered(ApplicationManager.ProjectID).Where(s => s.IsHeated))
						{
							var storeyName = StoreyManager.GetStoreyName(item, $"[{TextResources.rsNoName}]", 25);
							_menuPageItems.Add(new WithIdMenuItemViewModel
							{
								OrderIndex = ++orderIndex,
								Title = $"{TextResources.strKondygnacja} {storeyName} ({TextResources.sDane})",
								Id = item.Id,
								TargetType = typeof(StoreyDataPage.StoreyDataPageView)
							});
							_menuPageItems.Add(new WithIdMenuItemViewModel
							{
								OrderIndex = ++orderIndex,
								Title = $"{TextResources.strKondygnacja} {storeyName} ({TextResources.strSekcjeRzutLong})",
								Id = item.Id,
								TargetType = typeof(StoreyViewPage.StoreyViewPageView)
							});
						}
					}
				}
			}
			LoadData();
		}

		public void BeginInvokeRefreshStoreysInMenu()
		{
			WaitForUIActionsToComplete().ContinueWith(t => { RefreshStoreysInMenu(); }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// The IsBusy flag stops a reentrant rebuild.
		/// </summary>
		private void LoadData()
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			// Read before Clear so the selection can be reapplied by OrderIndex; -1 matches no
			// item.
			var selIndex = MenuItems.FirstOrDefault(mi => mi.IsSelected)?.OrderIndex ?? -1;
			MenuItems.Clear();
			foreach (var item in _menuPageItems.OrderBy(mi => mi.OrderIndex))
			{
				item.IsSelected = selIndex == item.OrderIndex;
				MenuItems.Add(item);
			}

			IsBusy = false;
		}

		/// <summary>
		/// The new page is built before the old one is disposed; null navigation data gives the
		/// settings or start page.
		/// </summary>
		public Page GetSelectedPage(INavigationData aNavigationData)
		{
			var page = aNavigationData == null ? GetSettingsOrStartPage() : GetPage(aNavigationData);
			(_currentSelectedPage as IDisposable)?.Dispose();
			_currentSelectedPage = page;
			return page;
		}

		private static Page GetPage(INavigationData aNavigationData)
		{
			try
			{
				// TargetType needs a constructor that takes the navigation data as its single
				// argument; the rethrow keeps the original stack.
				return (Page)Activator.CreateInstance(aNavigationData.TargetType, aNavigationData);
			}
			catch (Exception e)
			{
				_ = e.Message;
				throw;
			}
		}

		public Type GetPrevOpenedPageType() => _prevOpenedPageType;

		/// <summary>
		/// Resets to the start-menu common items; unlike ShowFullMenu, no project items are added
		/// back before the storeys.
		/// </summary>
		public void RefreshMenu()
		{
			_menuPageItems.Clear();
			foreach (var item in MainMenu.MenuItems.Skip(1).OfType<ICommonMenuItem>())
			{
				_menuPageItems.Add(item);
			}
			RefreshStoreysInMenu();
		}

		private Page GetSettingsOrStartPage()
		{
			if (!_isFirstRun)
			{
				// The page constructor receives a single null navigation-data argument.
				return (Page)Activator.CreateInstance(typeof(StartPage.StartPageView), new object[] { null });
			}
			return (Page)Activator.CreateInstance(typeof(SettingsPage.SettingsPageView), new object[] { null });
		}

		public Action<INavigationData> OpenPageFunc { get; internal set; }

		public void OpenPage(INavigationData aNavigationData)
		{
			// A displayed item matches on target type and, when an ObjectID is given, on a with-id
			// item having that Id.
			var menuItem = MenuItems.FirstOrDefault(mi => mi.TargetType == aNavigationData.TargetType && (!aNavigationData.ObjectID.HasValue || mi is IWithIdMenuItem && ((IWithIdMenuItem)mi).Id == aNavigationData.ObjectID.GetValueOrDefault() && aNavigationData.ObjectID.HasValue));
			if (menuItem != null)
			{
				_doPageValidation = false;
				// With validation off, setting null first clears the selection without navigating,
				// so the next assignment always opens the page, even when that item was already
				// selected.
				SelectedMenuItem = null;
				SelectedMenuItem = menuItem;
				_doPageValidation = true;
			}
			else
			{
				CurrentPageViewModel?.SavePageData();

				if (aNavigationData?.AdditionalData != null)
				{
					// Assigning a different, non-null item here also runs the setter's navigation
					// before OpenPageFunc opens the requested page.
					menuItem = MenuItems.FirstOrDefault(mi => mi.TargetType == aNavigationData?.AdditionalData);
					_doPageValidation = false;
					SelectedMenuItem = menuItem;
					_doPageValidation = true;
				}

				OpenPageFunc.Invoke(aNavigationData);
			}

			if (aNavigationData != null)
			{
				_prevOpenedPageType = _currentOpenedPageType;
				_currentOpenedPageType = aNavigationData.TargetType;
			}
		}

		public void HideMenu()
		{
			HideMenuFunc.Invoke();
		}

		/// <summary>
		/// Turned off while OpenPage drives SelectedMenuItem, so the current page's ValidatePage is
		/// not consulted.
		/// </summary>
		bool _doPageValidation = true;
		/// <summary>
		/// The menu holds no page data of its own to save.
		/// </summary>
		public override void SavePageData() { }


		/// <summary>
		/// Passes when no page or no binding context is set; otherwise the current page's view
		/// model decides.
		/// </summary>
		bool ValidatePage(NavigationDirection aNavigationDirection, Type aTargetType) => _currentSelectedPage?.BindingContext == null || CurrentPageViewModel.ValidatePage(aNavigationDirection, aTargetType);
		public string IconSource { get { return "logo.png"; } }
		public double ControlHeight { get; set; } 
		/// <summary>
		/// Builds a new command on each read; it hides the menu, then shows the version as
		/// "Version.Subversion", the revision and the contact without awaiting the alert.
		/// </summary>
		public Command ShowMenuAbout => new Command(() =>
		{
			ApplicationManagerSingleton.Current.Menu.HideMenu();
			var versionID = ResourceReader.GetVersionID();
			var flavorResourceProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();
			var productContact = flavorResourceProvider.PacketContact;
			Application.Current.MainPage.DisplayAlert(flavorResourceProvider.AppName,
				string.Format("{0}{1}: {2}.{3}{0}{0}{4}: {5}{6}{7}:{8}{9}", Environment.NewLine,
				TextResources.strOpisProjektuWersjaProgramu, versionID.Version, versionID.Subversion,
				TextResources.Revision, versionID.PublicationRelease,
				Environment.NewLine, TextResources.Kontakt, Environment.NewLine, productContact),
				TextResources.rsBtnOK);
		});
		public double MenuHeight { set => _menuHeight = value; }
		/// <summary>
		/// Used by the tap hit test as the height above the first item.
		/// </summary>
		public double LogoHeight { set => _logoHeight = value; }
		public double MenuWidth { get; set; }
		public ICommand LoadCommand
		{
			get { return new Command((param) => LoadData()); }
		}


		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				this._isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		/// <summary>
		/// Setting the same value does nothing. A separator, or a non-null item that fails
		/// validation while validation is on, is rejected: the last selected item is restored, or
		/// the setter returns silently if none is recorded. A null value clears the selection
		/// without navigating.
		/// </summary>
		public IMenuItemViewModel SelectedMenuItem
		{
			get
			{
				return _selectedMenuItem;
			}
			set
			{
				if (_selectedMenuItem == value)
					return;
				else if (value is SeparatorMenuItemViewModel || (_doPageValidation && value != null) && !ValidatePage(NavigationDirection.Internal, value.TargetType))
				{
					// First throws if no displayed item still has _lastSelectedIndex.
					if (_lastSelectedIndex != 0)
						SelectMenuItem(MenuItems.First(mi => mi.OrderIndex == _lastSelectedIndex));
					else
						return;
				}
				else
				{
					SelectMenuItem(value);

					if (_selectedMenuItem != null)
					{
						var navigationData = new NavigationData(_selectedMenuItem.TargetType, _selectedMenuItem.ObjectID, _selectedMenuItem);
						_prevOpenedPageType = _currentOpenedPageType;
						// The outgoing page saves before the new page opens.
						CurrentPageViewModel?.SavePageData();
						OpenPageFunc.Invoke(navigationData);
						_currentOpenedPageType = navigationData.TargetType;
					}
				}

				OnPropertyChanged(nameof(SelectedMenuItem));
			}
		}

		public ICommand OnMenuPressUpCommand => _onMenuPressUpCommand ?? (_onMenuPressUpCommand = new Command<DownUpEventArgs>(MenuPressUpCommandExecute));

		/// <summary>
		/// Acts only when release and press points are exactly equal. A tap inside the 20 by 20
		/// top-left corner hides the menu. Below the padding, within MenuWidth and above the end of
		/// the items, the item under the tap is found.
		/// </summary>
		private void MenuPressUpCommandExecute(DownUpEventArgs arg)
		{
			if (_clickedDownX == arg.Center.X && _clickedDownY == arg.Center.Y
				 && arg.Center.X < MenuPadding.Top && arg.Center.Y < MenuPadding.Top)
			{
				HideMenuFunc.Invoke();
			}
			else if (_clickedDownX == arg.Center.X && _clickedDownY == arg.Center.Y
				 && arg.Center.X < MenuWidth && arg.Center.Y > MenuPadding.Top && arg.Center.Y < MenuPadding.Top + _logoHeight + MenuItems.Sum(m => m.ControlHeight))
			{
				IMenuItemViewModel selItem = null;
				// Offset from the bottom of the logo; each item's height (negative counts as 0) is
				// subtracted until it reaches 0 or below. Top 20, logo 100, items 40 high, tap at
				// y 190: 70, then 30, then -10, so the second item. A tap on the logo starts
				// negative and picks the first item.
				double argCenterY = arg.Center.Y - MenuPadding.Top - _logoHeight;
				foreach (var item in MenuItems)
				{
					argCenterY = argCenterY - Math.Max(0, item.ControlHeight);
					if (argCenterY <= 0)
					{
						selItem = item;
						break;
					}
				}
				if (SelectedMenuItem != selItem)
					SelectedMenuItem = selItem;
			}
		}

		/// <summary>
		/// -1 until the first press is recorded.
		/// </summary>
		double _clickedDownX = -1;
		double _clickedDownY = -1;
		public ICommand OnMenuPressDownCommand => _onMenuPressDownCommand ?? (_onMenuPressDownCommand = new Command<DownUpEventArgs>((arg) =>
		{
			_clickedDownX = arg.Center.X;
			_clickedDownY = arg.Center.Y;
		}));
		public Action HideMenuFunc { get; internal set; }

		/// <summary>
		/// Clears IsSelected on the shown and the previous selection, marks the new item and
		/// records its OrderIndex. It also flags the working-list entry with that index, raises no
		/// notification and opens no page. A null argument keeps _lastSelectedIndex.
		/// </summary>
		void SelectMenuItem(IMenuItemViewModel aMenuItemViewModel)
		{
			var selMenuItem = MenuItems.FirstOrDefault(mi => mi.IsSelected);
			if (selMenuItem != null)
				selMenuItem.IsSelected = false;

			if (_selectedMenuItem != null)
				_selectedMenuItem.IsSelected = false;
			_selectedMenuItem = aMenuItemViewModel;
			if (_selectedMenuItem != null)
			{
				_selectedMenuItem.IsSelected = true;
				_lastSelectedIndex = _selectedMenuItem.OrderIndex;
			}
			if (_selectedMenuItem != null && _menuPageItems.FirstOrDefault(mi => mi.OrderIndex == _selectedMenuItem.OrderIndex) is IMenuItemViewModel menuPageItem)
			{
				menuPageItem.IsSelected = true;
			}
		}

		/// <summary>
		/// Clears only the field; IsSelected flags stay until SelectMenuItem resets them through
		/// MenuItems.
		/// </summary>
		private void DeselectMenuItem()
		{
			_selectedMenuItem = null;
		}

		#endregion



		/// <summary>
		/// Saves the open page's data when the app goes to sleep.
		/// </summary>
		public void SavePageDataOnAppSleep()
		{
			CurrentPageViewModel?.SavePageData();
		}


		public DebugSettings DebugSettings => ApplicationManager.DebugSettingsValue;
	}
}
