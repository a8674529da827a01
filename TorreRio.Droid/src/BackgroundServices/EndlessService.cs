/*
 * Runs an Android foreground service that, on a START intent, registers phone-state listeners and
 * starts four endless polling loops for each SIM slot its settings enable, and on STOP or
 * destruction undoes this. Every loop re-checks _isServiceStarted each tick, so StartService sets
 * it before launching them, and StopService clearing it is what ends them. Each tick stamps a
 * per-slot diagnostics time, runs its core task only once nextRun has passed, reschedules from a
 * per-slot gateway setting, and then waits LOOP_TIMESPAN. A partial wake lock is held while any
 * slot runs, and process-wide handlers route unhandled exceptions to MainApplication's logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using AndroidX.Core.App;
using TorreRio.Core;
using TorreRio.Core.Models;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using TorreRio.Core.Tasks;
using TorreRio.Droid.Services.Platforms;

namespace TorreRio.Droid.BackgroundServices
{
    [Service(Enabled = true)]
    public class EndlessService : Service
    {
        /// <summary>
        /// 1.5 seconds (1 s plus 500 ms) is the pause at the end of every loop tick, so due work
        /// may start up to about this long after its nextRun.
        /// </summary>
        public static readonly TimeSpan LOOP_TIMESPAN = new TimeSpan(0, 0, 0, 1, 500);
        
        /// <summary>
        /// Partial wake lock taken at the end of a StartService that started at least one slot;
        /// StopService releases it only while it is held.
        /// </summary>
        private PowerManager.WakeLock _wakeLock;
        /// <summary>
        /// All four loops use this as their while condition; StartService sets it before launching
        /// them, and StopService clears it, after which each loop ends at its next check.
        /// </summary>
        private bool _isServiceStarted;
        /// <summary>
        /// Guards against a second START arriving while StartService is still running; it is reset
        /// on every return, so a later START is heard again.
        /// </summary>
        private bool _starting;
        
        /// <summary>
        /// Listeners registered with the TelephonyManager during start, kept so StopService can
        /// unregister each by listening again with no flags.
        /// </summary>
        private List<PhoneStateListener> _signalStrengthsPhoneStateListener = new List<PhoneStateListener>();
        
        public EndlessService()
        {
            
        }

        public EndlessService(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        /// <summary>
        /// Binding is not supported: returning null means clients can only start the service
        /// through intents.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnCreate()
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(0, $"{nameof(EndlessService)}.{nameof(OnCreate)}");
  
            base.OnCreate();
  
            var notification = CreateNotification();
  
            // Enters the foreground with notification id 1; StopService's StopForeground(true)
            // later removes this same notification.
            StartForeground(1, notification);
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            // A sticky service restarted by the system may be given a null intent; then nothing is
            // parsed and the service just stays alive.
            if (intent != null)
            {
                ILogger logger = EngineContext.Current.Resolve<ILogger>();
                logger.Debug(0, $"{nameof(EndlessService)}.{nameof(OnStartCommand)}");
      
                string action = intent.Action;
                Actions actionEventArgs;
                // Matching is case-sensitive, so only "START" or "STOP" are recognised by name;
                // numeric text also parses, so "1" selects STOP, while other text or a null action
                // changes nothing.
                if (Enum.TryParse(action, out actionEventArgs))
                {
                    switch (actionEventArgs)
                    {
                        case Actions.START:
                            StartService();
                            break;
                        case Actions.STOP:
                            StopService();
                            break;
                    }
                }
            }

            // Sticky asks Android to recreate the service after it is killed, which is why the
            // null-intent case above exists.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(0, $"{nameof(EndlessService)}.{nameof(OnDestroy)}");
            // Destroyed by the system without a STOP: the wake lock, the listeners and the loops
            // are let go as STOP does.
            if (_isServiceStarted)
            {
                StopService();
            }
            
            base.OnDestroy();
        }

        /// <summary>
        /// Sets up exception handlers, then handles each enabled 1-based slot that has an active
        /// subscription. The service counts as started once any slot gets past that check without
        /// error; otherwise it is stopped again. Example: slot 1 enabled without a subscription and
        /// slot 2 enabled with one gives result true, so the wake lock is taken.
        /// </summary>
        private void StartService()
        {
            // Once _starting is set to true, it returns to false when this method returns, also for
            // a repeated START while already started.
            if (_starting)
            {
                return;
            }

            _starting = true;
            // A START while already running is ignored, apart from clearing the guard it just set.
            if (_isServiceStarted)
            {
                _starting = false;
                return;
            }
            
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Info(0, $"{nameof(EndlessService)}.{nameof(StartService)}");
            
            try
            {
                // The handlers are static methods, so removing them before adding keeps exactly
                // one subscription of each, however many times the service is started.
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
                TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
                TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
                
                // A fresh handler replaces the JVM default on every start; it logs only the Java
                // exception's message, prefixed, through MainApplication.
                CustomExceptionHandler myExceptionHandler = new CustomExceptionHandler();
                myExceptionHandler.Uncaught += (s, e) =>
                {
                    MainApplication.LogUnhandledException(new Exception("AndroidUnhandledException::" + e.Args));
                };

                Java.Lang.Thread.DefaultUncaughtExceptionHandler = myExceptionHandler;
                
                // Both reports go out on every start that passes the guards, before any slot is
                // examined.
                MainApplication.SendCrashReport();
                MainApplication.SendDeviceInfo();
                
                // Must be true before the loops are launched below: each loop checks this flag
                // first and would otherwise end at once. It is overwritten with the slot result
                // afterwards.
                _isServiceStarted = true;
                bool result = false;
                
                IDeviceService deviceService = EngineContext.Current.Resolve<IDeviceService>();
                // Slots are counted from 1, so a count of 2 tries slots 1 and 2, and a count of 0
                // leaves result false.
                for (int i = 0; i < deviceService.GetSimSlotCount(); i++)
                {
                    int slot = i + 1;
                    if (EngineContext.Current.ApplicationSettings.GetShouldServiceRun(slot))
                    {
                        // A failure in one slot is logged with that slot number and does not stop
                        // the other slots; such a slot does not set result.
                        try
                        {
                            if (!deviceService.HasActiveSubscription(slot))
                            {
                                // Only this slot is skipped, so the slots after one without an
                                // active subscription still start.
                                continue;
                            }
                            
                            PhoneStateListenerFlags flags = PhoneStateListenerFlags.None;
                            // GetPhoneStateListener also supplies the event flags passed to
                            // Listen; a null listener registers nothing for this slot.
                            PhoneStateListener phoneStateListener = ((IDroidDeviceService)deviceService)?.GetPhoneStateListener(slot, out flags);
                            if (phoneStateListener != null)
                            {
                                TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                                telephonyManager.Listen(phoneStateListener, flags);

                                _signalStrengthsPhoneStateListener.Add(phoneStateListener);
                            }

                            // Only a set slot gets loops; an enabled, subscribed slot that is not
                            // set still counts toward result, so the service can stay started with
                            // no loops running.
                            if (EngineContext.Current.ApplicationSettings.IsSlotSet(slot))
                            {
                                // The four loops run on the thread pool and are not awaited; each
                                // continuation logs the final task status and flushes the slot's
                                // log buffer via LogTaskComplete.
                                Task.Run(() => SMSSendTask(slot))
                                    .ContinueWith((task) => LogTaskComplete(slot, $"SMSSendTask[{slot}]", task));

                                Task.Run(() => SMSReadTask(slot))
                                    .ContinueWith((task) => LogTaskComplete(slot, $"SMSReadTask[{slot}]", task));
                                
                                Task.Run(() => RunRequestQueueTask(slot))
                                    .ContinueWith((task) => LogTaskComplete(slot, $"RunRequestQueueTask[{slot}]", task));
                                
                                Task.Run(() => LogSendTask(slot))
                                    .ContinueWith((task) => LogTaskComplete(slot, $"LogSendTask[{slot}]", task));
                            }
                            result = true;
                        }
                        catch (Exception e)
                        {
                            logger.Error(slot, $"Init failed!", e);
                        }
                    }
                }
                // False when no slot passed the subscription check without error, for example when
                // no slot is enabled.
                _isServiceStarted = result;
            
                if (_isServiceStarted)
                {
                    // A partial wake lock keeps the CPU running while the screen is off, so the
                    // loops keep ticking.
                    PowerManager powerManager = GetSystemService(Context.PowerService) as PowerManager;
                    _wakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial, "EndlessService::lock");
                    _wakeLock.Acquire();
                }
                else
                {
                    // Nothing to run: StopService removes the foreground notification and stops
                    // the service itself.
                    StopService();
                }
            }
            catch (Exception e)
            {
                logger.Error(0, $"{nameof(EndlessService)}.{nameof(StartService)}.Error", e);
            }
            _starting = false;
        }

        /// <summary>
        /// Per-slot loop that sends queued SMS through SendSMSTask, stamping LastSendLoop in the
        /// slot's send diagnostics before and after each tick.
        /// </summary>
        private async Task SMSSendTask(int slot)
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(slot, $"{nameof(SMSSendTask)}.Start[{Thread.CurrentThread.ManagedThreadId}]");
            
            DateTime nextRun = DateTime.MinValue;
            while (_isServiceStarted)
            {
                // Settings are resolved anew each tick, so changed intervals take effect the next
                // time a run is scheduled.
                ISettingsService settingsService = EngineContext.Current.Resolve<ISettingsService>();
                ApplicationSettings applicationSettings = EngineContext.Current.ApplicationSettings;
                
                // Stamped and saved at the start of each tick and again after the work, so the
                // saved time moves on even while the loop waits for nextRun.
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(slot);
                diagnostics.LastSendLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);                

                if (nextRun <= DateTime.Now)
                {
                    logger.Debug(slot, $"{nameof(SMSSendTask)}.Loop[{Thread.CurrentThread.ManagedThreadId}]");
                    
                    SendSMSTask sendSMSTask = new SendSMSTask(slot);
                    sendSMSTask.Log += (s, e) => { logger.Debug(slot, $"{nameof(SMSSendTask)}: " + e.Args); };
                    sendSMSTask.Error += (s, e) => { logger.Error(slot, $"{nameof(SMSSendTask)}: " + e.Args.Item1, e.Args.Item2); };

                    bool smsSendResult = await sendSMSTask.Run();
                    // A successful send waits DelayBetweenMessages seconds and an unsuccessful one
                    // DelayBetweenCheckQueue. Example: true with 5 gives a run 5 s later, false
                    // with 30 gives 30 s, each picked up on the first tick at or after that time.
                    int interval = smsSendResult ? applicationSettings.GetGatewaySettings(slot).DelayBetweenMessages : applicationSettings.GetGatewaySettings(slot).DelayBetweenCheckQueue;
                    
                    nextRun = DateTime.Now.AddSeconds(interval);
                    logger.Debug(slot, $"{nameof(SMSSendTask)}.LoopEnd - next run at {nextRun:dd.MM.yyyy HH:mm:ss}");
                }
                
                diagnostics = EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(slot);
                diagnostics.LastSendLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);
                
                // Runs whether or not work was done, so the loop ticks about every 1.5 s plus the
                // time spent saving and working.
                await Task.Delay(LOOP_TIMESPAN);
            }
            
            logger.Debug(slot, $"{nameof(SMSSendTask)}.End[{Thread.CurrentThread.ManagedThreadId}]");
        }
        
        /// <summary>
        /// Per-slot loop that reads incoming SMS through ReadSMSTask while the slot's ReadSMS
        /// setting is on.
        /// </summary>
        private async Task SMSReadTask(int slot)
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(slot, $"{nameof(SMSReadTask)}.Start[{Thread.CurrentThread.ManagedThreadId}]");
            
            DateTime nextRun = DateTime.MinValue;
            while (_isServiceStarted)
            {
                ISettingsService settingsService = EngineContext.Current.Resolve<ISettingsService>();
                ApplicationSettings applicationSettings = EngineContext.Current.ApplicationSettings;

                var diagnostics = EngineContext.Current.ApplicationDiagnosticsReadSMS.GetValue(slot);
                // With ReadSMS off, a tick only waits and saves nothing; nextRun is kept, so
                // turning it on again runs the read task at once if that time has passed.
                if (applicationSettings.GetGatewaySettings(slot).ReadSMS)
                {
                    diagnostics.LastReadLoop = DateTime.Now;
                    await settingsService.SaveSettingsPart(diagnostics);

                    if (nextRun <= DateTime.Now)
                    {
                        logger.Debug(slot, $"{nameof(SMSReadTask)}.Loop[{Thread.CurrentThread.ManagedThreadId}]");

                        ReadSMSTask readSMSTask = new ReadSMSTask(slot);
                        readSMSTask.Log += (s, e) => { logger.Debug(slot, $"{nameof(SMSReadTask)}: " + e.Args); };
                        readSMSTask.Error += (s, e) =>
                        {
                            logger.Error(slot, $"{nameof(SMSReadTask)}: " + e.Args.Item1, e.Args.Item2);
                        };

                        await readSMSTask.Run();

                        // The next read is ReadSMSLoopInterval seconds after this one ends,
                        // whatever the read task did; for example, 60 gives a minute between
                        // reads.
                        nextRun = DateTime.Now.AddSeconds(applicationSettings.GetGatewaySettings(slot)
                            .ReadSMSLoopInterval);
                        logger.Debug(slot, $"{nameof(SMSReadTask)}.LoopEnd - next run at {nextRun:dd.MM.yyyy HH:mm:ss}");
                    }

                    diagnostics = EngineContext.Current.ApplicationDiagnosticsReadSMS.GetValue(slot);
                    diagnostics.LastReadLoop = DateTime.Now;
                    await settingsService.SaveSettingsPart(diagnostics);
                }

                await Task.Delay(LOOP_TIMESPAN);
            }
            
            logger.Debug(slot, $"{nameof(SMSReadTask)}.End[{Thread.CurrentThread.ManagedThreadId}]");
        }
        
        /// <summary>
        /// Per-slot loop that sends stored logs through SendLogTask every LogLoopInterval seconds,
        /// stamping LastLogLoop around each tick as the send loop does.
        /// </summary>
        private async Task LogSendTask(int slot)
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(slot, $"{nameof(LogSendTask)}.Start[{Thread.CurrentThread.ManagedThreadId}]");
            
            DateTime nextRun = DateTime.MinValue;
            while (_isServiceStarted)
            {
                ISettingsService settingsService = EngineContext.Current.Resolve<ISettingsService>();
                ApplicationSettings applicationSettings = EngineContext.Current.ApplicationSettings;
                
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsLog.GetValue(slot);
                diagnostics.LastLogLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);                

                if (nextRun <= DateTime.Now)
                {
                    logger.Debug(slot, $"{nameof(LogSendTask)}.Loop[{Thread.CurrentThread.ManagedThreadId}]");

                    SendLogTask sendLogTask = new SendLogTask(slot);
                    sendLogTask.Log += (s, e) => { logger.Debug(slot, $"{nameof(LogSendTask)}: " + e.Args); };
                    sendLogTask.Error +=
                        (s, e) => { logger.Error(slot, $"{nameof(LogSendTask)}: " + e.Args.Item1, e.Args.Item2); };
                    
                    await sendLogTask.Run();
                    
                    // Measured from the end of the run, so with LogLoopInterval 300 and a 20 s
                    // send, the runs start about 320 s apart.
                    nextRun = DateTime.Now.AddSeconds(applicationSettings.GetGatewaySettings(slot).LogLoopInterval);
                    logger.Debug(slot, $"{nameof(LogSendTask)}.LoopEnd - next run at {nextRun:dd.MM.yyyy HH:mm:ss}");
                }
                
                diagnostics = EngineContext.Current.ApplicationDiagnosticsLog.GetValue(slot);
                diagnostics.LastLogLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);
                
                await Task.Delay(LOOP_TIMESPAN);
            }
            
            logger.Debug(slot, $"{nameof(LogSendTask)}.End[{Thread.CurrentThread.ManagedThreadId}]");
        }
        
        /// <summary>
        /// Per-slot loop that processes the request queue through the core RunRequestQueueTask,
        /// rescheduling after BufferLoopInterval seconds and stamping LastRunRequestQueueLoop
        /// around each tick.
        /// </summary>
        private async Task RunRequestQueueTask(int slot)
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(slot, $"{nameof(RunRequestQueueTask)}.Start[{Thread.CurrentThread.ManagedThreadId}]");
            
            DateTime nextRun = DateTime.MinValue;
            while (_isServiceStarted)
            {
                ISettingsService settingsService = EngineContext.Current.Resolve<ISettingsService>();
                ApplicationSettings applicationSettings = EngineContext.Current.ApplicationSettings;
                
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsRunRequestQueue.GetValue(slot);
                diagnostics.LastRunRequestQueueLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);                

                if (nextRun <= DateTime.Now)
                {
                    logger.Debug(slot, $"{nameof(RunRequestQueueTask)}.Loop[{Thread.CurrentThread.ManagedThreadId}]");
                    
                    // Fully qualified because this method's own name hides the core task type.
                    TorreRio.Core.Tasks.RunRequestQueueTask runRequestQueueTask = new TorreRio.Core.Tasks.RunRequestQueueTask(slot);
                    runRequestQueueTask.Log += (s, e) => { logger.Debug(slot, $"{nameof(RunRequestQueueTask)}: " + e.Args); };
                    runRequestQueueTask.Error +=
                        (s, e) => { logger.Error(slot, $"{nameof(RunRequestQueueTask)}: " + e.Args.Item1, e.Args.Item2); };
                    
                    await runRequestQueueTask.Run();
                    
                    nextRun = DateTime.Now.AddSeconds(applicationSettings.GetGatewaySettings(slot).BufferLoopInterval);
                    logger.Debug(slot, $"{nameof(RunRequestQueueTask)}.LoopEnd - next run at {nextRun:dd.MM.yyyy HH:mm:ss}");
                }
                
                diagnostics = EngineContext.Current.ApplicationDiagnosticsRunRequestQueue.GetValue(slot);
                diagnostics.LastRunRequestQueueLoop = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);
                
                await Task.Delay(LOOP_TIMESPAN);
            }
            
            logger.Debug(slot, $"{nameof(RunRequestQueueTask)}.End[{Thread.CurrentThread.ManagedThreadId}]");
        }

        /// <summary>
        /// Continuation for every loop task, whatever its final status, such as RanToCompletion
        /// after a stop or Faulted after an exception; it logs the status and flushes the slot's
        /// buffer.
        /// </summary>
        private async void LogTaskComplete(int slot, string name, Task task)
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(slot, $"TaskComplete: {name} -> {task.Status}");
            await logger.ProcessBuffer(slot, true);
        }

        /// <summary>
        /// Releases the wake lock, unregisters the listeners, flushes each set slot's log buffer,
        /// then leaves the foreground and stops the service. _isServiceStarted is cleared at the
        /// end even if a step throws, so the loops end at their next check.
        /// </summary>
        private void StopService()
        {
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            logger.Info(0, $"{nameof(EndlessService)}.{nameof(StopService)}");
            try
            {
                // Null before any successful start and no longer held after an earlier stop; both
                // cases skip the release.
                if (_wakeLock?.IsHeld == true)
                {
                    _wakeLock.Release();
                }

                if (_signalStrengthsPhoneStateListener.Any())
                {
                    TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                    foreach (PhoneStateListener phoneStateListener in _signalStrengthsPhoneStateListener)
                    {
                        // Listening with no flags unregisters the listener from the
                        // TelephonyManager.
                        telephonyManager.Listen(phoneStateListener, PhoneStateListenerFlags.None);
                    }
                }

                // Flushing runs on the thread pool, and Wait blocks until each set slot's buffer
                // has been processed, so pending log lines are handled before the service stops.
                Task.Run(async () =>
                {
                    IDeviceService deviceService = EngineContext.Current.Resolve<IDeviceService>();
                    for (int i = 0; i < deviceService.GetSimSlotCount(); i++)
                    {
                        int slot = i + 1;
                        if (EngineContext.Current.ApplicationSettings.IsSlotSet(slot))
                        {
                            await logger.ProcessBuffer(slot, true);
                        }
                    }
                }).Wait();
                
                // true removes the notification posted in OnCreate; StopSelf then asks Android to
                // destroy the service.
                StopForeground(true);
                StopSelf();
            }
            catch (Exception e)
            {
                logger.Error(0, $"{nameof(EndlessService)}.{nameof(StopService)}.Error", e);
            }
            _isServiceStarted = false;
        }

        /// <summary>
        /// Builds the foreground notification. On Android 8.0 (API 26) and later it first creates a
        /// high-importance channel, since notifications there need one; older versions use the
        /// maximum priority instead.
        /// </summary>
        private Notification CreateNotification()
        {
            string channelId = "ENDLESS SERVICE CHANNEL";
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                NotificationChannel notificationChannel = new NotificationChannel(channelId, "galravex_channel", NotificationImportance.High)
                {
                    Description = "Endless Service channel"
                };
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
			
            // Android 12 and later reject a PendingIntent that is neither immutable nor mutable; the
            // notification's intent is never changed, so it is immutable.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(MainActivity)), PendingIntentFlags.Immutable);
            
            Notification.Builder builder;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder = new Notification.Builder(this, channelId);
            }
            else
            {
                builder = new Notification.Builder(this)
                    .SetPriority(NotificationCompat.PriorityMax);
            }
            
            return builder
                .SetContentTitle("GalraVex Service")
                .SetContentText("GalraVex Service is running!")
                .SetContentIntent(pendingIntent)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetTicker("GalraVex Ticker")
                .Build();
        }

        /// <summary>
        /// Wraps an unobserved task exception under a fixed message and hands it to
        /// MainApplication's logging.
        /// </summary>
        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            Exception exception = new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception);
            MainApplication.LogUnhandledException(exception);
        }
        
        /// <summary>
        /// ExceptionObject may not be an Exception, in which case the wrapper carries a null inner
        /// exception.
        /// </summary>
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            Exception exception = new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
            MainApplication.LogUnhandledException(exception);
        }
    }
}
