// Part of the host: the phone's screen and touch, as text. It starts the app's MainActivity,
// prints what the current page shows and performs the user's input on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Widget;
using TalnoVo.Smart.NorneNor_Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public class Phone
    {
        public const string Help = "commands (ID#N names the N-th of several; a type name such as Switch#2 works too): screen | tap ID-or-text | type ID-or-text TEXT | pick ID-or-text OPTION | row LIST-ID N | menu | open MENU-ENTRY | back | answer BUTTON | wait SECONDS | gesture ID Tapped|LongPressed|Panning|Panned|Pinching|Pinched|Swiped|Down|Up [X Y [DX DY | SCALE]] | png FOLDER | quit";

        private readonly List<string> _events = new List<string>();
        private MainActivity _activity;

        public Application App => Application.Current;

        public MasterDetailPage Main => App.MainPage as MasterDetailPage;

        /// <summary>The page on screen: the detail page, or the menu while it is shown.</summary>
        public Page CurrentPage => Main == null ? App.MainPage : Main.IsPresented ? Main.Master : (Main.Detail as NavigationPage)?.CurrentPage ?? Main.Detail;

        public void Start()
        {
            Toast.Shown += OnToast;
            Context.ActivityStarted += OnActivityStarted;
            HeadlessPlatform.UriOpened += OnUriOpened;
            _activity = new MainActivity();
            _activity.PerformCreate(null);
            Pump();
        }

        public void Stop()
        {
            _activity.PerformDestroy();
            Pump();
            Toast.Shown -= OnToast;
            Context.ActivityStarted -= OnActivityStarted;
            HeadlessPlatform.UriOpened -= OnUriOpened;
        }

        private void OnToast(string aText, ToastLength aLength) => _events.Add("toast: " + aText);

        private void OnActivityStarted(Intent anIntent) => _events.Add($"opened {anIntent.Data} ({anIntent.Type})");

        private void OnUriOpened(Uri anUri) => _events.Add("browser: " + anUri);

        /// <summary>Lets the app's queued work, timers and background answers run.</summary>
        public void Pump(double aSeconds = 0.3) => Looper.MainLooper.Pump(TimeSpan.FromSeconds(aSeconds));

        public bool PumpUntil(Func<bool> aCondition, double aSeconds = 10) => Looper.MainLooper.Pump(TimeSpan.FromSeconds(aSeconds), aCondition);

        public string Execute(string aCommandLine)
        {
            var parts = aCommandLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts.Length > 0 ? parts[0] : string.Empty;
            var argument = parts.Length > 1 ? parts[1] : null;
            var rest = parts.Length > 2 ? parts[2] : null;
            try
            {
                switch (command)
                {
                    case "screen": break;
                    case "tap": Tap(Find(argument + (rest == null ? "" : " " + rest))); break;
                    case "type": Type(Find(argument), rest ?? string.Empty); break;
                    case "pick": Pick((Picker)Find(argument), rest); break;
                    case "row": Row((ListView)Find(argument), int.Parse(rest)); break;
                    case "menu": Main.IsPresented = !Main.IsPresented; break;
                    case "open": Open(argument + (rest == null ? "" : " " + rest)); break;
                    case "back": Main.SendBackButtonPressed(); break;
                    case "answer": Answer(argument + (rest == null ? "" : " " + rest)); break;
                    case "wait": Pump(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "gesture": Gesture(Find(argument), rest); break;
                    case "png": return string.Join(Environment.NewLine, SaveDrawings(argument ?? "."));
                    default: return Help;
                }
            }
            catch (Exception e)
            {
                _events.Add("cannot: " + e.Message);
            }

            Pump();
            return Screen();
        }

        public string Screen()
        {
            Layout();
            var text = new StringBuilder();
            var page = CurrentPage;
            text.AppendLine($"== {page.Title} ({page.GetType().Name}) ==");
            foreach (var item in page.ToolbarItems)
            {
                text.AppendLine($"  toolbar [{item.AutomationId}] \"{item.Text}\"");
            }

            Describe(page, text, "  ");
            foreach (var dialog in HeadlessPlatform.Dialogs)
            {
                text.AppendLine($"  DIALOG {dialog.Kind} \"{dialog.Title}\" {dialog.Message} -> {string.Join(" | ", dialog.Buttons)}");
            }

            foreach (var line in _events)
            {
                text.AppendLine("  " + line);
            }

            _events.Clear();
            while (Looper.MainLooper.Errors.TryDequeue(out var error))
            {
                text.AppendLine("  ERROR " + error.GetType().Name + ": " + error.Message);
            }

            return text.ToString();
        }

        private void Layout()
        {
            var page = CurrentPage;
            page.Layout(new Rectangle(Point.Zero, HeadlessPlatform.ScreenSize));

            foreach (var list in Elements(page).OfType<ListView>().ToList())
            {
                HeadlessPlatform.LayoutRows(list);
            }
        }

        private static IEnumerable<Element> Children(Element anElement)
        {
            if (anElement is ListView)
            {
                return Enumerable.Empty<Element>();
            }

            return ((IElementController)anElement).LogicalChildren;
        }

        /// <summary>Every element on the page that is shown, list rows included.</summary>
        public IEnumerable<Element> Elements(Element aRoot = null)
        {
            aRoot = aRoot ?? CurrentPage;
            if (aRoot is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return aRoot;
            if (aRoot is Page page)
            {
                foreach (var item in page.ToolbarItems)
                {
                    yield return item;
                }
            }

            var children = aRoot is ListView list ? HeadlessPlatform.Rows(list).Cast<Element>() : Children(aRoot);
            foreach (var child in children.ToList())
            {
                foreach (var element in Elements(child))
                {
                    yield return element;
                }
            }
        }

        private void Describe(Element anElement, StringBuilder aText, string anIndent)
        {
            if (anElement is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            // An entry inside a control takes the control's AutomationId.
            var automationId = anElement.AutomationId;
            for (var parent = anElement.Parent; automationId == null && anElement is Entry && parent != null && !(parent is Page); parent = parent.Parent)
            {
                automationId = parent.AutomationId;
            }

            var id = string.IsNullOrEmpty(automationId) ? "" : $"[{automationId}] ";
            switch (anElement)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    aText.AppendLine($"{anIndent}label {id}\"{label.Text}\"");
                    break;
                case Entry entry:
                    aText.AppendLine($"{anIndent}entry {id}\"{entry.Text}\" ({entry.Placeholder}){(entry.IsEnabled ? "" : " disabled")}");
                    break;
                case Button button:
                    aText.AppendLine($"{anIndent}button {id}\"{button.Text}\"{(button.IsEnabled ? "" : " disabled")}");
                    break;
                case Switch toggle:
                    aText.AppendLine($"{anIndent}switch {id}{(toggle.IsToggled ? "on" : "off")}");
                    break;
                case Picker picker:
                    aText.AppendLine($"{anIndent}picker {id}\"{(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")}\" of: {string.Join(" | ", picker.Items)}");
                    break;
                case WebView web when web.Source is UrlWebViewSource source:
                    aText.AppendLine($"{anIndent}web {id}{source.Url}");
                    break;
                case ActivityIndicator busy when busy.IsRunning:
                    aText.AppendLine($"{anIndent}busy {id}");
                    break;
                case ListView list:
                    aText.AppendLine($"{anIndent}list {id}");
                    var rows = HeadlessPlatform.Rows(list);
                    for (var i = 0; i < rows.Count; i++)
                    {
                        aText.AppendLine($"{anIndent}  row {i}{(Equals(list.SelectedItem, rows[i].BindingContext) ? " (selected)" : "")}:");
                        Describe(rows[i], aText, anIndent + "    ");
                    }

                    return;
            }

            if (anElement.GetType().GetProperty("UnderlayImageBytes") == null && anElement.GetType().Namespace?.EndsWith("StoreyImageView") == true && anElement.GetType().GetProperty("Name")?.GetValue(anElement) is string name)
            {
                aText.AppendLine($"{anIndent}{anElement.GetType().Name} {id}\"{name}\"");
            }

            foreach (var child in Children(anElement).ToList())
            {
                Describe(child, aText, anIndent);
            }
        }

        /// <summary>An element of the screen by AutomationId, else by its text; "KEY#N" is the N-th (from 0) of several.</summary>
        public Element Find(string aKey)
        {
            var elements = Elements().ToList();
            var hash = aKey.LastIndexOf('#');
            if (hash > 0 && int.TryParse(aKey.Substring(hash + 1), out var n))
            {
                var name = aKey.Substring(0, hash);
                return elements.Where(e => e.AutomationId == name || Text(e) == name || e.GetType().Name == name).ElementAtOrDefault(n)
                       ?? throw new ArgumentException($"nothing named \"{aKey}\" on the screen");
            }

            return elements.FirstOrDefault(e => e.AutomationId == aKey)
                   ?? elements.FirstOrDefault(e => string.Equals(Text(e), aKey, StringComparison.OrdinalIgnoreCase))
                   ?? throw new ArgumentException($"nothing named \"{aKey}\" on the screen");
        }

        private static string Text(Element anElement)
        {
            switch (anElement)
            {
                case Label label: return label.Text;
                case Button button: return button.Text;
                case ToolbarItem item: return item.Text;
                case Entry entry: return entry.Placeholder;
                default: return null;
            }
        }

        public void Tap(Element anElement)
        {
            switch (anElement)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case Cell cell when cell.Parent is ListView list:
                    list.NotifyRowTapped(HeadlessPlatform.Rows(list).IndexOf(cell), cell);
                    return;
            }

            for (var element = anElement; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer recognizer)
                {
                    recognizer.SendTapped(view);
                    return;
                }

                if (MR.Gestures.Gestures.Raise(element, "Tapped", new MR.Gestures.TapEventArgs()))
                {
                    return;
                }

                if (element is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(HeadlessPlatform.Rows(list).IndexOf(cell), cell);
                    return;
                }
            }

            throw new ArgumentException("nothing happens on a tap there");
        }

        public void Type(Element anElement, string aText)
        {
            var entry = anElement as Entry ?? Elements(anElement).OfType<Entry>().First();
            if (!entry.IsEnabled)
            {
                throw new ArgumentException("the entry is disabled");
            }

            entry.Focus();
            ((IEntryController)entry).SendCompleted();
            entry.Text = aText;
            ((IEntryController)entry).SendCompleted();
            entry.Unfocus();
        }

        public void Pick(Picker aPicker, string anOption)
        {
            var index = aPicker.Items.ToList().FindIndex(o => string.Equals(o, anOption, StringComparison.OrdinalIgnoreCase));
            aPicker.SelectedIndex = index >= 0 ? index : int.Parse(anOption);
        }

        public void Row(ListView aList, int anIndex)
        {
            var rows = HeadlessPlatform.Rows(aList);
            aList.NotifyRowTapped(anIndex, rows[anIndex]);
        }

        /// <summary>Opens a side-menu entry, as a tap on it in the menu does.</summary>
        public void Open(string aTitle)
        {
            var menuList = Elements(Main.Master).OfType<ListView>().First();
            var rows = HeadlessPlatform.Rows(menuList);
            var index = rows.FindIndex(r => Elements(r).OfType<Label>().Any(l => string.Equals(l.Text, aTitle, StringComparison.OrdinalIgnoreCase))
                                            || r.BindingContext?.GetType().GetProperty("AutomationId")?.GetValue(r.BindingContext) as string == aTitle);
            if (index < 0)
            {
                throw new ArgumentException($"no menu entry \"{aTitle}\"");
            }

            menuList.SelectedItem = rows[index].BindingContext;
        }

        public void Answer(string aButton)
        {
            var dialog = HeadlessPlatform.Dialogs.FirstOrDefault() ?? throw new ArgumentException("no dialog is shown");
            dialog.Answer(dialog.Buttons.FirstOrDefault(b => string.Equals(b, aButton, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>A gesture with its point, and the move or scale it carries.</summary>
        public void Gesture(Element anElement, string anArguments)
        {
            var values = (anArguments ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            double Value(int i) => values.Length > i ? double.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture) : 0;
            var gesture = values[0];
            var center = new Point(Value(1), Value(2));
            MR.Gestures.GestureEventArgs args;
            switch (gesture)
            {
                case "Panning":
                case "Panned":
                    args = new MR.Gestures.PanEventArgs { Center = center, DeltaDistance = new Point(Value(3), Value(4)) };
                    break;
                case "Pinching":
                case "Pinched":
                    args = new MR.Gestures.PinchEventArgs { Center = center, DeltaScale = values.Length > 3 ? Value(3) : 1 };
                    break;
                case "LongPressed":
                    args = new MR.Gestures.LongPressEventArgs { Center = center };
                    break;
                case "Swiped":
                    args = new MR.Gestures.SwipeEventArgs { Center = center };
                    break;
                case "Down":
                case "Up":
                    args = new MR.Gestures.DownUpEventArgs { Center = center };
                    break;
                default:
                    args = new MR.Gestures.TapEventArgs { Center = center };
                    break;
            }

            for (var element = anElement; element != null; element = element.Parent)
            {
                if (MR.Gestures.Gestures.Raise(element, gesture, args))
                {
                    return;
                }
            }

            throw new ArgumentException($"nothing handles {gesture} there");
        }

        /// <summary>Saves each custom-drawn view of the page (those with a renderer) as a PNG; returns the files.</summary>
        public IEnumerable<string> SaveDrawings(string aFolder)
        {
            Layout();
            Directory.CreateDirectory(aFolder);
            var index = 0;
            var files = new List<string>();
            foreach (var element in Elements().OfType<VisualElement>().ToList())
            {
                using var bitmap = Draw(element);
                if (bitmap == null)
                {
                    continue;
                }

                var file = Path.Combine(aFolder, $"{index++:00}_{element.GetType().Name}.png");
                using (var stream = File.Create(file))
                {
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                }

                files.Add(file);
            }

            return files;
        }

        /// <summary>The drawing of the element's renderer on a bitmap of its size, in screen pixels; null when it has no renderer.</summary>
        public Android.Graphics.Bitmap Draw(VisualElement anElement)
        {
            var renderer = Platform.CreateRendererWithContext(anElement, _activity);
            if (renderer == null)
            {
                return null;
            }

            var density = renderer.View.Resources.DisplayMetrics.Density;
            var width = anElement.Width > 0 ? anElement.Width : anElement.WidthRequest;
            var height = anElement.Height > 0 ? anElement.Height : anElement.HeightRequest;
            var bitmap = Android.Graphics.Bitmap.CreateBitmap(Math.Max(1, (int)(width * density)), Math.Max(1, (int)(height * density)));
            using (var canvas = new Android.Graphics.Canvas(bitmap))
            {
                renderer.View.Draw(canvas);
            }

            return bitmap;
        }
    }
}
