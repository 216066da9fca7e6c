// Stand-in for Android (Mono.Android), Java and AndroidX: the members that the Android head
// calls. Resources answer from the app's Resources/values XML (embedded in the app assembly) by
// the ids of its Resource class; files live in the platform's data folder, which is
// Environment.SpecialFolder.LocalApplicationData (XDG_DATA_HOME) here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            AbsolutePath = Path.GetFullPath(pathname);
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly CultureInfo _culture;

        private Locale(CultureInfo aCulture)
        {
            _culture = aCulture;
        }

        /// <summary>The device locale: the process culture, English (US) where none is set.</summary>
        public static Locale Default => new Locale(string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? new CultureInfo("en-US") : CultureInfo.CurrentCulture);

        public string Language => _culture.TwoLetterISOLanguageName;

        public override string ToString() => _culture.Name.Replace('-', '_');
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API 33 and release "13" in this stub, whereas Android reports the running
            /// device's version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;

            public static string Release => "13";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain managed cast here, which throws InvalidCastException for any type the object
        /// does not derive from; Xamarin.Android's JavaCast converts through the Java object's type
        /// instead.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uri;

        private Uri(string aUri)
        {
            _uri = aUri;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>
        /// Relies on System.Uri, so reading Path throws here for a string that is not an absolute
        /// URI, while Android's Uri.parse accepts it and getPath returns its path part.
        /// </summary>
        public string Path => new System.Uri(_uri).LocalPath;

        public override string ToString() => _uri;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// A NetworkInfo is returned even when no network is up, where Android returns null.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}

namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            // Always 720×1280 px at density 2 in this stub, not the real display.
            outMetrics.WidthPixels = Context.ScreenWidthPixels;
            outMetrics.HeightPixels = Context.ScreenHeightPixels;
            outMetrics.Density = Context.ScreenDensity;
        }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Window
    {
        /// <summary>There is no window to paint here.</summary>
        public void SetBackgroundDrawable(Drawable drawable)
        {
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => Context.Resources;

        /// <summary>Position inside the parent, in pixels; 0 for a control filling its renderer.</summary>
        public float GetX() => 0;

        public float GetY() => 0;

        /// <summary>Nothing is on a screen here: the view is drawn anew whenever it is drawn.</summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// Only OnDraw runs; Android's View.Draw also paints the background, children and
        /// decorations.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas)
        {
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas)
        {
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;
        private readonly ToastLength _duration;

        private Toast(string aText, ToastLength aDuration)
        {
            _text = aText;
            _duration = aDuration;
        }

        /// <summary>What the screen shows; the host prints it.</summary>
        public static event Action<string, ToastLength> Shown;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => Shown?.Invoke(_text, _duration);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        private readonly Assembly _app;

        internal AssetManager(Assembly anApp)
        {
            _app = anApp;
        }

        /// <summary>Opens a file of the app's Assets folder.</summary>
        public Stream Open(string fileName)
        {
            // A missing asset throws System.IO.FileNotFoundException here; in Xamarin.Android it
            // is Java.IO.FileNotFoundException.
            return _app.GetManifestResourceStream("Assets/" + fileName) ?? throw new FileNotFoundException(fileName);
        }
    }

    /// <summary>
    /// The app's resources: names and ids from its Resource class, values from its
    /// Resources/values XML files.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        private readonly Assembly _app;
        private readonly Type _resourceClass;
        private readonly List<XElement> _values;

        internal Resources(Assembly anApp)
        {
            _app = anApp;
            _resourceClass = anApp.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null);
            _values = anApp.GetManifestResourceNames()
                .Where(n => n.StartsWith("Resources/values/", StringComparison.Ordinal))
                .SelectMany(n => XDocument.Load(anApp.GetManifestResourceStream(n)).Root.Elements())
                .ToList();
        }

        public DisplayMetrics DisplayMetrics => new DisplayMetrics { WidthPixels = Context.ScreenWidthPixels, HeightPixels = Context.ScreenHeightPixels, Density = Context.ScreenDensity };

        /// <summary>The id of a resource of the given type ("string", "array", "layout"), 0 if none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored: ids are only looked up in the app's own Resource class.
            var kind = _resourceClass.GetNestedType(char.ToUpperInvariant(defType[0]) + defType.Substring(1));
            return kind?.GetField(name) is FieldInfo field ? (int)field.GetRawConstantValue() : 0;
        }

        public string GetString(int id) => Value("string", id).Value;

        public string[] GetStringArray(int id) => Value("string-array", id).Elements("item").Select(i => i.Value).ToArray();

        private XElement Value(string anElement, int anId)
        {
            var kind = anElement == "string" ? "String" : "Array";
            var name = _resourceClass.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == anId)?.Name;
            return _values.FirstOrDefault(v => v.Name.LocalName == anElement && (string)v.Attribute("name") == name)
                   ?? throw new NotFoundException($"Resource ID #0x{anId:x}");
        }

        internal AssetManager Assets => new AssetManager(_app);
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        NewTask = 0x10000000,
        ClearWhenTaskReset = 0x80000,
        GrantReadUriPermission = 0x1
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        /// <summary>
        /// The action is dropped here, and SetAction ignores its argument too, unlike Android,
        /// which stores it on the intent.
        /// </summary>
        public Intent(string action)
        {
        }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string ConnectivityService = "connectivity";

        internal const int ScreenWidthPixels = 720;
        internal const int ScreenHeightPixels = 1280;
        internal const float ScreenDensity = 2f;

        private Resources _resources;

        /// <summary>Another app started for an intent (e.g. a PDF viewer); the host prints it.</summary>
        public static event Action<Intent> ActivityStarted;

        /// <summary>The app: the assembly of the activity, which holds its resources and manifest.</summary>
        protected virtual Assembly AppAssembly => GetType().Assembly;

        public string PackageName => (string)XDocument.Load(AppAssembly.GetManifestResourceStream("AndroidManifest.xml")).Root.Attribute("package");

        public Resources Resources => _resources ?? (_resources = new Resources(AppAssembly));

        public AssetManager Assets => Resources.Assets;

        public string GetString(int resId) => Resources.GetString(resId);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WindowService: return new Android.Views.WindowManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                default: return null;
            }
        }

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Android", "data", PackageName, "files", type ?? string.Empty);
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }

        /// <summary>
        /// Only raises ActivityStarted; it never throws ActivityNotFoundException when no app
        /// handles the intent, as Android does.
        /// </summary>
        public void StartActivity(Intent intent) => ActivityStarted?.Invoke(intent);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class Application
    {
        /// <summary>The application context: the running activity here.</summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Application.Context = this;
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>What Android does to start the activity.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnResume();
        }

        /// <summary>What Android does when the activity is closed.</summary>
        public void PerformDestroy()
        {
            OnPause();
            OnDestroy();
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Any file is accepted and mapped under a fixed "files" segment; AndroidX's
            // FileProvider maps it by the paths configured for the authority and throws
            // IllegalArgumentException for a file outside them.
            return Android.Net.Uri.Parse($"content://{authority}/files{new System.Uri(file.AbsolutePath).AbsolutePath}");
        }
    }
}
