/*
 * Loads every other IExternalApplication in the assembly when App is constructed, then forwards
 * OnStartup and OnShutdown to each one. Each forwarded call is logged and journalled, and any
 * exception is shown in a message box rather than stopping the remaining modules. Around this
 * loader sit helpers that App and the modules share: static accessors that build Revit application
 * objects outside a command, a JSON settings store in a Resources folder, licence queries routed
 * through one API controller, and a file logger that writes only when its file already exists.
 * ProgressBarView runs an action over a collection and appears only once the job outlasts
 * TimeToOpen, then pumps messages at most every TimeToUpdate milliseconds.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using System.Windows;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using System.Reflection;
using Autodesk.Windows;
using System.Windows.Interop;
using zalrator.Revit.UI;
using Resources;
namespace ElectricalSystemCommands
{
    internal static class DistinctByHelpers
    {
        /// <summary>
        /// Lazily yields each element whose key has not been seen yet, so the first of any
        /// duplicates wins and source order is kept. Keys use TKey's default equality. The set is
        /// created per enumeration, so enumerating the result twice starts from an empty set each
        /// time.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
            }
        }
    }
}
namespace Autodesk.Revit.DB
{
    public static class MEPModelExtension
    {
        public static ISet<ElectricalSystem> GetAssignedElectricalSystems(this MEPModel mepModel)
        {
            // OfType drops any entry that is not an ElectricalSystem and the HashSet removes
            // duplicates; the caller gets a new set, so changing it does not change the model's
            // collection.
            return new HashSet<ElectricalSystem>(mepModel.AssignedElectricalSystems.OfType<ElectricalSystem>());
        }

        public static ISet<ElectricalSystem> GetElectricalSystems(this MEPModel mepModel)
        {
            return new HashSet<ElectricalSystem>(mepModel.ElectricalSystems.OfType<ElectricalSystem>());
        }
    }
}
namespace Autodesk.Revit.UI
{
    public static class RevitApplication
    {
        /// <summary>
        /// A fresh RibbonItemEventArgs exposes a UIApplication, which lets static code reach the
        /// running session without command data; it is read once, at type initialization.
        /// </summary>
        private static readonly UIApplication uiApplication = new RibbonItemEventArgs().Application;
        /// <summary>
        /// Must stay below uiApplication: static initializers run in text order, and if this ran
        /// first, UIApplication would be null and GetType would throw during type initialization.
        /// </summary>
        private static readonly UIControlledApplication uiControlledApplication = GetUIControlledApplication();
        public static UIApplication UIApplication => uiApplication;
        public static UIControlledApplication UIControlledApplication => uiControlledApplication;
        public static bool IsInContext => IsContextUI(UIApplication);
        private static UIControlledApplication GetUIControlledApplication()
        {
            // Invokes the non-public instance constructor that takes a UIApplication; if no such
            // constructor exists, the null-conditional leaves the result null instead of throwing.
            return typeof(UIControlledApplication).GetConstructor(
              BindingFlags.NonPublic | BindingFlags.Instance, null,
              new Type[] { UIApplication.GetType() }, null)
              ?.Invoke(new object[] { UIApplication }) as UIControlledApplication;
        }

        /// <summary>
        /// Subscribing to Idling is rejected with an exception outside a valid API context, so a
        /// completed add-and-remove means API calls are allowed right now. Any exception reads as
        /// false, and the handler is removed at once so nothing stays subscribed.
        /// </summary>
        private static bool IsContextUI(UIApplication application)
        {
            try
            {
                application.Idling += Idling;
                application.Idling -= Idling;
                return true;
            }
            catch { }
            return false;
        }
        private static void Idling(object sender, IdlingEventArgs e) { }
    }
    public static class RevitDBApplication
    {
        private static readonly Autodesk.Revit.ApplicationServices.Application application = GetApplication();
        /// <summary>
        /// Relies on application being initialized first, which its earlier declaration guarantees.
        /// </summary>
        private static readonly Autodesk.Revit.ApplicationServices.ControlledApplication controlledApplication = GetControlledApplication();
        public static Autodesk.Revit.ApplicationServices.Application Application => application;
        public static Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication => controlledApplication;
        private static Autodesk.Revit.ApplicationServices.Application GetApplication()
        {
            return new RibbonItemEventArgs().Application.Application;
        }
        private static Autodesk.Revit.ApplicationServices.ControlledApplication GetControlledApplication()
        {
            // Same reflection pattern as RevitApplication; yields null when the non-public
            // constructor is absent.
            return typeof(Autodesk.Revit.ApplicationServices.ControlledApplication).GetConstructor(
              BindingFlags.NonPublic | BindingFlags.Instance, null,
              new Type[] { Application.GetType() }, null)
              ?.Invoke(new object[] { Application }) as Autodesk.Revit.ApplicationServices.ControlledApplication;
        }
    }
}
namespace zalrator.ElectricalUtils
{
    public class Configuration
    {
        /// <summary>
        /// Every call reads or writes the file directly, with no in-memory cache, so a change
        /// written by other code is seen on the next Get.
        /// </summary>
        private static readonly FileResourcesJson<ConfigurationData> fileResourcesJson = new FileResourcesJson<ConfigurationData>(StringPool.GetString0());
        public static bool Set(ConfigurationData data)
        {
            return fileResourcesJson.Set(data);
        }
        /// <summary>
        /// Read-modify-write: loads current data or defaults, lets the action change it in place,
        /// then writes the whole object back; true only if the write succeeded.
        /// </summary>
        public static bool Update(Action<ConfigurationData> action)
        {
            return fileResourcesJson.Update(action);
        }
        public static ConfigurationData Get()
        {
            return fileResourcesJson.Get();
        }
    }
    public class ConfigurationData
    {
        public bool PanelModifyEnabled { get => panelModifyEnabled; set => panelModifyEnabled = value; }
        /// <summary>
        /// Defaults to true, so a missing file or one without this property leaves panel
        /// modification enabled: Newtonsoft only assigns properties present in the JSON.
        /// </summary>
        private bool panelModifyEnabled = true;
    }
    /// <summary>
    /// The new() constraint lets Get return a default-constructed T when the file is missing,
    /// unreadable or holds the JSON literal null.
    /// </summary>
    public class FileResourcesJson<T> : FileResourcesBase where T : class, new()
    {
        private readonly string name;
        public FileResourcesJson(string fileName)
        {
            name = fileName;
        }
        public bool Set(T data)
        {
            return SetFileJson<T>(name, data);
        }
        public bool Update(Action<T> action)
        {
            T data = Get();
            action?.Invoke(data);
            return Set(data);
        }
        public T Get()
        {
            T data = GetFileJson<T>(name);
            data ??= new T();
            return data;
        }
    }
    public abstract class FileResourcesBase
    {
        private const string folderResources = "Resources";
        protected string GetFilePath(string name)
        {
            return System.IO.Path.Combine(GetResources(), name);
        }
        /// <summary>
        /// Walks up at most five levels from the assembly's folder, looking for a folder whose name
        /// starts with the assembly file name, ignoring case. It falls back to the assembly's own
        /// folder if none matches. For example, with C:\Addins\Foo.bundle\Contents\Foo.dll it
        /// checks Contents, then Foo.bundle, which starts with Foo, so settings go under
        /// Foo.bundle.
        /// </summary>
        protected string GetDirectory()
        {
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string folderName = System.IO.Path.GetFileNameWithoutExtension(location);
            string directory = System.IO.Path.GetDirectoryName(location);
            string directoryClean = directory;
            for (int i = 0; i < 5; i++)
            {
                if (System.IO.Path.GetFileName(directoryClean).StartsWith(folderName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return directoryClean;
                }
                directoryClean = System.IO.Path.GetDirectoryName(directoryClean);
            }
            return directory;
        }
        /// <summary>
        /// Creates the Resources folder on demand; since every read and write passes through here,
        /// even reading a missing file leaves an empty folder behind.
        /// </summary>
        protected string GetResources()
        {
            string resources = System.IO.Path.Combine(GetDirectory(), folderResources);
            if (!System.IO.Directory.Exists(resources))
            {
                System.IO.Directory.CreateDirectory(resources);
            }
            return resources;
        }
        /// <summary>
        /// An unreadable file gives default(T); malformed JSON is not caught here, so the
        /// deserializer's exception reaches Get and its callers.
        /// </summary>
        protected T GetFileJson<T>(string name)
        {
            string read = GetFile(name);
            if (read == null)
                return default;
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(read);
        }
        protected bool SetFileJson<T>(string name, T data)
        {
            // Newtonsoft defaults, no indentation; the whole file is replaced on each save.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            return SetFile(name, json);
        }
        protected string GetFile(string name)
        {
            string path = GetFilePath(name);
            return Read(path);
        }
        protected bool SetFile(string name, string text)
        {
            string path = GetFilePath(name);
            return Write(path, text);
        }
        /// <summary>
        /// Any I/O failure, including a missing file, becomes null, which GetFileJson treats as no
        /// data.
        /// </summary>
        protected string Read(string path)
        {
            try
            {
                return System.IO.File.ReadAllText(path);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Failure is reported as false rather than thrown; that value is what Set and Update
        /// return.
        /// </summary>
        protected bool Write(string path, string text)
        {
            try
            {
                System.IO.File.WriteAllText(path, text, System.Text.Encoding.UTF8);
                return true;
            }
            catch { }
            return false;
        }
    }
}
namespace ElectricalSystemCommands
{
    /// <summary>
    /// One shared controller backs every licence, info and file-service query, so setup done on it,
    /// such as the URI set in ApplicationStartup, is seen by all callers.
    /// </summary>
    internal static class ApiHost
    {
        private static readonly zalrator.Revit.Api.IApiController apiController = new zalrator.Revit.Api.ApiController();
        public static zalrator.Revit.Api.IApiController GetApiController() => apiController;
        public static zalrator.Revit.Api.Services.IFileService GetFileService2() => GetApiController().GetFileService();
        /// <summary>
        /// True only when both preview checks pass; an exception in either counts as false, so the
        /// caller falls through to the controller's own check.
        /// </summary>
        private static bool IsPreviewUnlocked()
        {
            try
            {
                if (IsPreviewReleaseNotLoggedIn() && IsVersionDifferent()) return true;
            }
            catch { }
            return false;
        }
        private static bool IsPreviewReleaseNotLoggedIn() => zalrator.Revit.Api.Revit.RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
        /// <summary>
        /// Ordinal string comparison of the two version strings reported for this assembly.
        /// </summary>
        private static bool IsVersionDifferent() => zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(ApiHost).Assembly) != zalrator.Revit.Api.AssemblyExtension.GetVersion(typeof(ApiHost).Assembly);
        public static bool IsUnlicensed() => !HasLicense();
        public static bool HasLicense() => AssemblyCheckFull();
        /// <summary>
        /// HasLicense, IsActivated and IsNotLicensed all reduce to this: the preview check first,
        /// then the controller's Check.
        /// </summary>
        private static bool AssemblyCheckFull()
        {
            if (IsPreviewUnlocked()) return true;

            return GetApiController().Check();
        }
        public static bool IsNotFull() => !IsFull2();
        public static bool IsFull2() => AssemblyCheckPartial();
        /// <summary>
        /// Same order as AssemblyCheckFull, but the final answer comes from the controller's IsFull
        /// instead of Check.
        /// </summary>
        private static bool AssemblyCheckPartial()
        {
            if (IsPreviewUnlocked()) return true;

            return GetApiController().IsFull();
        }
        public static string GetAppName() => zalrator.Revit.Api.AssemblyExtension.GetApp(typeof(ApiHost).Assembly);
        public static string GetVersionString() => zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(ApiHost).Assembly);
        /// <summary>
        /// Uses the same StringPool separator the logger places between a type and its text.
        /// </summary>
        public static string GetFullName() => GetAppName() + StringPool.GetString2() + GetVersionString();
        public static void ShowInfo() => GetApiController().Show(GetAppName() + Environment.NewLine + GetVersionString());
        public static bool IsActivated() => HasLicense();
        public static bool IsNotLicensed() => !HasLicense();
    }
}
namespace zalrator.ElectricalUtils
{
    public static class ApiLanguage
    {
        public static Autodesk.Revit.ApplicationServices.LanguageType LanguageEnglish() =>
               Autodesk.Revit.ApplicationServices.LanguageType.English_USA;
        public static Autodesk.Revit.ApplicationServices.LanguageType LanguageBrazilian() =>
            Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese;
        public static bool IsLanguageBrazilian() => zalrator.Revit.UI.LanguageExtension.IsBrazilianPortuguese;
    }
    [App.AppLoader]
    public class App : Autodesk.Revit.UI.IExternalApplication
    {
        public string Name => "zalrator.ElectricalUtils";
        /// <summary>
        /// Static, so the list is shared by all App instances, and each new App replaces it with
        /// newly created modules.
        /// </summary>
        private static System.Collections.Generic.IList<Autodesk.Revit.UI.IExternalApplication> externalApplications;
        public System.Collections.Generic.IList<Autodesk.Revit.UI.IExternalApplication> ExternalApplications => externalApplications;
        /// <summary>
        /// Modules are created in the constructor, before OnStartup is forwarded; Logger.Initialize
        /// runs first so the loading itself can be logged.
        /// </summary>
        public App()
        {
            Logger.Initialize();
            Logger.WriteLine("External", string.Format("{0}", GetType()));
            Load();
        }
        private void Load()
        {
            var externalApplicationType = typeof(Autodesk.Revit.UI.IExternalApplication);
            // Takes every type here that implements IExternalApplication, skips App itself and
            // Obsolete types, and creates each through its parameterless constructor. ToList
            // forces creation now, so a type without such a constructor makes this constructor
            // throw. Start order follows GetTypes, which has no defined order.
            var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => externalApplicationType.IsAssignableFrom(type))
                .Where(type => type != GetType())
                .Where(CheckStartup)
                .Select(type => Activator.CreateInstance(type) as Autodesk.Revit.UI.IExternalApplication);
            externalApplications = types.ToList();
        }
        private bool CheckStartup(Type type)
        {
            return !type.GetCustomAttributes().Any(attribute => attribute.GetType().Equals(typeof(System.ObsoleteAttribute)));
        }
        private bool CheckAddinManager(UIControlledApplication controlled)
        {
            // Forwarding depends only on this name: either of the first two StringPool prefixes
            // forwards, otherwise the third suffix blocks, and any other name forwards.
            string addInName = controlled.ActiveAddInId.GetAddInName();
            Logger.WriteLine("AddInManager", addInName ?? "NULL");
            if (addInName.StartsWith(StringPool.GetString12()))
                return true;

            if (addInName.StartsWith(StringPool.GetString13()))
                return true;

            if (addInName.EndsWith(StringPool.GetString14()))
                return false;

            return true;
        }
        /// <summary>
        /// Logs the text first, then shows it owned by Revit's main window when that handle maps to
        /// a WPF Window, else unowned. Errors while showing are swallowed so the calling loop keeps
        /// going.
        /// </summary>
        private void ShowMessageBox(string text)
        {
            Logger.WriteLine(text);
            try
            {
                var parent = System.Windows.Interop.HwndSource
                    .FromHwnd(Autodesk.Windows.ComponentManager.ApplicationWindow)?.RootVisual as Window;
                if (parent != null)
                    MessageBox.Show(parent, text);
                else
                    MessageBox.Show(text);
            }
            catch { }
        }
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // The try sits inside the loop, so every module is started even if an earlier one
            // throws. Startup always returns Succeeded, so module failures surface only in the
            // message box and log.
            if (CheckAddinManager(application))
            {
                foreach (var external in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine("External", string.Format("{0}({1})", external, external.GetHashCode()));
                        application.ControlledApplication.WriteJournalComment(string.Format(StringPool.GetString7(), external), false);
                        external.OnStartup(application);
                    }
                    catch (Exception ex)
                    {
                        ShowMessageBox(ex.ToString());
                    }
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // Modules shut down in the same order they were started, not reversed, and one failing
            // does not skip the rest.
            if (CheckAddinManager(application))
            {
                foreach (var external in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine("Shutdown", string.Format("{0}({1})", external, external.GetHashCode()));
                        application.ControlledApplication.WriteJournalComment(string.Format(StringPool.GetString9(), external), false);
                        external.OnShutdown(application);
                    }
                    catch (Exception ex)
                    {
                        ShowMessageBox(ex.ToString());
                    }
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Logging is opt-in: nothing is written unless a file named after this namespace plus a
        /// StringPool extension already sits beside the assembly, or Initialize is called with
        /// createFile.
        /// </summary>
        public static class Logger
        {
            const string ext = ".log";
            private static string GetName() => typeof(Logger).Namespace;
            public static string Location
            {
                get
                {
                    string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    return System.IO.Path.GetDirectoryName(assemblyPath);
                }
            }
            public static string FilePath => System.IO.Path.Combine(Location, GetName() + StringPool.GetString279());

            public static void WriteLine(Exception ex) => WriteLine(StringPool.GetString280(), string.Format("{0}", ex));
            public static void WriteLine(string type, string text) => WriteLine(type + StringPool.GetString2() + text);
            public static void WriteLine(string text)
            {
                if (System.IO.File.Exists(FilePath))
                {
                    Write(FilePath, text);
                }
            }
            /// <summary>
            /// Starts each session with a fresh log: an existing file, or any call with createFile,
            /// is deleted and re-created with a header line. The non-short-circuit | gives the same
            /// result as || here, and any error is ignored.
            /// </summary>
            public static void Initialize(bool createFile = false)
            {
                try
                {
                    if (System.IO.File.Exists(FilePath) | createFile)
                    {
                        System.IO.File.Delete(FilePath);
                        Write(FilePath, StringPool.GetString281());
                    }
                }
                catch { }
            }
            /// <summary>
            /// Opens, appends and closes the file for every line, so no handle stays open between
            /// writes; each line is stamped with local time through a StringPool format.
            /// </summary>
            private static void Write(string path, string text)
            {
                using (System.IO.StreamWriter w = System.IO.File.AppendText(path))
                {
                    text = string.Format(StringPool.GetString282(), DateTime.Now, text);
                    w.WriteLine(text);
                }
            }
        }
        public class AppLoaderAttribute : System.Attribute
        {
            public AppLoaderAttribute()
            {
            }
        }
    }
}
namespace ElectricalSystemCommands
{
    /// <summary>
    /// Found by App's type scan like any other module; it prepares the shared controller at startup
    /// and tells it to finish at shutdown.
    /// </summary>
    internal class ApplicationStartup : Autodesk.Revit.UI.IExternalApplication
    {
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            zalrator.Revit.Aps.Instance.Initialize();

            ApiHost.GetApiController()
                .UpdateUri(StringPool.GetString15());

            return Autodesk.Revit.UI.Result.Succeeded;
        }
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            ApiHost.GetApiController()
                .Finish();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
namespace zalrator.ElectricalUtils.Views
{
    public partial class ProgressBarView : Window, IDisposable
    {
        /// <summary>
        /// Both are milliseconds checked against the stopwatch: the window stays hidden until
        /// TimeToOpen passes, then messages are pumped at most once per TimeToUpdate.
        /// </summary>
        public double TimeToUpdate { get => timeToUpdate; set => timeToUpdate = value; }
        public double TimeToOpen { get => timeToOpen; set => timeToOpen = value; }
        private System.Diagnostics.Stopwatch stopwatch { get => stopwatchField; set => stopwatchField = value; }
        private System.Diagnostics.Stopwatch stopwatchField;
        public bool IsClosed { get; private set; }
        #region ProgressView
        private double timeToUpdate = 200;
        private double timeToOpen = 1000;
        /// <summary>
        /// The stopwatch starts here, so time spent before Run is called counts toward TimeToOpen.
        /// </summary>
        public ProgressBarView(string title = null)
        {
            InitializeComponent();
            InitializeWindow();
            InitializeStopwatch();
            Icon = StringPool.GetString16().GetBitmapSource();
            Title = title ?? StringPool.GetString17();
            // Setting IsClosed on Closed is how Run learns the user closed the window, and it ends
            // the loop after the current item.
            Closed += (s, e) => IsClosed = true;
        }
        private void InitializeStopwatch()
        {
            stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
        }
        public bool Run<T>(string title, System.Collections.Generic.IEnumerable<T> collection, Action<T> action)
        {
            Title = title;
            return Run<T>(collection, action);
        }
        /// <summary>
        /// Returns true when the window is closed, either before starting or during the loop.
        /// Count() walks the collection to size the bar and foreach walks it again, so a lazy
        /// sequence runs twice. With 300 ms per item, the window appears after the fourth item,
        /// since 1200 ms &gt; 1000.
        /// </summary>
        public bool Run<T>(System.Collections.Generic.IEnumerable<T> collection, Action<T> action)
        {
            if (IsClosed) return IsClosed;
            progressBar.Value = 0;
            progressBar.Maximum = collection.Count();
            foreach (var item in collection)
            {
                action?.Invoke(item);
                if (this.StepValue())
                    break;
            }
            return IsClosed;
        }
        /// <summary>
        /// Shows the window once TimeToOpen has elapsed and restarts the stopwatch so update timing
        /// begins when it appears. It returns true only when the window is already active, so the
        /// step that first shows it never pumps messages.
        /// </summary>
        private bool StartShow()
        {
            if (IsClosed)
                return false;
            if (this.IsActive)
                return true;
            if (this.stopwatch.ElapsedMilliseconds > this.timeToOpen)
            {
                this.Show();
                this.stopwatch.Restart();
            }
            return false;
        }
        /// <summary>
        /// Messages are pumped only while the window is active, which is the only way a close click
        /// gets processed during the loop; the bar advances by step either way.
        /// </summary>
        private bool StepValue(double step = 1)
        {
            if (StartShow())
            {
                if (this.stopwatch.ElapsedMilliseconds > this.timeToUpdate)
                {
                    DoEvents();
                    this.stopwatch.Restart();
                }
            }
            progressBar.Value += step;
            return IsClosed;
        }
        private void DoEvents()
        {
            // Processes pending Windows messages on this thread, then re-applies the wait cursor.
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }
        /// <summary>
        /// Closes only if still open, so disposing after the user closed the window does nothing
        /// more.
        /// </summary>
        public void Dispose()
        {
            if (!IsClosed)
            {
                this.Close();
            }
        }
        private void InitializeWindow()
        {
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            this.ShowInTaskbar = false;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            var wih = new WindowInteropHelper(this);
            // Setting Owner to Revit's main window handle keeps the progress window above Revit.
            wih.Owner = ComponentManager.ApplicationWindow;
        }
        #endregion ProgressView
    }
}
