/*
 * View model behind the page that edits one storey of a project. The constructor loads the
 * project's ordered storeys once and picks the one whose id was passed in. Setters write straight
 * into that storey and raise change notifications. Name, heating and below-ground changes also
 * rerun storey and room renaming, save the page and refresh the storeys menu. Each "auto" switch
 * is a lazily built UnitCalcControlViewModel whose getter and setter closures read and write flags
 * on the same storey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using TalnoVo.Controls;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.StoreyViewPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;
using Storey = TalnoVo.Smart.Core.Data.Storey;
using SurroundingAboveTypeEnum = TalnoVo.Smart.Core.Data.SurroundingAboveType;
using SurroundingUnderTypeEnum = TalnoVo.Smart.Core.Data.SurroundingUnderType;

namespace TalnoVo.Smart.NorneNor.StoreyDataPage
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated.")]
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class StoreyDataPageViewModel : NavigablePageViewModel
	{
		/// <summary>
		/// Headings are upper-cased once, when the view model is created.
		/// </summary>
		public string StoreyDataSurroundingsText { get; } = TextResources.StoreySurroundings.ToUpper();
		public string StoreyNameText { get; } = TextResources.strl_stridISFKondygnacjaNazwa.ToUpper();

		private readonly int _storeyId;
		private readonly Storey _storey;
		/// <summary>
		/// Loaded once in the constructor and reused by the heating rules, the renaming calls and
		/// the auto-value lookups, so those see the list as it was when the page opened.
		/// </summary>
		private readonly IEnumerable<Storey> _allStoreys;
		private UnitCalcControlViewModel _nameCalcViewModel;

		public StoreyDataPageViewModel(ApplicationManager anApplicationManager, int aStoreyId) : base(anApplicationManager)
		{
			_storeyId = aStoreyId;
			_allStoreys = DataSource.GetAllStoreysForProjectOrdered(anApplicationManager.ProjectID);
			// First throws InvalidOperationException if no storey in the project has this id, so
			// the page can't open for an unknown storey.
			_storey = _allStoreys.First(s => s.Id == _storeyId);
		}

		protected override INavigationData GetBackPage()
		{
			return new NavigationData(typeof(ProjectPageView), null, null);
		}
		
		/// <summary>
		/// An unheated storey defers the choice to NavigatorManager, starting from index 0. A
		/// heated storey goes to the storey view page with its id.
		/// </summary>
		protected override INavigationData GetNextPage()
		{
			if (!_storey.IsHeated)
			{
				return NavigatorManager.GetNextPageNavigationData(DataSource, ProjectId, _storeyId, 0);
			}
			else
			{
				return new NavigationData(typeof(StoreyViewPageView), _storeyId, null);
			}
		}

		public string Title
		{
			get
			{
				string storeyName = StoreyManager.GetStoreyName(_storey, "[" + TextResources.rsNoName + "]", 25); 
				return TextResources.DaneKondygnacji + ": " + storeyName;
			}
		}

		public string Name
		{
			get => _storey.Name;
			set
			{
				// Only a real change does anything. Typing a name turns automatic naming off, and
				// then only rooms on this one storey are renamed.
				if (_storey.Name != value)
				{
					_storey.Name = value;
					_storey.NameIsAuto = false;
					StoreyManager.RenameRoomsOnStories(DataSource, new[] { _storey });

					OnDataPropertyChanged("Name");
					// The pencil control reads IsAuto through IsAutoGetter, so it must be told
					// after NameIsAuto was cleared above.
					NameCalcViewModel.OnPropertyChanged("IsAuto");
					OnPropertyChanged("Title");
					SavePageData();
					ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
				}
			}
		}
		public UnitCalcControlViewModel NameCalcViewModel
		{
			get
			{
				return _nameCalcViewModel ?? (_nameCalcViewModel = new UnitCalcControlViewModel
				{
					IsUnitVisible = false,
					IsPencilAutoVisible = true,
					IsAutoGetter = () => _storey.NameIsAuto,
					IsAutoSetter = value =>
					{
						// Setting the same value again returns at once, with no rename, save or
						// menu refresh.
						if (_storey.NameIsAuto == value)
						{
							return;
						}

						_storey.NameIsAuto = value;
						// Turning auto naming on renames across all storeys. Rooms are then
						// renamed only on the storeys the call returns as changed. Turning it off
						// keeps the current name.
						if (value)
						{
							List<Storey> changedStoreys = StoreyManager.RenameStoreys(DataSource, _allStoreys);
							StoreyManager.RenameRoomsOnStories(DataSource, changedStoreys);
						}

						OnDataPropertyChanged("NameCalcViewModel");
						OnPropertyChanged("Name");
						OnPropertyChanged("Title");
						SavePageData();
						ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
					}
				});
			}
		}

		public string Description
		{
			get => _storey.Description;
			set
			{
				if (_storey.Description != value)
				{
					_storey.Description = value;
					OnDataPropertyChanged("Description");
					OnPropertyChanged("Title");
					ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
				}
			}
		}

		public bool IsHeated
		{
			get => _storey.IsHeated;
			set
			{
				if (_storey.IsHeated != value)
				{
					// The neighbours are the first storey with a higher StoreyIndex and the last
					// with a lower one, in list order. allAreNotHeated is taken before any change.
					var upperStorey = _allStoreys.FirstOrDefault(s => s.StoreyIndex > _storey.StoreyIndex);
					var lowerStorey = _allStoreys.LastOrDefault(s => s.StoreyIndex < _storey.StoreyIndex);
					var allAreNotHeated = _allStoreys.All(s => !s.IsHeated);

					// For the top storey, switching off is always accepted. Switching on is
					// accepted only if the storey below is heated or no storey is heated yet. With
					// a single storey, lowerStorey is null, so heating depends on allAreNotHeated
					// alone.
					if (upperStorey == null)
					{
						if (!value || lowerStorey?.IsHeated == value | allAreNotHeated)
						{
							_storey.IsHeated = value;
						}
					}
					else if (lowerStorey == null)
					{
						if (!value || upperStorey.IsHeated == value | allAreNotHeated)
						{
							_storey.IsHeated = value;
						}
					}
					else if (upperStorey.IsHeated != lowerStorey.IsHeated
						|| !value && (!upperStorey.IsHeated || !lowerStorey.IsHeated)
						|| value & allAreNotHeated)
					{
						_storey.IsHeated = value;
					}

					// This runs even when the change was refused, so the bound switch rereads the
					// unchanged value through the IsHeated notification.
					var changedStoreys = StoreyManager.RenameStoreys(DataSource, _allStoreys);
					StoreyManager.RenameRoomsOnStories(DataSource, changedStoreys);

					OnDataPropertyChanged("IsHeated");
					OnPropertyChanged("Name");
					OnPropertyChanged("Title");
					SavePageData();
					ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
				}
			}
		}

		public bool IsBelowGround
		{
			get => _storey.IsBelowGround;
			set
			{
				if (_storey.IsBelowGround != value)
				{
					_storey.IsBelowGround = value;

					// Marking a storey below ground also marks every storey with a lower index.
					// Clearing it clears every storey with a higher index. Example: setting storey
					// 2 below ground also sets storeys 0 and 1.
					var storeys = DataSource.GetAllStoreysForProjectOrdered(_storey.ProjectId);
					if (value)
					{
						foreach (var storey in storeys.Where(s => s.StoreyIndex < _storey.StoreyIndex))
						{
							if (!storey.IsBelowGround)
							{
								storey.IsBelowGround = true;
							}
						}
					}
					else
					{
						foreach (var storey in storeys.Where(s => s.StoreyIndex > _storey.StoreyIndex))
						{
							if (storey.IsBelowGround)
							{
								storey.IsBelowGround = false;
							}
						}
					}

					List<Storey> changedStoreys = StoreyManager.RenameStoreys(DataSource, _allStoreys);
					StoreyManager.RenameRoomsOnStories(DataSource, changedStoreys);

					OnDataPropertyChanged("IsBelowGround");
					OnPropertyChanged("Name");
					OnPropertyChanged("Title");
					SavePageData();
					ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
				}
			}
		}

		private ObservableCollection<ComboItemViewModel> _surroundingAboveTypeList;
		public ObservableCollection<ComboItemViewModel> SurroundingAboveTypeList
		{
			get
			{
				if (_surroundingAboveTypeList == null)
				{
					_surroundingAboveTypeList = new ObservableCollection<ComboItemViewModel>();
					var surroundingAboveTypes = DataSource.GetAllSurroundingAboveTypes();
					foreach (var s in surroundingAboveTypes)
					{
						// Each type's Id is cast to the enum only to look up its localized label.
						// The item wraps the data object itself.
						_surroundingAboveTypeList.Add(new ComboItemViewModel(s, LocalizeUtils.GetSurroundingAboveTypeEnumName((SurroundingAboveTypeEnum)s.Id)));
					}
				}
				return _surroundingAboveTypeList;
			}
		}
		public int SurroundingAboveType
		{
			get => _storey.SurroundingAboveTypeInt;
			set
			{
				if (_storey.SurroundingAboveTypeInt != value)
				{
					_storey.SurroundingAboveTypeInt = value;
					OnDataPropertyChanged("SurroundingAboveType");
					// Picking a value by hand switches the auto control off.
					SurroundingAboveTypeViewModel.IsAuto = false;
				}
			}
		}
		private UnitCalcControlViewModel _surroundingAboveTypeViewModel;
		public UnitCalcControlViewModel SurroundingAboveTypeViewModel
		{
			get
			{
				return _surroundingAboveTypeViewModel ?? (_surroundingAboveTypeViewModel = new UnitCalcControlViewModel
				{
					IsUnitVisible = false,
					IsPencilAutoVisible = true,
					IsAutoGetter = () => _storey.IsSurroundingAboveTypeAuto,
					IsAutoSetter = (value) =>
					{
						// Turning auto on recomputes the type from this storey and all the others,
						// then refreshes the combo through SurroundingAboveType. Turning it off
						// keeps the current value.
						if (_storey.IsSurroundingAboveTypeAuto != value)
						{
							_storey.IsSurroundingAboveTypeAuto = value;
							if (_storey.IsSurroundingAboveTypeAuto)
							{
								_storey.SurroundingAboveType = StoreyManager.GetSurroundingAboveTypeAutoValue(_storey, _allStoreys);
								OnPropertyChanged("SurroundingAboveType");
							}
							OnDataPropertyChanged("SurroundingAboveTypeViewModel");
						}
					}
				});
			}
		}

		private IExpressionViewModel _temperature;
		public IExpressionViewModel Temperature
		{
			get
			{
				// Built once from the storey's Temperature and cached for the page's lifetime.
				return _temperature ?? (_temperature = CreateExpressionViewModel(_storey.Temperature, true, true, true, false));
			}
		}

		private ObservableCollection<ComboItemViewModel> _surroundingUnderTypeList;
		public ObservableCollection<ComboItemViewModel> SurroundingUnderTypeList
		{
			get
			{
				if (_surroundingUnderTypeList == null)
				{
					_surroundingUnderTypeList = new ObservableCollection<ComboItemViewModel>();
					var surroundingUnderType = DataSource.GetAllSurroundingUnderTypes();
					foreach (var s in surroundingUnderType)
					{
						// Same pattern as the list of types above: the Id is cast to the
						// under-type enum for its label.
						_surroundingUnderTypeList.Add(new ComboItemViewModel(s, LocalizeUtils.GetSurroundingUnderTypeEnumName((SurroundingUnderTypeEnum)s.Id)));
					}
				}
				return _surroundingUnderTypeList;
			}
		}
		public int SurroundingUnderType
		{
			get => _storey.SurroundingUnderTypeInt;
			set
			{
				if (_storey.SurroundingUnderTypeInt != value)
				{
					_storey.SurroundingUnderTypeInt = value;
					OnDataPropertyChanged("SurroundingUnderType");
					// A manual choice switches the auto control off, as for the type above.
					SurroundingUnderTypeViewModel.IsAuto = false;
				}
			}
		}
		private UnitCalcControlViewModel _surroundingUnderTypeViewModel;
		public UnitCalcControlViewModel SurroundingUnderTypeViewModel
		{
			get
			{
				return _surroundingUnderTypeViewModel ?? (_surroundingUnderTypeViewModel = new UnitCalcControlViewModel
				{
					IsUnitVisible = false,
					IsPencilAutoVisible = true,
					IsAutoGetter = () => _storey.IsSurroundingUnderTypeAuto,
					IsAutoSetter = (value) =>
					{
						// Enabling auto replaces the stored type with the computed one. Disabling
						// it leaves the last value in place.
						if (_storey.IsSurroundingUnderTypeAuto != value)
						{
							_storey.IsSurroundingUnderTypeAuto = value;
							if (_storey.IsSurroundingUnderTypeAuto)
							{
								_storey.SurroundingUnderType = StoreyManager.GetSurroundingUnderTypeAutoValue(_storey, _allStoreys);
								OnPropertyChanged("SurroundingUnderType");
							}
							OnDataPropertyChanged("SurroundingUnderTypeViewModel");
						}
					}
				});
			}
		}

		/// <summary>
		/// Queried fresh on every read. It is true when no storey in the project has a higher
		/// StoreyIndex.
		/// </summary>
		public bool IsLastStorey =>
			DataSource.GetAllStoreysForProjectOrdered(ProjectId).FirstOrDefault(s => s.StoreyIndex > _storey.StoreyIndex) == null;

		public bool IsLastStoreyInBuilding
		{
			get => _storey.IsLastStoreyInBuilding;
			set
			{
				// Unlike the other setters, there is no equality check: every assignment notifies,
				// and nothing is saved or renamed.
				_storey.IsLastStoreyInBuilding = value;
				OnDataPropertyChanged("IsLastStoreyInBuilding");
			}
		}
	}
}
