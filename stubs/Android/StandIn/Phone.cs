// Stands in for the phone itself, the host this machine lacks: its control surface (boot, launch
// the app, the SIMs, signal, network, SMS and calls, jobs and work, for tests, the example and the
// Forms stand-in's command loop) and the state that the OS stand-in works on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using AndroidX.Work;

namespace Android.StandIn
{
    /// <summary>
    /// A message in the phone's sent box.
    /// </summary>
    public sealed class SentSms
    {
        public SentSms(string number, string text, int subscriptionId, int parts)
        {
            Number = number;
            Text = text;
            SubscriptionId = subscriptionId;
            Parts = parts;
        }

        public string Number { get; }
        public string Text { get; }
        public int SubscriptionId { get; }
        public int Parts { get; }
    }

    public static class Phone
    {
        /// <summary>
        /// The screen density (pixels per dp) of the stand-in phone.
        /// </summary>
        public const float Density = 2.0f;

        private const int GOOD_SIGNAL = 3;

        private static readonly object _lock = new object();
        private static Looper _looper;
        private static int _startId;

        private static bool[] _sims = new bool[0];
        private static readonly Dictionary<int, int> _signal = new Dictionary<int, int>();
        private static readonly List<Dictionary<string, object>> _inbox = new List<Dictionary<string, object>>();
        private static readonly List<SentSms> _sentBox = new List<SentSms>();
        private static readonly HashSet<string> _granted = new HashSet<string>();
        private static readonly Dictionary<PhoneStateListener, PhoneStateListenerFlags> _listeners = new Dictionary<PhoneStateListener, PhoneStateListenerFlags>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
        private static readonly List<PowerManager.WakeLock> _wakeLocks = new List<PowerManager.WakeLock>();
        private static readonly SortedDictionary<int, Notification> _notifications = new SortedDictionary<int, Notification>();
        private static readonly List<NotificationChannel> _channels = new List<NotificationChannel>();
        private static readonly Dictionary<int, (JobInfo Job, Timer Timer)> _jobs = new Dictionary<int, (JobInfo, Timer)>();
        private static readonly Dictionary<int, JobInfo> _runningJobs = new Dictionary<int, JobInfo>();
        private static readonly Dictionary<string, (PeriodicWorkRequest Request, Timer Timer)> _work = new Dictionary<string, (PeriodicWorkRequest, Timer)>();
        private static readonly Dictionary<string, ISharedPreferences> _preferences = new Dictionary<string, ISharedPreferences>();
        private static readonly List<Intent> _startedActivities = new List<Intent>();
        private static (Activity Activity, int RequestCode)? _resultRequest;

        #region [the installed app]

        internal sealed class InstalledApp
        {
            public string Package;
            public string VersionName;
            public long VersionCode;
            public string Label;
            public HashSet<string> Permissions;
            public List<Type> Types;
        }

        internal static InstalledApp App { get; private set; }

        /// <summary>
        /// The app's Application, null while its process is not started.
        /// </summary>
        internal static Android.App.Application Application { get; private set; }

        #endregion

        #region [control surface]

        /// <summary>
        /// The phone's data folder: the app's preferences (shared_prefs), its files folder (files,
        /// which is the Personal folder), the permissions granted to it and the logcat.
        /// </summary>
        public static string DataFolder { get; private set; }

        /// <summary>
        /// The activity in front, which Plugin.CurrentActivity gives.
        /// </summary>
        public static Activity CurrentActivity { get; set; }

        public static bool NetworkOn { get; set; } = true;

        public static int SlotCount
        {
            get
            {
                lock (_lock)
                {
                    return _sims.Length;
                }
            }
        }

