/*
 * Backs the plan view of one storey, which is loaded by id in the constructor. The image-view
 * control view model is created lazily in Edit mode, starting with the tool that was last chosen.
 * Tool commands change that control's active tool and save it in the application properties. They
 * then raise change notices for the matching highlight-colour properties. Page validation lets
 * navigation go ahead only while the project has a room somewhere, or when the target is the
 * project or start page.
 */
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;
using TalnoVo.Smart.NorneNor.StoreyDataPage;
using TalnoVo.Smart.NorneNor.VisualItems;
using TalnoVo.Smart.NorneNorBase;

using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using MainModule = TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.NorneNor.StoreyViewPage
{
	public class StoreyViewPageViewModel : NavigablePageViewModel
	{
		private readonly int _storeyId;
		/// <summary>
		/// Semi-transparent white used as the highlight behind the selected tool button (alpha 80
		/// of 255).
		/// </summary>
		private static Color SelectedColor = Color.FromRgba(255, 255, 255, 80);

		private StoreyImageViewControlViewModel _storeyImageViewControlViewModel;
        private ICommand _zoomAllCommand;

		public StoreyViewPageViewModel(ApplicationManager anApplicationManager, int aStoreyId) : base(anApplicationManager)
		{
			_storeyId = aStoreyId;
			Storey = DataSource.GetStoreyById(_storeyId);
            // Gesture state stays off while this page is shown. OnDisappearing switches it back on
            // and OnAppearing switches it off again.
            ApplicationManager.GestureManager.SetGestureState(false);
            // The scale provider gets the data source before the control view model is built,
            // because that view model receives the same provider.
            VisualItemScaleProvider.SetDataSource(DataSource);
        }

		protected override INavigationData GetBackPage()
		{
			return new NavigationData(typeof(StoreyDataPageView), _storeyId);
		}

		protected override INavigationData GetNextPage()
		{
			return NavigatorManager.GetNextPageNavigationData(DataSource, ProjectId, _storeyId);
		}

		/// <summary>
		/// Rooms drawn in the current view count first, then stored rooms of any storey in the
		/// project. If a room exists anywhere, the result is true.
		/// </summary>
		public override bool ValidatePage(NavigationDirection aNavigationDirection, Type aTargetType)
		{            
			var rooms = StoreyImageViewControlViewModel.VisualItems.OfType<RoomVI>();
			if (rooms.Any())
			{
				return true;
			}

			var allProjectStoreys = DataSource.GetAllStoreysForProjectOrdered(ProjectId);
			foreach (Storey storey in allProjectStoreys)
			{
				var roomsForStorey = DataSource.GetAllRoomsForStorey(storey.Id);
				if (roomsForStorey.Any())
				{
					return true;
				}
			}

			if (aTargetType == typeof(ProjectPage.ProjectPageView) || aTargetType == typeof(StartPage.StartPageView))
			{
				return true;
			}

			// With no rooms at all, the toast is shown for every direction except BackNext, and
			// the result is false.
			if (aNavigationDirection != NavigationDirection.BackNext)
			{
				ToastManager.ShowToastShort(Lang.Resources.TextResources.ErrorMessageNoRooms);
			}
            return false;
        }
        
        protected Storey Storey { get; }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            ApplicationManager.GestureManager.SetGestureState(true);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            ApplicationManager.GestureManager.SetGestureState(false);
        }

		/// <summary>
		/// Resolved through DependencyService on every access rather than kept in a field.
		/// </summary>
		internal virtual IVisualItemScaleProvider VisualItemScaleProvider => DependencyService.Get<IVisualItemScaleProvider>();

		public string Title
		{
			get
			{
				var storeyName = MainModule.StoreyManager.GetStoreyName(Storey, "[" + Lang.Resources.TextResources.rsNoName + "]");
				return Lang.Resources.TextResources.strSekcjeRzutLong + ": " + storeyName;
			}
		}

		public virtual StoreyImageViewControlViewModel StoreyImageViewControlViewModel
		{
			get
			{
                // Built on first access, which can come from a colour binding. ActiveTool is taken
                // from the saved setting, so the last tool survives page changes and restarts.
                return _storeyImageViewControlViewModel ?? (_storeyImageViewControlViewModel = new StoreyImageViewControlViewModel(ApplicationManager, DataSource, Storey, StoreyImageViewMode.Edit, VisualItemScaleProvider)
                                                           { ActiveTool = GetActiveTool() });
			}
		}

		#region Tools

		/// <summary>
		/// This command and the other tool commands are created anew on each read. Only
		/// ZoomAllCommand is cached.
		/// </summary>
		public ICommand SelectToolManifoldCommand => new Command(() => { SetActiveTool(StoreyImageViewTool.Manifold); });

		public static float ToolImageWidthHeight => 45;
		public GridLength ToolImageWidthHeightAsGridDef => ToolImageWidthHeight;

		public Color ToolRoomBackgroundColor => StoreyImageViewControlViewModel.ActiveTool == StoreyImageViewTool.Room ? SelectedColor : Color.Transparent;
		public Color ToolManifoldBackgroundColor => StoreyImageViewControlViewModel.ActiveTool == StoreyImageViewTool.Manifold ? SelectedColor : Color.Transparent;
		public Color ToolNoneBackgroundColor => StoreyImageViewControlViewModel.ActiveTool == StoreyImageViewTool.None ? SelectedColor : Color.Transparent;
		public Color ToolEditBackgroundColor => StoreyImageViewControlViewModel.ActiveTool == StoreyImageViewTool.Edit ? SelectedColor : Color.Transparent;
		public Color ToolDeleteBackgroundColor => StoreyImageViewControlViewModel.ActiveTool == StoreyImageViewTool.Delete ? SelectedColor : Color.Transparent;

		public ICommand SelectToolCommand => new Command<StoreyImageViewTool>(SetActiveTool);

		public ICommand ZoomAllCommand => _zoomAllCommand ?? (_zoomAllCommand = new Command(() => { StoreyImageViewControlViewModel.ZoomAll(); }));
                       
        public ICommand TakePictureToolCommand => new Command(() => { StoreyImageViewControlViewModel.TakePicture(); });

        public ICommand ChangeScaleCommand => new Command(() =>
        {
            VisualItemScaleProvider.ChangeScale();
            // Refresh follows the scale change so that existing items are drawn at the new scale.
            StoreyImageViewControlViewModel.RefreshVisualItems();
        });
        #endregion
        #region Methods

        private void SetActiveTool(StoreyImageViewTool aTool)
		{
			// The old tool is captured before being overwritten so that its button can lose its
			// highlight.
			var activeTool = StoreyImageViewControlViewModel.ActiveTool;

			StoreyImageViewControlViewModel.ActiveTool = aTool;
			Application.Current.Properties["ACTIVE_TOOL"] = (int)aTool;
			// The save is started but not awaited.
			Application.Current.SavePropertiesAsync();

			// Names are built from the enum member, so Manifold gives
			// "ToolManifoldBackgroundColor". Only Room, Manifold, None, Edit and Delete have
			// matching properties.
			OnPropertyChanged($"Tool{activeTool}BackgroundColor");
			OnPropertyChanged($"Tool{aTool}BackgroundColor");
		}

		protected StoreyImageViewTool GetActiveTool()
		{
			// Without an application or a saved value, Room is used. A saved value is stored as
			// int and cast back.
			if (Application.Current != null && Application.Current.Properties.ContainsKey("ACTIVE_TOOL"))
			{
				return (StoreyImageViewTool)(int)Application.Current.Properties["ACTIVE_TOOL"];
			}
			
			return StoreyImageViewTool.Room;
		}

		#endregion
	}
}
