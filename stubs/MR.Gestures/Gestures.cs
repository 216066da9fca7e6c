// Stand-in for the MR.Gestures library (not served here): the layouts and views with the gesture
// commands that the app binds, and the event arguments those commands receive. There is no touch
// screen here; the host raises a gesture on a view with Gestures.Raise.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    /// <summary>
    /// Gives the layout views bindable gesture commands and lets the host fire them through
    /// Gestures.Raise. Raise looks up the "&lt;gesture&gt;CommandProperty" and
    /// "&lt;gesture&gt;CommandParameterProperty" static fields by reflection, so a gesture name
    /// works only on a view class that declares a matching field. Only StackLayout declares a
    /// command parameter, so the commands on the other views receive the event arguments.
    /// MR.Gestures itself has no Raise, and its BoxView takes gesture commands as its layouts do,
    /// while this BoxView has none.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        /// <summary>Where the gesture happened, in the view's coordinates.</summary>
        public Point Center { get; set; }
    }

    public class TapEventArgs : GestureEventArgs
    {
    }

    public class LongPressEventArgs : GestureEventArgs
    {
    }

    public class DownUpEventArgs : GestureEventArgs
    {
    }

    public class SwipeEventArgs : GestureEventArgs
    {
    }

    public class PanEventArgs : GestureEventArgs
    {
        /// <summary>The distance moved since the previous pan event.</summary>
        public Point DeltaDistance { get; set; }
    }

    public class PinchEventArgs : GestureEventArgs
    {
        /// <summary>The scale change since the previous pinch event.</summary>
        public double DeltaScale { get; set; } = 1;
    }

    public static class Gestures
    {
        internal static BindableProperty Command<T>(string aName) => BindableProperty.Create(aName, typeof(ICommand), typeof(T));

        /// <summary>
        /// Raises a gesture (Tapped, LongPressed, Panning, Panned, Pinching, Pinched, Swiped,
        /// Down, Up) on a view: its command gets the command parameter, if one is set, else the
        /// event arguments. Returns false when the view has no such command bound.
        /// </summary>
        public static bool Raise(BindableObject aView, string aGesture, GestureEventArgs anArgs)
        {
            var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var commandProperty = aView.GetType().GetField(aGesture + "CommandProperty", flags)?.GetValue(null) as BindableProperty;
            var parameterProperty = aView.GetType().GetField(aGesture + "CommandParameterProperty", flags)?.GetValue(null) as BindableProperty;
            var command = commandProperty == null ? null : aView.GetValue(commandProperty) as ICommand;
            var parameter = parameterProperty == null ? null : aView.GetValue(parameterProperty);
            parameter = parameter ?? anArgs;
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }
    }

    public class AbsoluteLayout : Xamarin.Forms.AbsoluteLayout
    {
        public static readonly BindableProperty TappedCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(TappedCommand));
        public static readonly BindableProperty LongPressedCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(LongPressedCommand));
        public static readonly BindableProperty PanningCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(PanningCommand));
        public static readonly BindableProperty PannedCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(PannedCommand));
        public static readonly BindableProperty PinchingCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(PinchingCommand));
        public static readonly BindableProperty PinchedCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(PinchedCommand));
        public static readonly BindableProperty SwipedCommandProperty = Gestures.Command<AbsoluteLayout>(nameof(SwipedCommand));

        public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }
        public ICommand LongPressedCommand { get => (ICommand)GetValue(LongPressedCommandProperty); set => SetValue(LongPressedCommandProperty, value); }
        public ICommand PanningCommand { get => (ICommand)GetValue(PanningCommandProperty); set => SetValue(PanningCommandProperty, value); }
        public ICommand PannedCommand { get => (ICommand)GetValue(PannedCommandProperty); set => SetValue(PannedCommandProperty, value); }
        public ICommand PinchingCommand { get => (ICommand)GetValue(PinchingCommandProperty); set => SetValue(PinchingCommandProperty, value); }
        public ICommand PinchedCommand { get => (ICommand)GetValue(PinchedCommandProperty); set => SetValue(PinchedCommandProperty, value); }
        public ICommand SwipedCommand { get => (ICommand)GetValue(SwipedCommandProperty); set => SetValue(SwipedCommandProperty, value); }
    }

    public class StackLayout : Xamarin.Forms.StackLayout
    {
        public static readonly BindableProperty TappedCommandProperty = Gestures.Command<StackLayout>(nameof(TappedCommand));
        public static readonly BindableProperty TappedCommandParameterProperty = BindableProperty.Create(nameof(TappedCommandParameter), typeof(object), typeof(StackLayout));
        public static readonly BindableProperty DownCommandProperty = Gestures.Command<StackLayout>(nameof(DownCommand));
        public static readonly BindableProperty UpCommandProperty = Gestures.Command<StackLayout>(nameof(UpCommand));

        public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }
        public object TappedCommandParameter { get => GetValue(TappedCommandParameterProperty); set => SetValue(TappedCommandParameterProperty, value); }
        public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }
        public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }
    }

    public class ContentView : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty TappedCommandProperty = Gestures.Command<ContentView>(nameof(TappedCommand));
        public static readonly BindableProperty PanningCommandProperty = Gestures.Command<ContentView>(nameof(PanningCommand));

        public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }
        public ICommand PanningCommand { get => (ICommand)GetValue(PanningCommandProperty); set => SetValue(PanningCommandProperty, value); }
    }

    public class BoxView : Xamarin.Forms.BoxView
    {
    }
}
