/*
 * A stack layout used as a menu row, whose background shows whether its bound menu item is
 * selected. Changes to the bindable IsSelected, NormalColor and SelectedColor properties, or to
 * the binding context, call SetBackgroundColor. That method picks SelectedColor or NormalColor
 * from the view model's own IsSelected value.
 */
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    public class MenuItemView : StackLayout
    {
        public MenuItemView()
        {
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected),
                                    typeof(bool),
                                    typeof(MenuItemView),
                                    false);

        public Color NormalColor
        {
            get { return (Color)GetValue(NormalColorProperty); }
            set { SetValue(NormalColorProperty, value); }
        }

        public static readonly BindableProperty NormalColorProperty =
            BindableProperty.Create(nameof(NormalColor),
                                    typeof(Color),
                                    typeof(MenuItemView),
                                    Color.Transparent);

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor),
                                    typeof(Color),
                                    typeof(MenuItemView),
                                    Color.Transparent);

        /// <summary>
        /// Recomputes the background whenever one of its inputs changes, so the colour matches the
        /// state whatever order the bindings are applied in.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsSelected) ||
                propertyName == nameof(NormalColor) ||
                propertyName == nameof(SelectedColor) ||
                propertyName == nameof(BindingContext))
            {
                SetBackgroundColor();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            SetBackgroundColor();
        }

        /// <summary>
        /// Reads IsSelected from the binding context, not from this view's IsSelected property,
        /// which only serves as a trigger. When the context is not an IMenuItemViewModel, the
        /// background is left unchanged.
        /// </summary>
        private void SetBackgroundColor()
        {
            if (BindingContext is IMenuItemViewModel mi)
            {
                BackgroundColor = mi.IsSelected ? SelectedColor : NormalColor;
            }
        }
    }
}
