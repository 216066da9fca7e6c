/*
 * Builds a checklist of the pipe spacings available for the project's floor system and writes the
 * user's choice back onto a general-settings or room record. Setup loads that record by type and
 * id, fetches the spacing list, marks entries as selected from the record's PipeSpacing via
 * PipeSpacingHelper, and fills ViewItems one entry per list position. SaveData must run after
 * Setup: it copies each item's IsOn back by position, combines the selected entries into one value
 * and saves through the shared unit of work.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
    internal class AvailableSpacingsItemsProvider : ICheckListBoxItemsProvider
    {
        private readonly ApplicationManager _applicationManager;
        private readonly UnitOfWorkForSmart _dataSource;
        private readonly System.Type _dbObjectType;
        private readonly int? _objectId;

        public List<CheckListBoxItem> ViewItems { get; } = new List<CheckListBoxItem>();
        private List<PipeSpacing> _selectedPipeSpacingsList;
        private IWithPipeSpacing _dbObject;

        public AvailableSpacingsItemsProvider(
            ApplicationManager anApplicationManager,
            UnitOfWorkForSmart anExternalDataSource,
            System.Type aDbObjectType,
            int? aObjectId,
            string aTitle)
        {
            _applicationManager = anApplicationManager;
            _dbObjectType = aDbObjectType;
            _objectId = aObjectId;
            Title = aTitle;
            _dataSource = anExternalDataSource;
        }

        public string Title { get; }

        public void Setup()
        {
            // With no type or no id, ViewItems stays empty and the spacing list stays null, so a
            // later SaveData returns without saving.
            if (_dbObjectType == null || !_objectId.HasValue)
            {
                return;
            }
            GeneralSettings genSettings;

            // The type check is an exact match, so a subclass of GeneralSettings or Room goes to
            // the NotSupportedException branch.
            if (_dbObjectType == typeof(GeneralSettings))
            {
                genSettings = _dataSource.GetGeneralSettingsById(_objectId.Value);
                _dbObject = genSettings;
            }
            else if (_dbObjectType == typeof(Room))
            {
                var room = _dataSource.GetRoomById(_objectId.Value);
                // For a room, the floor system used below comes from the project's general
                // settings, not from the room record.
                genSettings = _dataSource.GetGeneralSettingsForProject(_applicationManager.ProjectID);
                _dbObject = room;
            }
            else
            {
                throw new System.NotSupportedException("Wywołanie dla nieobsługiwanego typu: " + _dbObjectType.Name);
            }

            if (_dbObject == null)
            {
                throw new System.Exception("Nie znaleziono obiektu o id = " + _objectId);
            }


            _selectedPipeSpacingsList =
                _dataSource.GetAllPipeSpacingsForProjectAndSystem(
                    _applicationManager.ProjectID,
                    genSettings.FloorSystem);

            PipeSpacingHelper.SetIsSelected(_selectedPipeSpacingsList, _dbObject.PipeSpacing);

            if (_selectedPipeSpacingsList != null)
            {
                ViewItems.Clear();
                // ViewItems is built in list order, and SaveData relies on that order when it
                // copies IsOn back by index.
                var selectedIndices = PipeSpacingHelper.GetSelectedIndices(_selectedPipeSpacingsList);
                for (int i = 0; i < _selectedPipeSpacingsList.Count; i++)
                {
                    ViewItems.Add(new CheckListBoxItem { Name = _selectedPipeSpacingsList[i].Name, IsOn = selectedIndices.Contains(i) });
                }
            }
        }

        public void SaveData()
        {
            if (_selectedPipeSpacingsList == null)
                return;

            var index = 0;
            foreach (var item in ViewItems)
            {
                _selectedPipeSpacingsList[index].IsSelected = item.IsOn;
                index++;
            }

            // The new value is whatever GetSelectedItemSum derives from the entries flagged above.
            var newPipeSpacing = PipeSpacingHelper.GetSelectedItemSum(_selectedPipeSpacingsList);
            // PipeSpacingIsAuto is cleared only when the value actually changes, so an unchanged
            // choice keeps automatic mode; Save runs in both cases.
            if (_dbObject.PipeSpacing != newPipeSpacing)
            {
                _dbObject.PipeSpacingIsAuto = false;
                _dbObject.PipeSpacing = newPipeSpacing;
            }
            _dataSource.Save();
        }

        /// <summary>
        /// Navigation uses the id of the edited record.
        /// </summary>
        public int? NavigationPageId => _objectId;
    }
}
