// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs headless platform services on
// the main looper; FormsAppCompatActivity loads the application, raises page lifecycle, enables
// pages for dialogs (which wait for an answer in HeadlessPlatform.Dialogs); renderers are found
// through ExportRenderer and draw on an Android.Graphics canvas.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Looper.PrepareMainLooper();
            if (!IsInitialized)
            {
                HeadlessPlatform.Install();
                IsInitialized = true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return self.IsDefault
                ? new global::Android.Graphics.Color(0, 0, 0, 255)
                : new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public global::Android.Views.View View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        /// <summary>
        /// The native control is drawn straight onto the renderer's canvas instead of being added
        /// as a child view, as Xamarin.Forms does.
        /// </summary>
        protected override void OnDraw(global::Android.Graphics.Canvas canvas)
        {
            Control?.Draw(canvas);
        }
    }

    public static class Platform
    {
        /// <summary>The renderer registered for the element's type, bound to it; null if none.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var rendererType = Registrar.Registered.GetHandlerTypeForObject(element);
            if (rendererType == null)
            {
                // Returns null for an element with no registered renderer, whereas Xamarin.Forms
                // falls back to a default renderer.
                return null;
            }

            var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            HeadlessPlatform.Attach(application);
            application.SendStart();
        }

        /// <summary>
        /// Only sleep is sent here; OnResume is not overridden, so unlike Xamarin.Forms the
        /// application never receives a resume.
        /// </summary>
        protected override void OnPause()
        {
            _application?.SendSleep();
            base.OnPause();
        }
    }

    /// <summary>A dialog shown by a page, waiting for the user's answer.</summary>
    public class Dialog
    {
        private readonly Action<string> _answer;

        internal Dialog(string aKind, string aTitle, string aMessage, IEnumerable<string> aButtons, Action<string> anAnswer)
        {
            Kind = aKind;
            Title = aTitle;
            Message = aMessage;
            Buttons = aButtons.Where(b => b != null).ToList();
            _answer = anAnswer;
        }

        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Presses a button (null dismisses the dialog).</summary>
        public void Answer(string aButton)
        {
            HeadlessPlatform.Dialogs.Remove(this);
            _answer(aButton);
        }
    }

    /// <summary>The platform part of the stand-in: services, page lifecycle and dialogs.</summary>
    public static class HeadlessPlatform
    {
        public static readonly Size ScreenSize = new Size(360, 640);

        public static ObservableCollection<Dialog> Dialogs { get; } = new ObservableCollection<Dialog>();

        /// <summary>Addresses opened in the browser; the host prints them.</summary>
        public static event Action<Uri> UriOpened;

        internal static void Install()
        {
            var assemblies = LoadAssembliesBesideProgram();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.ExtraAssemblies = assemblies;
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportFontAttribute) });
            // Instead of native dialogs, alerts, action sheets and prompts are queued in Dialogs
            // until Answer is called; an alert's result is true only when its accept button is
            // pressed.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(HeadlessPlatform), Page.AlertSignalName, (page, a) =>
                Dialogs.Add(new Dialog("Alert", a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b != null && b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(HeadlessPlatform), Page.ActionSheetSignalName, (page, a) =>
                Dialogs.Add(new Dialog("ActionSheet", a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }), a.SetResult)));
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(HeadlessPlatform), Page.PromptSignalName, (page, a) =>
                Dialogs.Add(new Dialog("Prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.SetResult)));
        }

        /// <summary>The app's assemblies must be loaded before DependencyService first scans.</summary>
        private static Assembly[] LoadAssembliesBesideProgram()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetName().Name != name.Name))
                    {
                        Assembly.Load(name);
                    }
                }
                catch (BadImageFormatException)
                {
                }
            }

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Forms.Core"))
                .ToArray();
        }

        /// <summary>Does for the application what the Android platform does for it.</summary>
        internal static void Attach(Application application)
        {
            application.DescendantAdded += (s, e) => Enable(e.Element);
            EnableTree(application);
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    EnableTree(application.MainPage);
                    Appear(application.MainPage);
                }
            };
            if (application.MainPage != null)
            {
                Appear(application.MainPage);
            }
        }

        private static readonly ConditionalWeakTable<ListView, List<Cell>> ListRows = new ConditionalWeakTable<ListView, List<Cell>>();

        /// <summary>The list's rows, made from its items as Android's list makes them; a row stays while its item does.</summary>
        public static List<Cell> Rows(ListView aList)
        {
            var items = ((ITemplatedItemsView<Cell>)aList).TemplatedItems;
            var kept = ListRows.GetOrCreateValue(aList);
            var rows = Enumerable.Range(0, items.Count).Select(i => i < kept.Count && kept[i].BindingContext == items.ListProxy[i] ? kept[i] : items[i]).ToList();
            kept.Clear();
            kept.AddRange(rows);
            return rows;
        }

        /// <summary>As Android's list does: each row's view is set up and laid out across the list, at the row's height.</summary>
        public static void LayoutRows(ListView aList)
        {
            foreach (var row in Rows(aList).OfType<ViewCell>())
            {
                EnableTree(row.View);
                var height = row.Height > 0 ? row.Height : aList.RowHeight > 0 ? aList.RowHeight : row.View.Measure(aList.Width, double.PositiveInfinity).Request.Height;
                row.View.Layout(new Rectangle(0, 0, aList.Width, height));
            }
        }

        private static void EnableTree(Element anElement)
        {
            Enable(anElement);
            foreach (var child in ((IElementController)anElement).LogicalChildren.ToList())
            {
                EnableTree(child);
            }
        }

        private static void Enable(Element anElement)
        {
            if (anElement is VisualElement visual)
            {
                if (visual.IsPlatformEnabled)
                {
                    return;
                }

                visual.IsPlatformEnabled = true;
                // As a renderer does when its view gains or loses the focus.
                visual.FocusChangeRequested += (s, e) =>
                {
                    ((IVisualElementController)visual).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
                    e.Result = true;
                };
            }

            switch (anElement)
            {
                case ScrollView scrollView:
                    scrollView.ScrollToRequested += (s, e) => ((IScrollViewController)scrollView).SendScrollFinished();
                    break;
                case NavigationPage navigationPage:
                    navigationPage.Pushed += (s, e) =>
                    {
                        navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault()?.SendDisappearing();
                        e.Page.SendAppearing();
                    };
                    navigationPage.Popped += (s, e) =>
                    {
                        e.Page.SendDisappearing();
                        navigationPage.CurrentPage?.SendAppearing();
                    };
                    break;
                case MasterDetailPage masterDetailPage:
                    masterDetailPage.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        {
                            masterDetailPage.Detail?.SendDisappearing();
                        }
                    };
                    masterDetailPage.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        {
                            masterDetailPage.Detail?.SendAppearing();
                        }
                    };
                    break;
            }
        }

        private static void Appear(Page aPage)
        {
            if (aPage is MasterDetailPage masterDetailPage)
            {
                masterDetailPage.Detail?.SendAppearing();
            }
            else
            {
                aPage.SendAppearing();
            }
        }

        internal static void OpenUri(Uri anUri) => UriOpened?.Invoke(anUri);

        private sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            /// <summary>
            /// Always Light here; Xamarin.Forms on Android follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => Looper.MainLooper.PostDelayed(interval, callback);

            public Ticker CreateTicker() => new HeadlessTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            /// <summary>
            /// Every name gives Color.Default here, while Xamarin.Forms on Android looks up the
            /// Android colour of that name.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
                }
            }

            /// <summary>
            /// Throws NotSupportedException, whereas the Android platform returns an isolated store
            /// for the app.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => OpenUri(uri);

            public void QuitApplication()
            {
            }

            /// <summary>Text takes about half its font size per character; other views need no room of their own.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text;
                double fontSize;
                switch (view)
                {
                    case Label label: text = label.Text; fontSize = label.FontSize; break;
                    case Button button: text = button.Text; fontSize = button.FontSize; break;
                    case Entry entry: text = entry.Text ?? entry.Placeholder ?? " "; fontSize = entry.FontSize; break;
                    case Picker picker: text = picker.SelectedItem?.ToString() ?? " "; fontSize = picker.FontSize; break;
                    case Switch _: return new SizeRequest(new Size(50, 30));
                    default: return new SizeRequest(new Size(0, 0));
                }

                var width = (text ?? string.Empty).Length * fontSize * 0.55;
                var lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max(1, Math.Ceiling(width / widthConstraint));
                return new SizeRequest(new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint), lines * fontSize * 1.4));
            }
        }

        private sealed class HeadlessTicker : Ticker
        {
            /// <summary>
            /// SystemEnabled is false and EnableTimer starts nothing, so no ticks are ever sent,
            /// unlike Android's ticker, which ticks with the display frames.
            /// </summary>
            public override bool SystemEnabled => false;

            protected override void DisableTimer()
            {
            }

            protected override void EnableTimer()
            {
            }
        }

        private sealed class HeadlessDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed at 360×640 units times density 2 (720×1280 px) in this stub, rather than the
            /// device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(ScreenSize.Width * ScalingFactor, ScreenSize.Height * ScalingFactor);

            public override Size ScaledScreenSize => ScreenSize;

            public override double ScalingFactor => Context.ScreenDensity;
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var dictionary = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                {
                    // Each device style is an empty Label style here, where Android fills them
                    // from the platform's text appearances.
                    dictionary[key] = new Style(typeof(Label));
                }

                return dictionary;
            }
        }

        private sealed class Deserializer : IDeserializer
        {
            private IDictionary<string, object> _properties = new Dictionary<string, object>();

            /// <summary>
            /// Properties live only in this object's memory and are copied on save, so they are
            /// lost with the process; Xamarin.Forms writes them to a file in the app's storage.
            /// </summary>
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(_properties);

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                _properties = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }
    }
}
