/*
 * Adds a Values text to the unit calc control's view model, plus a command that opens the
 * checklist page. The command passes the provider along as navigation data for that page.
 */
using System.Windows.Input;
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
	public class ValuesUnitCalcControlViewModel : UnitCalcControlViewModel
	{
		private readonly ApplicationManager _applicationManager;
		private readonly ICheckListBoxItemsProvider _checkListBoxItemsProvider;

		public ValuesUnitCalcControlViewModel(ApplicationManager anApplicationManager, ICheckListBoxItemsProvider aCheckListBoxItemsProvider) 
		{
			_applicationManager = anApplicationManager;
			_checkListBoxItemsProvider = aCheckListBoxItemsProvider;
		}

		/// <summary>
		/// Setting Values always raises a change, even when the text is the same as before.
		/// </summary>
		private string _values;
		public string Values
		{
			get => _values;
			set
			{
				_values = value;
				OnPropertyChanged(nameof(Values));
			}
		}

		private ICommand _isAvailableSpacingClickedCmd;

		public ICommand IsAvailableSpacingClickedCmd
		{
			// Created on first read and cached, so every binding gets the same Command instance.
			get  { return _isAvailableSpacingClickedCmd ?? (_isAvailableSpacingClickedCmd = new Command(ShowMultiChoiceDialog));	}
		}

		private void ShowMultiChoiceDialog()
		{
			_applicationManager.Menu.OpenPage(new NavigationData(typeof(CheckListBoxView), _checkListBoxItemsProvider.NavigationPageId, _checkListBoxItemsProvider));
		}
    }
}
