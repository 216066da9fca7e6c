/*
 * Base for behaviors that add a tap recognizer to a control and run TappedCommand only while
 * IsControlEnabled is true. On attach it stores the control, subscribes to its
 * BindingContextChanged and adds a TapGestureRecognizer. Each context change copies the control's
 * BindingContext into the behavior, so IsControlEnabled and TappedCommand bind against the same
 * source as the control. Subclasses read CurrentControl in their own OnPropertyChanged to show the
 * flag on the control, and detaching removes the recognizer and both handlers.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public abstract class AbstractBindableIsEnabledBehavior<T> : Behavior<T> where T : View
    {
        /// <summary>
        /// Defaults to false, so taps do nothing until a binding or setter turns it on; TwoWay lets
        /// a value set on the behavior flow back to the source.
        /// </summary>
        public static readonly BindableProperty IsControlEnabledProperty =
            BindableProperty.Create(nameof(IsControlEnabled), typeof(bool), typeof(AbstractBindableIsEnabledBehavior<T>), false, BindingMode.TwoWay);

        public bool IsControlEnabled
        {
            get { return (bool)GetValue(IsControlEnabledProperty); }
            set { SetValue(IsControlEnabledProperty, value); }
        }

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(AbstractBindableIsEnabledBehavior<T>), null, BindingMode.OneWay);

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        /// <summary>
        /// Kept in a field so OnDetachingFrom removes the same recognizer instance that
        /// OnAttachedTo added.
        /// </summary>
        TapGestureRecognizer _tapGestureRecognizer;

        protected T CurrentControl
        {
            get
            {
                return _currentControl;
            }
        }

        private T _currentControl;

        protected override void OnAttachedTo(T aControl)
        {
            _currentControl = aControl;
            aControl.BindingContextChanged += OnBindingContextChanged;

            // Tap Gesture
            _tapGestureRecognizer = new TapGestureRecognizer();
            _tapGestureRecognizer.Tapped += OnTapped;
            aControl.GestureRecognizers.Add(_tapGestureRecognizer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.BindingContext = _currentControl.BindingContext;
        }

        protected override void OnDetachingFrom(T aControl)
        {
            // Clearing the control first makes OnTapped's null check reject any late tap, and the
            // subclasses' CurrentControl checks stop them touching the control.
            _currentControl = null;
            _tapGestureRecognizer.Tapped -= OnTapped;
            aControl.GestureRecognizers.Remove(_tapGestureRecognizer);
            aControl.BindingContextChanged -= OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        void OnTapped(object sender, EventArgs e)
        {
            // All four checks must pass, and the command runs with a null parameter, the same
            // value CanExecute was asked about.
            if (_currentControl != null && IsControlEnabled && TappedCommand != null && TappedCommand.CanExecute(null))
                TappedCommand.Execute(null);
        }
    }

    public class BindableIsEnabledBehavior : AbstractBindableIsEnabledBehavior<View>
    {
    }
}
