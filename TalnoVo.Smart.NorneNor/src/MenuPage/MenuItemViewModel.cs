/*
 * Defines the menu item view models. A base class carries the title, target page type, order and
 * selection state, and notifies bindings when the selection changes. Thin subclasses tag items by
 * interface: one adds an object id and one adds HTML document data. A separator implements the
 * menu interface on its own with fixed empty values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    /// <summary>
    /// Bazowy model MenuItemu, nie powinien być stosowany bezpośrednio, lecz za podstawę dla innych
    /// </summary>
	public class MenuItemViewModelBase : INotifyPropertyChanged, IMenuItemViewModel
	{
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public int OrderIndex { get; set; }
        public virtual int? ObjectID => null;
        public double ControlHeight { get; set; }

        private bool _isSelected = false;

        public bool IsSelected
        {
            get => _isSelected;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                _isSelected = value; OnPropertyChanged();
            }
        }

        /// <summary>
        /// zwracamy klasę widoku (może być null) i index
        /// </summary>
        public string AutomationId => TargetType?.Name + "_" + OrderIndex.ToString();

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class CommonMenuItemViewModel : MenuItemViewModelBase, ICommonMenuItem
    {
    }

    public class ProjectMenuItemViewModel : MenuItemViewModelBase, IProjectMenuItem
    {
    }

	public class HtmlViewerMenuItemViewModel : MenuItemViewModelBase, IHtmlViewerMenuItem, ICommonMenuItem
	{
        public string HtmlDataName { get; set; }
        public string PageTitle { get; set; }
	}

    public class WithIdMenuItemViewModel : MenuItemViewModelBase, IWithIdMenuItem
    {
        public int Id { get; set; }
        /// <summary>
        /// Exposes Id as ObjectID; it is the only class here whose ObjectID is not null.
        /// </summary>
        public override int? ObjectID => Id;
    }

    /// <summary>
    /// Implements the menu interface directly, with no change notification; its title, target type
    /// and automation id are always null.
    /// </summary>
    public class SeparatorMenuItemViewModel : ICommonMenuItem
    {
        public string IconSource => null;

        public int OrderIndex { get; set; }

        public Type TargetType => null;

        public string Title => null;

        public int? ObjectID => null;

        public double ControlHeight { get; set; }

        /// <summary>
        /// Height is 2 units on iOS and 1 on other platforms.
        /// </summary>
        public double SeparatorHeightRequest => Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? 2 : 1;

        /// <summary>
        /// Always reports false and ignores assignments, so a separator never shows as selected.
        /// </summary>
        public bool IsSelected { get => false; set { } }

        public string AutomationId => null;
    }
}
