/*
 * Slides an element up or down between two Y translations, and ShowControl picks which one. The
 * behavior copies its element's BindingContext into itself so that all four properties can be
 * bound. After attach, any change to ShowControl, ShownYPosition or HiddenYPosition starts a
 * TranslateTo animation that lasts Duration milliseconds. Changes made before attach or after
 * detach are ignored because the element reference is null then.
 */
using System;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public class BottomAnimatedSlideBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty ShownYPositionProperty =
            BindableProperty.Create(nameof(ShownYPosition), typeof(int), typeof(BottomAnimatedSlideBehavior), 0, BindingMode.OneWay);

        public int ShownYPosition
        {
            get { return (int)GetValue(ShownYPositionProperty); }
            set { SetValue(ShownYPositionProperty, value); }
        }

        public static readonly BindableProperty HiddenYPositionProperty =
            BindableProperty.Create(nameof(HiddenYPosition), typeof(int), typeof(BottomAnimatedSlideBehavior), 0, BindingMode.OneWay);

        public int HiddenYPosition
        {
            get { return (int)GetValue(HiddenYPositionProperty); }
            set { SetValue(HiddenYPositionProperty, value); }
        }

        public static readonly BindableProperty ShowControlProperty =
            BindableProperty.Create(nameof(ShowControl), typeof(bool), typeof(BottomAnimatedSlideBehavior), false, BindingMode.OneWay);

        public bool ShowControl
        {
            get { return (bool)GetValue(ShowControlProperty); }
            set { SetValue(ShowControlProperty, value); }
        }

        /// <summary>
        /// Read only when a move starts; changing Duration alone does not move the element.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(int), typeof(BottomAnimatedSlideBehavior), 0, BindingMode.OneWay);

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        VisualElement VisualElement { get; set; }

        protected override void OnAttachedTo(VisualElement aControl)
        {
            VisualElement = aControl;
            aControl.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Runs on every context change of the element, so bindings on ShowControl and the
        /// positions re-evaluate against the element's data, which can then trigger the animation
        /// below.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.BindingContext = VisualElement.BindingContext;
        }

        protected override void OnDetachingFrom(VisualElement aControl)
        {
            VisualElement = null;
            aControl.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (VisualElement != null)
            {
                // Example: with ShownYPosition 0, HiddenYPosition 300 and Duration 250, setting
                // ShowControl to false moves TranslationY to 300 over 250 ms, and setting it to
                // true brings it back to 0. X is always animated to 0, and the returned task is
                // not awaited.
                if (propertyName == ShowControlProperty.PropertyName ||
                    propertyName == ShownYPositionProperty.PropertyName ||
                    propertyName == HiddenYPositionProperty.PropertyName)
                    VisualElement.TranslateTo(0, ShowControl ? ShownYPosition : HiddenYPosition, (uint)Duration);
            }
        }
    }
}
