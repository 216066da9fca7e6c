/*
 * Describes a menu entry: title, icon and order, the target type and optional object id it opens,
 * and settable height and selection state.
 */
using System;
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    public interface IMenuItemViewModel
    {
        string Title { get; }
        string IconSource {get;}
        int OrderIndex { get; }

        Type TargetType { get; }
        int? ObjectID { get; }

        double ControlHeight { get; set; }
        bool IsSelected { get; set; }
        string AutomationId { get; }
        
    }
}
