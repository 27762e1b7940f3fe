// The device: plays the Android system's part for the app (data folders, package manager, activities and their
// lifecycle, toasts and sounds, started intents), is its screen, touch, back key, readers and camera, and runs the
// typed commands. The app keeps static state, so one device runs per process at a time; Start resets what the
// device itself owns (its hooks, activities, screen state), not the app's statics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace AndroidDevice
{
    public sealed class Device
    {
        public const string EmdkPackage = "com.symbol.emdk.emdkservice";
        public const string EmdkVersion = "9.1";

        static readonly string[] FolderVariables = { "HOME", "XDG_DATA_HOME", "XDG_DOCUMENTS_DIR", "XDG_CONFIG_HOME", "XDG_CACHE_HOME" };
        static readonly object RunningLock = new object();
        static Device running;

        readonly object outputLock = new object();
        int idlePoolThreads;
        readonly List<string> reports = new List<string>();
        readonly List<Activity> activities = new List<Activity>();
        readonly Dictionary<string, string> savedVariables = new Dictionary<string, string>();
        StringBuilder capture;
        UiLoop loop;
        bool noEmdk;
        bool paused;
        Assembly appAssembly;

        /// <summary>What the device prints, a report or a screen (which spans lines) at a time, as it happens.</summary>
        public event Action<string> Printed;

        /// <summary>How long after the last work on the main thread or the network the app counts as settled.</summary>
        public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>The longest the device waits for the app to settle after a command.</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>The folder that holds the app's files (the process's home and data folders while it runs).</summary>
        public string DataDirectory { get; private set; }

        /// <summary>Toasts, sounds, started intents and main-thread exceptions, as printed, oldest first.</summary>
        public IReadOnlyList<string> Reports
        {
            get
            {
                lock (outputLock)
                {
                    return reports.ToList();
                }
            }
        }

        /// <summary>The activity in front.</summary>
        public Activity Activity
        {
            get { return loop?.Invoke(() => activities.LastOrDefault()); }
        }

        public Application App
        {
            get { return Application.Current; }
        }

        /// <summary>The page on the screen.</summary>
        public Page CurrentPage
        {
            get { return loop?.Invoke(() => Platform.CurrentPage); }
        }

        /// <summary>The alerts and action sheets open (AlertArguments, ActionSheetArguments), oldest first.</summary>
        public IReadOnlyList<object> Dialogs
        {
            get { return loop?.Invoke(() => Platform.Dialogs.ToList()); }
        }

        /// <summary>Runs func on the app's main thread (to read or change the app's state as the app would).</summary>
        public T OnMainThread<T>(Func<T> func)
        {
            return loop.Invoke(func);
        }

        public void OnMainThread(Action action)
        {
            loop.Invoke(action);
        }

        /// <summary>
        /// Points the home and data folders at dataDirectory, starts the main thread, runs the activity marked
        /// MainLauncher (in appAssembly, else in the assemblies beside the device), waits for its first screen and
        /// returns what was printed.
        /// </summary>
        public string Start(string dataDirectory = "device-data", bool noEmdk = false, Assembly appAssembly = null)
        {
            lock (RunningLock)
            {
                if (running != null)
                {
                    throw new InvalidOperationException("A device is already running in this process; stop it first.");
                }
                running = this;
            }

            try
            {
                DataDirectory = Path.GetFullPath(dataDirectory);
                Directory.CreateDirectory(DataDirectory);
                foreach (string name in FolderVariables)
                {
                    savedVariables[name] = System.Environment.GetEnvironmentVariable(name);
                }
                // On Linux, Personal (where the app keeps downloaded updates) is XDG_DOCUMENTS_DIR, else
                // HOME/Documents; LocalApplicationData (Diamant.sdb) is XDG_DATA_HOME. Both are DIR, as on Android
                // both are the app's files folder.
                System.Environment.SetEnvironmentVariable("HOME", DataDirectory);
                System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDirectory);
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataDirectory, ".config"));
                System.Environment.SetEnvironmentVariable("XDG_CACHE_HOME", Path.Combine(DataDirectory, ".cache"));

                this.noEmdk = noEmdk;
                HttpMonitor monitor = HttpMonitor.Instance;
                Type launcher = FindLauncher(appAssembly);
                this.appAssembly = launcher.Assembly;

                Platform.Reset();
                activities.Clear();
                paused = false;
                lock (outputLock)
                {
                    reports.Clear();
                }
                DeviceHost.ApplicationContext = new Android.App.Application();
                DeviceHost.FindPackage = FindPackage;
                DeviceHost.Report = Report;
                DeviceHost.StartActivity = StartActivity;

                idlePoolThreads = BusyPoolThreads();
                loop = new UiLoop(e => Report("exception on main thread: " + e));
                return Capture(() =>
                {
                    loop.Invoke(() => Launch(launcher));
                    // The first screen: settled, and a Forms page shown (the launcher may start another activity).
                    DateTime deadline = DateTime.UtcNow + SettleTimeout;
                    do
                    {
                        Settle(deadline - DateTime.UtcNow);
                    }
                    while (DateTime.UtcNow < deadline && loop.Invoke(() => Platform.Activity == null || Platform.CurrentPage == null));
                    PrintScreen();
                });
            }
            catch (Exception)
            {
                Stop();
                throw;
            }
        }

        /// <summary>Pauses the activity in front, stops the main thread and gives back the folders and hooks.</summary>
        public void Stop()
        {
            try
            {
                loop?.Invoke(() =>
                {
                    Activity front = activities.LastOrDefault();
                    if (front != null && !paused)
                    {
                        Lifecycle(() => DeviceHost.PauseActivity(front));
                    }
                    Platform.Reset();
                    Application.SetCurrentApplication(null);
                });
            }
            finally
            {
                loop?.Stop();
                loop = null;
                activities.Clear();
                DeviceHost.StartActivity = null;
                DeviceHost.Report = null;
                DeviceHost.FindPackage = null;
                DeviceHost.ApplicationContext = null;
                foreach (KeyValuePair<string, string> variable in savedVariables)
                {
                    System.Environment.SetEnvironmentVariable(variable.Key, variable.Value);
                }
                savedVariables.Clear();
                lock (RunningLock)
                {
                    if (running == this)
                    {
                        running = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one command, lets the app settle, prints the screen, and returns all that was printed meanwhile.
        /// </summary>
        public string Run(string command)
        {
            if (loop == null)
            {
                throw new InvalidOperationException("The device is not running.");
            }
            if (loop.IsUiThread)
            {
                throw new InvalidOperationException("Commands are typed from outside the main thread.");
            }
            command = (command ?? "").Trim();
            string verb = command.Split(' ')[0];
            string rest = command.Length > verb.Length ? command.Substring(verb.Length + 1).Trim() : "";
            return Capture(() =>
            {
                switch (verb)
                {
                    case "":
                    case "screen":
                        break;
                    case "tap":
                        Print(OnMain(() => Tap(rest)));
                        break;
                    case "type":
                        Print(OnMain(() => Type(rest)));
                        break;
                    case "enter":
                        Print(OnMain(() => Enter(rest)));
                        break;
                    case "scan":
                        (string symbology, string data) = SplitField(rest);
                        Print(Scan(symbology, data.Replace("\\x1d", "\u001d")));
                        break;
                    case "back":
                        // An open alert takes the back key (it closes as cancelled); else the activity does.
                        OnMain(() =>
                        {
                            if (!Platform.DismissDialog())
                            {
                                activities.LastOrDefault()?.OnBackPressed();
                            }
                            return null;
                        });
                        break;
                    case "answer":
                        Print(OnMain(() => Platform.AnswerDialog(rest) ? null : "answer: no open alert has a button " + rest));
                        break;
                    case "wait":
                        double seconds = double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double s) ? s : 1;
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        break;
                    case "pause":
                        OnMain(Pause);
                        break;
                    case "resume":
                        OnMain(Resume);
                        break;
                    case "quit":
                        Stop();
                        return;
                    default:
                        Print("unknown command: " + command);
                        return;
                }
                Settle(SettleTimeout);
                PrintScreen();
            });
        }

        /// <summary>"WORD REST" or "\"WORDS\" REST".</summary>
        static (string, string) SplitField(string text)
        {
            if (text.StartsWith("\"", StringComparison.Ordinal))
            {
                int end = text.IndexOf('"', 1);
                if (end > 0)
                {
                    return (text.Substring(1, end - 1), text.Substring(end + 1).TrimStart());
                }
            }
            int space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1));
        }

        string Capture(Action action)
        {
            var text = new StringBuilder();
            lock (outputLock)
            {
                capture = text;
            }
            try
            {
                action();
            }
            finally
            {
                lock (outputLock)
                {
                    capture = null;
                }
            }
            return text.ToString();
        }

        void Print(string text)
        {
            if (text == null)
            {
                return;
            }
            text = text.TrimEnd('\n', '\r');
            lock (outputLock)
            {
                capture?.Append(text).Append('\n');
            }
            Printed?.Invoke(text);
        }

        void Report(string text)
        {
            lock (outputLock)
            {
                reports.Add(text);
            }
            Print(text);
        }

        void PrintScreen()
        {
            Print(loop.Invoke(() =>
            {
                Platform.Realize();
                return Screen.Print(Platform.CurrentPage, Platform.Dialogs);
            }));
        }

        /// <summary>
        /// Waits until the main thread has nothing to do, no work waits for or runs on a pool thread and no HTTP
        /// request is in flight for QuietPeriod, or until timeout has passed.
        /// </summary>
        void Settle(TimeSpan timeout)
        {
            DateTime deadline = DateTime.UtcNow + timeout;
            HttpMonitor http = HttpMonitor.Instance;
            while (DateTime.UtcNow < deadline)
            {
                DateTime last = loop.LastActivity > http.LastActivity ? loop.LastActivity : http.LastActivity;
                if (loop.IsIdle && http.InFlight <= 0 && ThreadPool.PendingWorkItemCount == 0 && BusyPoolThreads() <= idlePoolThreads && DateTime.UtcNow - last >= QuietPeriod)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>Pool threads at work: the app's background work (database, readers) and whatever the host process
        /// already had at work when the device started (idlePoolThreads).</summary>
        static int BusyPoolThreads()
        {
            ThreadPool.GetMaxThreads(out int maxWorkers, out _);
            ThreadPool.GetAvailableThreads(out int freeWorkers, out _);
            return maxWorkers - freeWorkers;
        }

        // The system's part.

        Type FindLauncher(Assembly assembly)
        {
            IEnumerable<Assembly> candidates = assembly != null ? new[] { assembly } : AssembliesBeside();
            foreach (Assembly candidate in candidates)
            {
                Type[] types;
                try
                {
                    types = candidate.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if (typeof(Activity).IsAssignableFrom(type) && type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    {
                        return type;
                    }
                }
            }
            throw new InvalidOperationException("No activity has [Activity(MainLauncher = true)].");
        }

        static IEnumerable<Assembly> AssembliesBeside()
        {
            foreach (string path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(path);
                if (name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) || name.StartsWith("Xamarin.Forms", StringComparison.Ordinal) || name.StartsWith("xunit", StringComparison.Ordinal))
                {
                    continue;
                }
                Assembly assembly = null;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(path));
                }
                catch (Exception)
                {
                }
                if (assembly != null)
                {
                    yield return assembly;
                }
            }
        }

        /// <summary>The app (version name from its assembly's version) and, unless --no-emdk, Zebra's EMDK service.</summary>
        string FindPackage(string packageName)
        {
            if (packageName == DeviceHost.PackageName)
            {
                string version = appAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return string.IsNullOrEmpty(version) ? appAssembly.GetName().Version.ToString() : version.Split('+')[0];
            }
            if (packageName == EmdkPackage && !noEmdk)
            {
                return EmdkVersion;
            }
            return null;
        }

        /// <summary>
        /// An intent naming an activity starts it once the caller's work on the main thread is done; any other
        /// intent goes to another app (the package installer), which the device reports.
        /// </summary>
        void StartActivity(Context context, Intent intent)
        {
            if (intent.ComponentType != null)
            {
                loop.Post(state => Launch(intent.ComponentType), null);
                return;
            }
            Report("started intent: " + intent.Action + " " + intent.Data + " " + intent.Type);
        }

        /// <summary>
        /// As Android's activity thread: the activity in front pauses (and is dropped if NoHistory), the new one is
        /// constructed, created and resumed.
        /// </summary>
        void Launch(Type type)
        {
            Activity previous = activities.LastOrDefault();
            if (previous != null)
            {
                if (!paused)
                {
                    Lifecycle(() => DeviceHost.PauseActivity(previous));
                }
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    activities.Remove(previous);
                }
            }
            paused = true;
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                Report("exception on main thread: " + e.InnerException);
                return;
            }
            activities.Add(activity);
            Lifecycle(() => DeviceHost.CreateActivity(activity, null));
            Lifecycle(() => DeviceHost.ResumeActivity(activity));
            paused = false;
        }

        string Pause()
        {
            Activity front = activities.LastOrDefault();
            if (front != null && !paused)
            {
                paused = true;
                Lifecycle(() => DeviceHost.PauseActivity(front));
            }
            return null;
        }

        string Resume()
        {
            Activity front = activities.LastOrDefault();
            if (front != null && paused)
            {
                paused = false;
                Lifecycle(() => DeviceHost.ResumeActivity(front));
            }
            return null;
        }

        /// <summary>Runs a command's work on the main thread; an exception out of the app is reported there.</summary>
        string OnMain(Func<string> func)
        {
            return loop.Invoke(() =>
            {
                try
                {
                    return func();
                }
                catch (Exception e)
                {
                    Report("exception on main thread: " + e);
                    return null;
                }
            });
        }

        /// <summary>An exception out of the app's callback is reported; the device goes on.</summary>
        void Lifecycle(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report("exception on main thread: " + e);
            }
        }

        // Touch, keys, readers and camera.

        Element Find(string key, Func<Element, bool> kind)
        {
            Platform.Realize();
            Page page = Platform.CurrentPage;
            if (page == null)
            {
                return null;
            }
            Element found = Screen.Visible(page).FirstOrDefault(e => kind(e) && Screen.Matches(e, key));
            // Else "KIND NUMBER" as the screen prints it for an element with nothing to read (checkbox 2).
            return found ?? Screen.ShownOn(page).FirstOrDefault(s => s.Kind + " " + s.Number == key && kind(s.Element))?.Element;
        }

        /// <summary>
        /// Touches the first visible element called key. The touch goes to the innermost element that takes it,
        /// from the element up: a renderer's native view that handles it (Down, then Up), a button (pressed,
        /// released, clicked), a check box (toggled), an entry (focused), a tap gesture, a row (selected).
        /// </summary>
        string Tap(string key)
        {
            if (Platform.Dialogs.Count > 0)
            {
                return "tap: an alert is open; answer it first";
            }
            Element target = Find(key, e => e is VisualElement);
            if (target == null)
            {
                return "tap: nothing visible is called " + key;
            }
            if (target.Parent is ItemsView)
            {
                // A row is touched where its first text is.
                target = Screen.Visible(target).OfType<Label>().FirstOrDefault(l => !string.IsNullOrEmpty(l.Text)) ?? target;
            }
            for (Element element = target; element != null && !(element is Page); element = element.Parent)
            {
                if (!(element is VisualElement visual) || IsInputTransparent(visual))
                {
                    continue;
                }
                IVisualElementRenderer renderer = Platform.GetRenderer(visual);
                if (renderer?.View != null && Touch(renderer.View))
                {
                    return null;
                }
                if (!visual.IsEnabled && (visual is Button || visual is InputView || visual is CheckBox || visual is RadioButton || Screen.IsCheckEdit(visual)))
                {
                    return "tap: " + key + " is disabled";
                }
                switch (visual)
                {
                    case Button button:
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return null;
                    case CheckBox checkBox:
                        checkBox.IsChecked = !checkBox.IsChecked;
                        return null;
                    case RadioButton radio:
                        radio.IsChecked = true;
                        return null;
                    case InputView input:
                        input.Focus();
                        return null;
                }
                if (Screen.IsCheckEdit(visual))
                {
                    visual.GetType().GetMethod("Toggle").Invoke(visual, null);
                    return null;
                }
                if (visual is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    return null;
                }
                if (visual.Parent is SelectableItemsView items && items.SelectionMode != SelectionMode.None)
                {
                    Select(items, visual.BindingContext);
                    return null;
                }
            }
            return "tap: nothing took the touch on " + key;
        }

        static bool Touch(Android.Views.View view)
        {
            long now = Environment.TickCount64;
            if (!view.DispatchTouchEvent(MotionEvent.Obtain(now, now, MotionEventActions.Down, 0, 0, 0)))
            {
                return false;
            }
            view.DispatchTouchEvent(MotionEvent.Obtain(now, now + 50, MotionEventActions.Up, 0, 0, 0));
            return true;
        }

        /// <summary>
        /// An input-transparent element lets touches through to what is under it; a layout's transparency
        /// cascades to its children (CascadeInputTransparent), another view's does not reach its children.
        /// </summary>
        static bool IsInputTransparent(VisualElement element)
        {
            if (element.InputTransparent)
            {
                return true;
            }
            for (Element parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is Layout layout && layout.InputTransparent && layout.CascadeInputTransparent)
                {
                    return true;
                }
            }
            return false;
        }

        static void Select(SelectableItemsView items, object item)
        {
            if (items.SelectionMode == SelectionMode.Single)
            {
                items.SelectedItem = item;
                return;
            }
            var selection = items.SelectedItems.ToList();
            if (!selection.Remove(item))
            {
                selection.Add(item);
            }
            items.UpdateSelectedItems(selection);
        }

        InputView FindField(string field)
        {
            return (InputView)Find(field, e => e is InputView);
        }

        /// <summary>
        /// "FIELD TEXT": focuses the entry called FIELD and sets its text, as typing into it does. FIELD is the
        /// longest run of leading words that names a visible entry, or is written in double quotes.
        /// </summary>
        string Type(string command)
        {
            InputView input = null;
            string field = null;
            string text = "";
            if (command.StartsWith("\"", StringComparison.Ordinal))
            {
                (field, text) = SplitField(command);
                input = FindField(field);
            }
            else
            {
                string[] words = command.Split(' ');
                for (int count = words.Length; count > 0 && input == null; count--)
                {
                    field = string.Join(" ", words.Take(count));
                    text = string.Join(" ", words.Skip(count));
                    input = FindField(field);
                }
            }
            if (input == null)
            {
                return "type: no visible entry is called " + (field ?? command);
            }
            if (!input.IsEnabled || input.IsReadOnly)
            {
                return "type: " + field + " does not take text";
            }
            input.Focus();
            input.SetValueFromRenderer(InputView.TextProperty, text);
            return null;
        }

        /// <summary>Presses Return in the entry called field (the focused one when no field is given).</summary>
        string Enter(string field)
        {
            InputView input = string.IsNullOrEmpty(field) ? Screen.Visible(Platform.CurrentPage).OfType<InputView>().FirstOrDefault(i => i.IsFocused) : FindField(field);
            switch (input)
            {
                case Entry entry:
                    entry.SendCompleted();
                    return null;
                case Editor editor:
                    editor.SendCompleted();
                    return null;
                default:
                    return "enter: no visible entry is called " + field;
            }
        }

        /// <summary>
        /// A barcode in front of the device: a camera view on the screen that is analysing reads it, else the
        /// hardware reader delivers it if a read is armed. Either delivers on its own thread, as on a device.
        /// </summary>
        string Scan(string symbology, string data)
        {
            string zxingName = ZXingName(symbology);
            Element camera = loop.Invoke(() =>
            {
                Platform.Realize();
                Page page = Platform.CurrentPage;
                return page == null ? null : Screen.Visible(page).FirstOrDefault(e => e.GetType().GetMethod("RaiseScanResult") != null);
            });
            if (camera != null && zxingName != null)
            {
                var result = new ZXing.Result(data, null, null, Enum.Parse<ZXing.BarcodeFormat>(zxingName));
                MethodInfo raise = camera.GetType().GetMethod("RaiseScanResult");
                if (Task.Run(() => (bool)raise.Invoke(camera, new object[] { result })).GetAwaiter().GetResult())
                {
                    return null;
                }
            }
            MethodInfo deliver = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("Symbol.XamarinEMDK.Barcode.Scanner"))
                .FirstOrDefault(t => t != null)?
                .GetMethod("DeliverFromDevice", BindingFlags.Public | BindingFlags.Static);
            if (deliver != null && Task.Run(() => (bool)deliver.Invoke(null, new object[] { EmdkName(symbology), data })).GetAwaiter().GetResult())
            {
                return null;
            }
            return "scan: nothing read " + symbology + " " + data.Replace("\u001d", "\\x1d");
        }

        /// <summary>The EMDK label name for a ZXing name (QR_CODE gives QRCODE); an EMDK name stays as it is.</summary>
        static string EmdkName(string symbology)
        {
            return ZXingName(symbology) == symbology ? symbology.Replace("_", "") : symbology;
        }

        /// <summary>The ZXing format name for a ZXing (QR_CODE) or EMDK (QRCODE) symbology name.</summary>
        static string ZXingName(string symbology)
        {
            return Enum.GetNames(typeof(ZXing.BarcodeFormat)).FirstOrDefault(n => n == symbology || n.Replace("_", "") == symbology.Replace("_", ""));
        }
    }
}
