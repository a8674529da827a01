using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using AndroidX.Work;
using TorreRio.Core;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.BackgroundServices;
using TorreRio.Droid.Receivers;

namespace TorreRio.Droid.Services.Platforms
{
    /// <summary>
    /// What the single- and the multi-SIM device services share; they differ in the slots, the
    /// signal and the subscription an SMS goes through.
    /// </summary>
    public abstract class DroidDeviceService : IDroidDeviceService
    {
        /// <summary>
        /// The status receivers act only on actions that start with their ActionPattern, so these
        /// must match SMSSentStatusReceiver's and SMSDeliveredStatusReceiver's.
        /// </summary>
        private const string SMS_SENT_ACTION = "TorreRio.Droid.Contants.Intent.SMS_SEND";
        private const string SMS_DELIVERED_ACTION = "TorreRio.Droid.Contants.Intent.SMS_DELIVERED";

        private const int CHECKER_JOB_ID = 1;
        private const string CHECKER_WORK_NAME = "TorreRio.Checker";
        /// <summary>
        /// The WorkManager's shortest period; the job runs as often.
        /// </summary>
        private static readonly TimeSpan CHECKER_INTERVAL = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Static, because the receivers belong to the process: any instance can unregister them.
        /// </summary>
        private static readonly Dictionary<string, BroadcastReceiver> _smsStatusReceivers = new Dictionary<string, BroadcastReceiver>();

        private string _deviceId;

        #region [slots]

        public abstract int GetSimSlotCount();
        public abstract bool HasActiveSubscription(int slot);
        public abstract Task<SignalLevelType> GetSignalStrength(int slot);
        public abstract PhoneStateListener GetPhoneStateListener(int slot, out PhoneStateListenerFlags flags);

        /// <summary>
        /// The subscription whose SIM sends and receives the slot's SMS; null for the default one.
        /// </summary>
        protected abstract int? GetSubscriptionId(int slot);

        #endregion

        #region [sms]

        public Task<bool> SendSMS(SMSSender sender, Guid id, int slot, string number, string text)
        {
            try
            {
                int? subscriptionId = GetSubscriptionId(slot);
                SmsManager smsManager = subscriptionId == null ? SmsManager.Default : SmsManager.GetSmsManagerForSubscriptionId(subscriptionId.Value);
                IList<string> parts = smsManager.DivideMessage(text);

                // Unique per message, so the receivers of one message never see another's status.
                string unique = "." + Guid.NewGuid().ToString("N");
                PendingIntent sentIntent = RegisterSMSStatusReceiver(new SMSSentStatusReceiver { SMSSender = sender }, SMS_SENT_ACTION + unique, sender, id, slot, parts.Count);
                PendingIntent deliveredIntent = RegisterSMSStatusReceiver(new SMSDeliveredStatusReceiver { SMSSender = sender }, SMS_DELIVERED_ACTION + unique, sender, id, slot, parts.Count);

                // Only the last part carries the intents, so the status is reported once for the
                // whole message.
                var sentIntents = parts.Select((part, i) => i == parts.Count - 1 ? sentIntent : null).ToList();
                var deliveredIntents = parts.Select((part, i) => i == parts.Count - 1 ? deliveredIntent : null).ToList();
                smsManager.SendMultipartTextMessage(number, null, parts, sentIntents, deliveredIntents);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                EngineContext.Current.Resolve<ILogger>().Error(slot, "DroidDeviceService.SendSMS.Error", ex);
            }

            return Task.FromResult(false);
        }

        public bool UnregisterSMSStatusReceiver(string action)
        {
            BroadcastReceiver receiver;
            lock (_smsStatusReceivers)
            {
                if (!_smsStatusReceivers.Remove(action, out receiver))
                {
                    return false;
                }
            }

            Application.Context.UnregisterReceiver(receiver);
            return true;
        }

        /// <summary>
        /// The SMS received by the slot's SIM from the given time on, oldest first.
        /// </summary>
        public Task<List<SMS>> ReadSMS(int slot, DateTime from)
        {
            var messages = new List<SMS>();
            int? subscriptionId = GetSubscriptionId(slot);
            string selection = "date >= ?" + (subscriptionId == null ? "" : " AND sub_id = ?");
            var selectionArgs = new List<string> { DateTimeHelper.ToUnixTimeMillis(from).ToString() };
            if (subscriptionId != null)
            {
                selectionArgs.Add(subscriptionId.Value.ToString());
            }

            using (var cursor = Application.Context.ContentResolver.Query(Android.Net.Uri.Parse("content://sms/inbox"), new[] { "address", "body", "date" }, selection, selectionArgs.ToArray(), "date ASC"))
            {
                while (cursor != null && cursor.MoveToNext())
                {
                    messages.Add(new SMS
                    {
                        Number = cursor.GetString(cursor.GetColumnIndex("address")),
                        Text = cursor.GetString(cursor.GetColumnIndex("body")),
                        ReceivedAt = DateTimeOffset.FromUnixTimeMilliseconds(cursor.GetLong(cursor.GetColumnIndex("date"))).LocalDateTime
                    });
                }
            }

            return Task.FromResult(messages);
        }