        /// <summary>
        /// (Re)starts the phone with simCount slots, each holding a SIM: its state is reset, the app's
        /// data is kept in dataFolder, the main thread starts, the app is installed from the
        /// AndroidManifest.xml and the assemblies beside this one that use Android, and
        /// BOOT_COMPLETED goes to the receivers that the app declares for it.
        /// </summary>
        public static void Boot(string dataFolder, int simCount = 1)
        {
            _looper?.Quit();
            lock (_lock)
            {
                foreach (var job in _jobs.Values)
                {
                    job.Timer.Dispose();
                }
                foreach (var work in _work.Values)
                {
                    work.Timer.Dispose();
                }
                _jobs.Clear();
                _runningJobs.Clear();
                _work.Clear();
                _signal.Clear();
                _inbox.Clear();
                _sentBox.Clear();
                _granted.Clear();
                _listeners.Clear();
                _receivers.Clear();
                _services.Clear();
                _wakeLocks.Clear();
                _notifications.Clear();
                _channels.Clear();
                _preferences.Clear();
                _startedActivities.Clear();
                _resultRequest = null;
                _sims = Enumerable.Repeat(true, simCount).ToArray();
            }
            Application = null;
            CurrentActivity = null;
            NetworkOn = true;

            DataFolder = Path.GetFullPath(dataFolder);
            string files = Path.Combine(DataFolder, "files");
            Directory.CreateDirectory(files);
            // The app's files folder is its Personal folder, as on Android; on Linux, .NET takes
            // that folder from XDG_DOCUMENTS_DIR.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            // What the user granted stays granted across starts.
            if (File.Exists(GrantedFile))
            {
                lock (_lock)
                {
                    _granted.UnionWith(File.ReadAllLines(GrantedFile));
                }
            }

            App = Install();
            _looper = Looper.StartMainThread();
            SendBroadcast(new Intent(Intent.ActionBootCompleted));
        }

