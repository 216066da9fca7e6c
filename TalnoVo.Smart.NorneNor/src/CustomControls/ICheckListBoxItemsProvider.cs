/*
 * Supplies a title and check list items, with calls to set them up and save them, plus an optional
 * navigation page id.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.CustomControls
{
    public interface ICheckListBoxItemsProvider
    {
        string Title { get; }
        List<CheckListBoxItem> ViewItems { get; }

        void Setup();
        void SaveData();
        int? NavigationPageId { get; }
    }
}