        private PendingIntent RegisterSMSStatusReceiver(SMSStatusReceiver receiver, string action, SMSSender sender, Guid id, int slot, int totalParts)
        {
            Context context = Application.Context;
            lock (_smsStatusReceivers)
            {
                _smsStatusReceivers[action] = receiver;
            }
            context.RegisterReceiver(receiver, new IntentFilter(action));

            var intent = new Intent(action);
            intent.PutExtra("api_sms_id", id.ToByteArray());
            intent.PutExtra("api_sms_sender", (int)sender);
            intent.PutExtra("api_sms_part_total", totalParts);
            intent.PutExtra("api_sms_sim_slot", slot);
            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Immutable);
        }

        #endregion

        #region [device]

        public Task<bool> HasInternetConnection()
        {
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            return Task.FromResult(connectivityManager.ActiveNetworkInfo?.IsConnected == true);
        }

        public string MemoryInfo()
        {
            var activityManager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
            var memoryInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo(memoryInfo);
            return $"available {memoryInfo.AvailMem / 1048576} MB of {memoryInfo.TotalMem / 1048576} MB, low: {memoryInfo.LowMemory}";
        }

        /// <summary>
        /// Created on first use and kept in the settings, so it stays the same across restarts.
        /// </summary>
        public string GetDeviceId()
        {
            if (_deviceId == null)
            {
                var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                var deviceSettings = settingsService.GetSettings<DeviceSettings>().GetAwaiter().GetResult();
                if (string.IsNullOrEmpty(deviceSettings.UniqueId))
                {
                    deviceSettings.UniqueId = Guid.NewGuid().ToString();
                    settingsService.SaveSettings(deviceSettings).GetAwaiter().GetResult();
                }
                _deviceId = deviceSettings.UniqueId;
            }
            return _deviceId;
        }

        public string GetDeviceManufacturer()
        {
            return Build.Manufacturer;
        }

        public string GetDeviceModel()
        {
            return Build.Model;
        }

        public string GetAppVersion()
        {
            Context context = Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string GetOSVersion()
        {
            return $"Android {Build.VERSION.Release} (API {(int)Build.VERSION.SdkInt})";
        }

        public Task ShowIgnoreBatteryOptimizationSettings()
        {
            var intent = new Intent(Settings.ActionIgnoreBatteryOptimizationSettings);
            // Started from the application context, which has no task of its own.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }

        #endregion

        #region [background task]

        /// <summary>
        /// The checker job runs once after the interval and schedules the next one itself; the
        /// periodic work is a second way in, in case the job chain breaks.
        /// </summary>
        public void ScheduleTaskChecker()
        {
            Context context = Application.Context;

            var jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);
            var jobInfo = new JobInfo.Builder(CHECKER_JOB_ID, new ComponentName(context, Java.Lang.Class.FromType(typeof(CheckerJobService))))
                .SetMinimumLatency((long)CHECKER_INTERVAL.TotalMilliseconds)
                .Build();
            jobScheduler.Schedule(jobInfo);

            // Keep leaves enqueued work as it is, so each call does not push its next run back.
            var workRequest = PeriodicWorkRequest.Builder.From<CheckerWorker>(CHECKER_INTERVAL).Build();
            WorkManager.GetInstance(context).EnqueueUniquePeriodicWork(CHECKER_WORK_NAME, ExistingPeriodicWorkPolicy.Keep, workRequest);
        }

        public bool CanSendSMSBackgroundTaskStart()
        {
            var settings = EngineContext.Current.ApplicationSettings;
            return settings.ShouldAnyServiceRun() && settings.IsAnySlotSet();
        }

        public Task<bool> IsSendSMSBackgroundTaskRunning()
        {
            var activityManager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
            string className = Java.Lang.Class.FromType(typeof(EndlessService)).Name;
            return Task.FromResult(activityManager.GetRunningServices(int.MaxValue).Any(i => i.Service.ClassName == className));
        }

        public Task<bool> StartSendSMSBackgroundTask(string reason)
        {
            EngineContext.Current.Resolve<ILogger>().Info(0, $"StartSendSMSBackgroundTask ({reason})");
            return Task.FromResult(SendEndlessServiceAction(Actions.START));
        }

        public Task<bool> StopSendSMSBackgroundTask(string reason)
        {
            EngineContext.Current.Resolve<ILogger>().Info(0, $"StopSendSMSBackgroundTask ({reason})");
            return Task.FromResult(SendEndlessServiceAction(Actions.STOP));
        }

        /// <summary>
        /// A foreground start, since Android 8 and later do not let an app in the background start a
        /// service otherwise; EndlessService enters the foreground in its OnCreate.
        /// </summary>
        private bool SendEndlessServiceAction(Actions action)
        {
            try
            {
                Context context = Application.Context;
                var intent = new Intent(context, typeof(EndlessService));
                intent.SetAction(action.ToString());
                return context.StartForegroundService(intent) != null;
            }
            catch (Exception ex)
            {
                EngineContext.Current.Resolve<ILogger>().Error(0, $"DroidDeviceService.{action}.Error", ex);
            }

            return false;
        }

        #endregion
    }
}