        /// <summary>
        /// Starts the app as the launcher does: its process (the [Application] class), then the
        /// launcher activity (OnCreate, OnStart, OnResume), which comes to the front. An app already
        /// in front stays.
        /// </summary>
        public static Activity LaunchApp()
        {
            Activity activity = null;
            RunOnMainThread(() =>
            {
                StartProcess();
                activity = CurrentActivity ?? StartAppActivity(App.Types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true), new Intent(Intent.ActionMain));
            });
            return activity;
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it; its exception is thrown here.
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            if (_looper.IsCurrentThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            bool posted = _looper.Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    done.Set();
                }
            });
            if (!posted)
            {
                throw new InvalidOperationException("The phone is not running.");
            }
            done.Wait();
            error?.Throw();
        }

        /// <summary>
        /// Waits until the main thread's queue is empty and nothing has been posted to it for a short
        /// while, which lets the async handlers that continue there finish.
        /// </summary>
        public static void WaitForIdle()
        {
            long deadline = Environment.TickCount64 + 30000;
            while (_looper.Pending > 0 || Environment.TickCount64 - _looper.LastChange < 200)
            {
                if (Environment.TickCount64 > deadline)
                {
                    throw new TimeoutException("The phone's main thread did not become idle.");
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sets the phone's SIM slots and which of them hold a SIM, e.g. (false, true): two slots,
        /// a SIM in the second only.
        /// </summary>
        public static void SetSims(params bool[] present)
        {
            lock (_lock)
            {
                _sims = present.ToArray();
            }
        }

        /// <summary>
        /// Each SIM has a subscription id of its own, not its slot number.
        /// </summary>
        public static int SubscriptionId(int slot) => 100 + slot;

        /// <summary>
        /// Sets the signal level (0-4) of the SIM in the slot; its listeners get every change.
        /// </summary>
        public static void SetSignalLevel(int slot, int level)
        {
            List<PhoneStateListener> listeners;
            lock (_lock)
            {
                if (SignalLevel(slot) == level)
                {
                    return;
                }
                _signal[slot] = level;
                listeners = ListenersOf(slot, PhoneStateListenerFlags.SignalStrengths);
            }
            foreach (var listener in listeners)
            {
                Post(() => listener.OnSignalStrengthsChanged(new SignalStrength(level)));
            }
        }

        /// <summary>
        /// The listeners that get the events of the SIM in the slot.
        /// </summary>
        public static int ListenerCount(int slot)
        {
            lock (_lock)
            {
                return ListenersOf(slot, ~PhoneStateListenerFlags.None).Count;
            }
        }

        /// <summary>
        /// An SMS arrives at the SIM in the slot: it goes into the inbox (content://sms/inbox).
        /// </summary>
        public static void ReceiveSms(int slot, string number, string text)
        {
            lock (_lock)
            {
                _inbox.Add(new Dictionary<string, object>
                {
                    ["_id"] = (long)_inbox.Count + 1,
                    ["address"] = number,
                    ["body"] = text,
                    ["date"] = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    ["sub_id"] = SubscriptionId(slot)
                });
            }
        }

        /// <summary>
        /// The SMS that the phone sent.
        /// </summary>
        public static IReadOnlyList<SentSms> SentBox
        {
            get
            {
                lock (_lock)
                {
                    return _sentBox.ToList();
                }
            }
        }

        /// <summary>
        /// The call state of the SIM in the slot changes: PHONE_STATE is broadcast with the state and
        /// the number, and the SIM's listeners are told.
        /// </summary>
        public static void SetCallState(int slot, CallState state, string number)
        {
            var intent = new Intent(TelephonyManager.ActionPhoneStateChanged)
                .PutExtra(TelephonyManager.ExtraState, state == CallState.Ringing ? TelephonyManager.ExtraStateRinging : state == CallState.Offhook ? TelephonyManager.ExtraStateOffhook : TelephonyManager.ExtraStateIdle)
                .PutExtra(TelephonyManager.ExtraIncomingNumber, number)
                .PutExtra("subscription", SubscriptionId(slot));
            SendBroadcast(intent);
            List<PhoneStateListener> listeners;
            lock (_lock)
            {
                listeners = ListenersOf(slot, PhoneStateListenerFlags.CallState);
            }
            foreach (var listener in listeners)
            {
                Post(() => listener.OnCallStateChanged(state, number));
            }
        }

        /// <summary>
        /// Broadcasts the intent, as `adb shell am broadcast` does: to the receivers registered for
        /// its action and to those that the app declares for it (or to the one it names).
        /// </summary>
        public static void SendBroadcast(Intent intent) => SendBroadcast(intent, Result.Canceled);

        /// <summary>
        /// Runs every scheduled job now, due or not, as `adb shell cmd jobscheduler run` does, and
        /// waits for their OnStartJob.
        /// </summary>
        public static void RunScheduledJobs()
        {
            List<JobInfo> jobs;
            lock (_lock)
            {
                jobs = _jobs.Values.Select(j => j.Job).ToList();
            }
            jobs.ForEach(RunJob);
            RunOnMainThread(() => { });
        }

        /// <summary>
        /// The system stops the app's running services, as battery saving does: each is destroyed
        /// without a command of the app's, and no setting of the app changes.
        /// </summary>
        public static void StopServices()
        {
            foreach (var service in RunningServices())
            {
                StopService(service.GetType());
            }
            RunOnMainThread(() => { });
        }

        /// <summary>
        /// The job services of the scheduled jobs.
        /// </summary>
        public static IReadOnlyList<Type> ScheduledJobs
        {
            get
            {
                lock (_lock)
                {
                    return _jobs.Values.Select(j => j.Job.Service.Type).ToList();
                }
            }
        }

        /// <summary>
        /// The job services of the jobs that started and have not finished yet.
        /// </summary>
        public static IReadOnlyList<Type> RunningJobs
        {
            get
            {
                lock (_lock)
                {
                    return _runningJobs.Values.Select(j => j.Service.Type).ToList();
                }
            }
        }

        /// <summary>
        /// Runs every enqueued periodic work now, on the calling thread (a background one, as the
        /// WorkManager's are).
        /// </summary>
        public static void RunPeriodicWork()
        {
            List<PeriodicWorkRequest> requests;
            lock (_lock)
            {
                requests = _work.Values.Select(w => w.Request).ToList();
            }
            requests.ForEach(RunWork);
        }

        /// <summary>
        /// The workers of the enqueued periodic work.
        /// </summary>
        public static IReadOnlyList<Type> PeriodicWork
        {
            get
            {
                lock (_lock)
                {
                    return _work.Values.Select(w => w.Request.WorkerType).ToList();
                }
            }
        }

        public static bool IsServiceRunning(Type serviceType)
        {
            lock (_lock)
            {
                return _services.ContainsKey(serviceType);
            }
        }

        /// <summary>
        /// The tags of the wake locks held.
        /// </summary>
        public static IReadOnlyList<string> WakeLocks
        {
            get
            {
                lock (_lock)
                {
                    return _wakeLocks.Select(l => l.Tag).ToList();
                }
            }
        }

        /// <summary>
        /// The screens of other apps that the app opened (settings pages, choosers), oldest first.
        /// </summary>
        public static IReadOnlyList<Intent> StartedActivities
        {
            get
            {
                lock (_lock)
                {
                    return _startedActivities.ToList();
                }
            }
        }

        /// <summary>
        /// The screen last started for a result (e.g. a file chooser) closes with this result, which
        /// goes to the activity's OnActivityResult.
        /// </summary>
        public static void CompleteActivityForResult(Result resultCode, Intent data)
        {
            (Activity Activity, int RequestCode)? request;
            lock (_lock)
            {
                request = _resultRequest;
                _resultRequest = null;
            }
            if (request == null)
            {
                throw new InvalidOperationException("No screen is waiting for a result.");
            }
            RunOnMainThread(() => request.Value.Activity.OnActivityResult(request.Value.RequestCode, resultCode, data));
        }

        #endregion

        #region [the OS stand-in's side]

        internal static void Post(Action action) => _looper.Post(action);

        internal static void OnUncaughtException(Exception e)
        {
            Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main " + e);
            try
            {
                Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), Java.Lang.Throwable.FromException(e));
            }
            catch (Exception handlerError)
            {
                Android.Util.Log.Error("AndroidRuntime", "The uncaught-exception handler failed: " + handlerError);
            }
        }

        internal static Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case Context.ActivityService: return new ActivityManager();
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.JobSchedulerService: return new JobScheduler();
                case Context.NotificationService: return new NotificationManager();
                case Context.PowerService: return new PowerManager();
                case Context.TelephonyService: return new TelephonyManager();
                case Context.TelephonySubscriptionService: return new SubscriptionManager();
                default: return null;
            }
        }

        internal static ISharedPreferences GetSharedPreferences(string name)
        {
            lock (_lock)
            {
                if (!_preferences.TryGetValue(name, out var preferences))
                {
                    preferences = new SharedPreferencesFile(Path.Combine(DataFolder, "shared_prefs", name + ".json"));
                    _preferences[name] = preferences;
                }
                return preferences;
            }
        }

        internal static bool HasSim(int slot)
        {
            lock (_lock)
            {
                return slot >= 1 && slot <= _sims.Length && _sims[slot - 1];
            }
        }

        internal static List<Dictionary<string, object>> Inbox()
        {
            lock (_lock)
            {
                return _inbox.ToList();
            }
        }

        internal static void RecordSentSms(SentSms sms)
        {
            lock (_lock)
            {
                _sentBox.Add(sms);
            }
        }

        internal static void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            int level;
            lock (_lock)
            {
                if (events == PhoneStateListenerFlags.None)
                {
                    _listeners.Remove(listener);
                    return;
                }
                _listeners[listener] = events;
                level = SignalLevel(SlotOf(listener));
            }
            // As on Android, a listener of signal strengths gets the current level at once.
            if (events.HasFlag(PhoneStateListenerFlags.SignalStrengths) && SlotOf(listener) > 0)
            {
                Post(() => listener.OnSignalStrengthsChanged(new SignalStrength(level)));
            }
        }

        internal static Permission RequestPermission(string permission)
        {
            lock (_lock)
            {
                // Only a permission that the manifest declares can be granted.
                if (App.Permissions.Contains(permission) && _granted.Add(permission))
                {
                    File.WriteAllLines(GrantedFile, _granted);
                }
                return _granted.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        internal static bool IsPermissionGranted(string permission)
        {
            lock (_lock)
            {
                return _granted.Contains(permission);
            }
        }

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_lock)
            {
                _receivers.Add((receiver, filter));
            }
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_lock)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        internal static void SendBroadcast(Intent intent, Result resultCode)
        {
            List<BroadcastReceiver> registered;
            lock (_lock)
            {
                registered = intent.Component != null ? new List<BroadcastReceiver>() : _receivers.Where(r => r.Filter.Matches(intent)).Select(r => r.Receiver).ToList();
            }
            var declared = App.Types.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true
                && (intent.Component != null ? t == intent.Component.Type : t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))));

            foreach (var type in declared)
            {
                Post(() =>
                {
                    StartProcess();
                    // A declared receiver is created for each broadcast.
                    var receiver = (BroadcastReceiver)Create(type);
                    receiver.ResultCode = resultCode;
                    receiver.OnReceive(Application, intent);
                });
            }
            foreach (var receiver in registered)
            {
                Post(() =>
                {
                    receiver.ResultCode = resultCode;
                    receiver.OnReceive(Application, intent);
                });
            }
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.Component?.Type ?? throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + intent.Action);
            if (!App.Types.Contains(type) || type.GetCustomAttribute<ServiceAttribute>()?.Enabled != true)
            {
                return null;
            }
            Post(() =>
            {
                StartProcess();
                Service service;
                lock (_lock)
                {
                    _services.TryGetValue(type, out service);
                }
                // The service is created once; every start hands it one more command.
                if (service == null)
                {
                    service = (Service)Create(type);
                    service.OnCreate();
                    lock (_lock)
                    {
                        _services[type] = service;
                    }
                }
                service.OnStartCommand(intent, 0, Interlocked.Increment(ref _startId));
            });
            return intent.Component;
        }

        internal static bool StopService(Type type)
        {
            if (!IsServiceRunning(type))
            {
                return false;
            }
            Post(() =>
            {
                Service service;
                lock (_lock)
                {
                    if (!_services.Remove(type, out service))
                    {
                        return;
                    }
                }
                service.StopForeground(true);
                service.OnDestroy();
            });
            return true;
        }

        internal static List<Service> RunningServices()
        {
            lock (_lock)
            {
                return _services.Values.ToList();
            }
        }

        internal static void StartActivity(Intent intent, Activity requester, int requestCode)
        {
            var type = intent.Component?.Type;
            if (type != null && App.Types.Contains(type))
            {
                Post(() =>
                {
                    StartProcess();
                    StartAppActivity(type, intent);
                });
                return;
            }
            // As the browser prints the address it opens, another app's screen prints its action;
            // the chooser has a line of its own on the screen.
            if (intent.Action != Intent.ActionChooser)
            {
                Console.WriteLine($"[{(intent.Action?.StartsWith("android.settings.") == true ? "settings" : "activity")}] {intent.Action}");
            }
            lock (_lock)
            {
                _startedActivities.Add(intent);
                if (requester != null)
                {
                    _resultRequest = (requester, requestCode);
                }
            }
        }

        internal static void WakeLockChanged(PowerManager.WakeLock wakeLock, bool held)
        {
            lock (_lock)
            {
                if (held)
                {
                    _wakeLocks.Add(wakeLock);
                }
                else
                {
                    _wakeLocks.Remove(wakeLock);
                }
            }
        }

        /// <summary>
        /// A null notification removes the one with the id.
        /// </summary>
        internal static void SetNotification(int id, Notification notification)
        {
            lock (_lock)
            {
                if (notification == null)
                {
                    _notifications.Remove(id);
                }
                else
                {
                    _notifications[id] = notification;
                }
            }
        }

        internal static void AddNotificationChannel(NotificationChannel channel)
        {
            lock (_lock)
            {
                _channels.RemoveAll(c => c.Id == channel.Id);
                _channels.Add(channel);
            }
        }

        internal static void ScheduleJob(JobInfo job)
        {
            lock (_lock)
            {
                if (_jobs.TryGetValue(job.Id, out var pending))
                {
                    pending.Timer.Dispose();
                }
                var timer = new Timer(_ => RunJob(job));
                _jobs[job.Id] = (job, timer);
                timer.Change(job.MinLatencyMillis, Timeout.Infinite);
            }
        }

        internal static void FinishJob(int jobId, bool wantsReschedule)
        {
            JobInfo job;
            lock (_lock)
            {
                if (!_runningJobs.Remove(jobId, out job))
                {
                    throw new InvalidOperationException($"Job {jobId} is not running.");
                }
            }
            if (wantsReschedule)
            {
                ScheduleJob(job);
            }
        }

        internal static void CancelJobs()
        {
            lock (_lock)
            {
                foreach (var job in _jobs.Values)
                {
                    job.Timer.Dispose();
                }
                _jobs.Clear();
            }
        }

        internal static void EnqueuePeriodicWork(string name, bool replace, PeriodicWorkRequest request)
        {
            lock (_lock)
            {
                if (_work.TryGetValue(name, out var existing))
                {
                    if (!replace)
                    {
                        return;
                    }
                    existing.Timer.Dispose();
                }
                _work[name] = (request, new Timer(_ => RunWork(request), null, request.RepeatInterval, request.RepeatInterval));
            }
        }

        internal static void CancelPeriodicWork()
        {
            lock (_lock)
            {
                foreach (var work in _work.Values)
                {
                    work.Timer.Dispose();
                }
                _work.Clear();
            }
        }

        #endregion

        #region [helpers]

        private static InstalledApp Install()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var app = new InstalledApp
            {
                Package = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (long?)manifest.Attribute(android + "versionCode") ?? 0,
                Label = (string)manifest.Element("application")?.Attribute(android + "label"),
                Permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).ToHashSet(),
                Types = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(UsesAndroid)
                    .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f))).SelectMany(LoadableTypes).ToList()
            };
            AppContext.SetData("android:package", app.Package);
            AppContext.SetData("android:versionName", app.VersionName);
            AppContext.SetData("android:versionCode", app.VersionCode.ToString());
            AppContext.SetData("android:label", app.Label);
            return app;
        }

        /// <summary>
        /// The app's assemblies are the ones that reference this stand-in (Mono.Android).
        /// </summary>
        private static bool UsesAndroid(string file)
        {
            try
            {
                using var reader = new PEReader(File.OpenRead(file));
                if (!reader.HasMetadata)
                {
                    return false;
                }
                var metadata = reader.GetMetadataReader();
                return metadata.AssemblyReferences.Any(r => metadata.GetString(metadata.GetAssemblyReference(r).Name) == "Mono.Android");
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Creates a component as Android does, through its default constructor or else Xamarin's
        /// activation constructor.
        /// </summary>
        private static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);

        /// <summary>
        /// The app's process starts with its Application; on the main thread.
        /// </summary>
        private static void StartProcess()
        {
            if (Application != null)
            {
                return;
            }
            var type = App.Types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Android.App.Application);
            Application = (Android.App.Application)Create(type);
            Application.OnCreate();
        }

        private static Activity StartAppActivity(Type type, Intent intent)
        {
            var activity = (Activity)Create(type);
            activity.Intent = intent;
            CurrentActivity = activity;
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            return activity;
        }

        private static void RunJob(JobInfo job)
        {
            lock (_lock)
            {
                // A job that was replaced or cancelled since does not run.
                if (!_jobs.TryGetValue(job.Id, out var pending) || pending.Job != job)
                {
                    return;
                }
                pending.Timer.Dispose();
                _jobs.Remove(job.Id);
            }
            Post(() =>
            {
                StartProcess();
                var service = (JobService)Create(job.Service.Type);
                service.OnCreate();
                lock (_lock)
                {
                    _runningJobs[job.Id] = job;
                }
                // False: the job's work is done already.
                if (!service.OnStartJob(new JobParameters(job.Id)))
                {
                    lock (_lock)
                    {
                        _runningJobs.Remove(job.Id);
                    }
                }
            });
        }

        private static void RunWork(PeriodicWorkRequest request)
        {
            try
            {
                RunOnMainThread(StartProcess);
                var worker = (Worker)Activator.CreateInstance(request.WorkerType, Application, new WorkerParameters());
                worker.DoWork();
            }
            catch (Exception e)
            {
                OnUncaughtException(e);
            }
        }

        private static string GrantedFile => Path.Combine(DataFolder, "granted_permissions.txt");

        private static int SignalLevel(int slot) => _signal.TryGetValue(slot, out int level) ? level : GOOD_SIGNAL;

        /// <summary>
        /// The slot of the SIM whose subscription the listener's mSubId names (the first slot's when
        /// not set), 0 when no SIM has it.
        /// </summary>
        private static int SlotOf(PhoneStateListener listener)
        {
            int subscriptionId = listener.SubscriptionId ?? SubscriptionId(1);
            return Enumerable.Range(1, _sims.Length).FirstOrDefault(slot => SubscriptionId(slot) == subscriptionId);
        }

        private static List<PhoneStateListener> ListenersOf(int slot, PhoneStateListenerFlags events) =>
            _listeners.Where(l => (l.Value & events) != 0 && SlotOf(l.Key) == slot).Select(l => l.Key).ToList();

        #endregion
    }
}
