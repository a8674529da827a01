/*
 * Backs a main page with status and settings values for a single SIM slot, refreshed by polling.
 * The constructor calls Init once, and Run starts a five-second timer that calls Init again. Init
 * checks permissions and starts ReadValues, which pulls device state, per-slot settings and
 * diagnostics from EngineContext and writes them through the property setters. Every setter goes
 * through SetProperty, so only values that actually change raise PropertyChanged. Commands let the
 * page edit the queue id, which is saved to settings before its masked form is shown, and request
 * the required permissions.
 */
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Platforms;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace TorreRio.Models
{
    public class MainPageModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region props

        /// <summary>
        /// Fixed for the lifetime of the object, so Info shows which model instance is on screen
        /// next to how many refreshes it has run.
        /// </summary>
        private Guid _instanceId = Guid.NewGuid();
        /// <summary>
        /// Has no setter; Init raises its change notification by name after each increment of
        /// _refreshCount, so after the constructor call and two timer ticks the text ends in "(3)".
        /// </summary>
        public string Info
        {
            get
            {
                return $"{_instanceId} ({_refreshCount})";
            }
        }

        /// <summary>
        /// Slot number used for every per-slot read and write in this class; nothing here changes
        /// it.
        /// </summary>
        private int _slot = 1;
        private string _queueId = "";
        public string QueueId
        {
            get 
            { 
                return _queueId; 
            }
            // The setter masks whatever it receives, so this property never holds the full id; the
            // raw value is kept only in settings.
            set
            {
                SetProperty(ref _queueId, MaskQueueId(value));
            }
        }

        /// <summary>
        /// Builds a new Command on each read. The prompt allows at most 10 characters with a
        /// numeric keyboard, and a null or empty answer leaves settings and QueueId unchanged.
        /// </summary>
        public ICommand EditQueueId
        {
            get
            {
                return new Command(() =>
                {
                    // Dispatched to the main thread because the prompt is UI.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var newValue = await Application.Current.MainPage.DisplayPromptAsync("Edit queue id", "Insert your queue id:", "OK", "Cancel", "queue id", 10, Keyboard.Numeric, "");
                        if (!string.IsNullOrEmpty(newValue))
                        {
                            // The raw id is saved to settings first; only then is QueueId set,
                            // which stores the masked form.
                            var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                            var settings = EngineContext.Current.ApplicationSettings;
                            settings.SetQueueId(newValue, _slot);
                            await settingsService.SaveSettings(settings);
                            QueueId = newValue;
                            // Sends device info for the slot as a task that is not awaited, so the
                            // command finishes without waiting for the send.
                            _ = System.Threading.Tasks.Task.Factory.StartNew(async () =>
                            {
                                await EngineContext.Current.Resolve<IGalraVexClient>().SendDeviceInfo(_slot);
                            });
                        }
                    });
                });
            }
        }

        private string _line1Number = "";
        public string Line1Number
        {
            get
            {
                return _line1Number;
            }
            set
            {
                SetProperty(ref _line1Number, value);
            }
        }
        private string _subscriberId = "";
        public string SubscriberId 
        {
            get
            {
                return _subscriberId;
            }
            set
            {
                SetProperty(ref _subscriberId, value);
            }
        }
        private string _simSerialNumber = "";
        public string SimSerialNumber
        {
            get
            {
                return _simSerialNumber;
            }
            set
            {
                SetProperty(ref _simSerialNumber, value);
            }
        }
        private string _deviceId = "";
        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                SetProperty(ref _deviceId, value);
            }
        }
        private string _signalStrength = "";
        public string SignalStrength
        {
            get
            {
                return _signalStrength;
            }
            set
            {
                SetProperty(ref _signalStrength, value);
            }
        }
        private bool _hasInternetAccess;
        public bool HasInternetAccess 
        { 
            get
            {
                return _hasInternetAccess;
            }
            set
            {
                SetProperty(ref _hasInternetAccess, value);
            }
        }
        private DateTime _lastSendSMSAttemp = DateTime.MinValue;
        public DateTime LastSendSMSAttemp
        {
            get
            {
                return _lastSendSMSAttemp;
            }
            set
            {
                SetProperty(ref _lastSendSMSAttemp, value);
            }
        }
        private DateTime _lastReadSMSAttemp = DateTime.MinValue;
        public DateTime LastReadSMSAttemp
        {
            get
            {
                return _lastReadSMSAttemp;        
            }
            set
            {
                SetProperty(ref _lastReadSMSAttemp, value);
            }
        }
        private DateTime _lastLogAttemp = DateTime.MinValue;
        public DateTime LastLogAttemp
        {
            get
            {
                return _lastLogAttemp;
            }
            set
            {
                SetProperty(ref _lastLogAttemp, value);
            }
        }
        private bool _hasRequiredPermission;
        public bool HasRequiredPermission 
        { 
            get
            {
                return _hasRequiredPermission;
            }
            set
            {
                SetProperty(ref _hasRequiredPermission, value);
            }
        }
        /// <summary>
        /// Requests every permission in XamAppEngine.RequiredPermissions. HasRequiredPermission
        /// changes only on the next CheckPermissions call, not through this command.
        /// </summary>
        public ICommand RequestRequiredPermission
        {
            get
            {
                return new Command(() =>
                {
                    RequestPermissions(XamAppEngine.RequiredPermissions);
                });
            }
        }
        public ICommand FetchSettingsAndSendSMS
        {
            get
            {
                return new Command(() =>
                {
                    
                });
            }
        }
        private bool _isJobRunning;
        public bool IsJobRunning
        {
            get
            {
                return _isJobRunning;
            }
            set
            {
                // The name is passed explicitly because the callback follows it positionally.
                // SetProperty runs the callback before IsJobRunning's own notification, but the
                // field is already set by then, so JobToogleText reads the new value.
                SetProperty(ref _isJobRunning, value, "IsJobRunning", () => OnPropertyChanged("JobToogleText"));
            }
        }
        /// <summary>
        /// Computed from IsJobRunning with no backing field, so it is refreshed only through the
        /// IsJobRunning callback.
        /// </summary>
        public string JobToogleText
        {
            get
            {
                return IsJobRunning ? "STOP" : "START";
            }
        }
        private string _settingsHash = "";
        public string SettingsHash
        {
            get
            {
                return _settingsHash;
            }
            set
            {
                SetProperty(ref _settingsHash, value);
            }
        }

        private string _apiBaseUrl = "";
        public string ApiBaseUrl
        {
            get
            {
                return _apiBaseUrl; 
            }
            set
            {
                SetProperty(ref _apiBaseUrl, value);
            }
        }
        private int _delayBetweenMessages;
        public int DelayBetweenMessages
        {
            get
            {
                return _delayBetweenMessages;
            }
            set
            {
                SetProperty(ref _delayBetweenMessages, value);
            }
        }
        private int _delayBetweenCheckQueue;
        public int DelayBetweenCheckQueue
        {
            get
            {
                return _delayBetweenCheckQueue;
            }
            set
            {
                SetProperty(ref _delayBetweenCheckQueue, value);
            }
        }
        private decimal _logFileSizeKB;
        public decimal LogFileSizeKB
        {
            get
            {
                return _logFileSizeKB;
            }
            set
            {
                SetProperty(ref _logFileSizeKB, value);
            }
        }

        #region program
        /// <summary>
        /// Counts Init calls, including the one from the constructor; only Info reads it.
        /// </summary>
        private int _refreshCount = 0;
        public MainPageModel()
        {
            Init();
        }
        /// <summary>
        /// Device.StartTimer repeats while the callback returns true, so this refresh never stops.
        /// Each call to Run starts another timer.
        /// </summary>
        public void Run()
        {
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                Init();
                return true;
            });
        }
        /// <summary>
        /// Permissions are checked synchronously, but ReadValues only starts its work, so Info is
        /// raised before the new values arrive.
        /// </summary>
        private void Init()
        {
            _refreshCount++;
            CheckPermissions();
            ReadValues();
            OnPropertyChanged("Info");
        }

        private void ReadValues()
        {
            // Runs as a task that Init does not wait for, so its setters raise PropertyChanged
            // from whatever thread the task runs on. The awaits run in sequence, so a slow signal
            // or connectivity check delays every later value in the same pass.
            _ = System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                DeviceId = deviceService.GetDeviceId();
                SignalLevelType deviceSignalLevel = await deviceService.GetSignalStrength(_slot);
                SignalStrength = deviceSignalLevel.ToString();
                HasInternetAccess = await deviceService.HasInternetConnection();
                var settings = EngineContext.Current.ApplicationSettings;
                // Goes through the QueueId setter, so the id read from settings is masked the same
                // way as after an edit.
                QueueId = settings.GetQueueId(_slot);
                SettingsHash = settings.GetGatewaySettingsHash(_slot);
                // Only the timestamp of each diagnostics record for the slot is copied. The three
                // last-attempt values stay at DateTime.MinValue until the first pass reaches them.
                var lastSendValue = EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(_slot);
                LastSendSMSAttemp = lastSendValue.LastSendAttemp;
                var lastReadValue = EngineContext.Current.ApplicationDiagnosticsReadSMS.GetValue(_slot);
                LastReadSMSAttemp = lastReadValue.LastReadAttemp;
                var lastLogValue = EngineContext.Current.ApplicationDiagnosticsLog.GetValue(_slot);
                LastLogAttemp = lastLogValue.LastLogAttemp;
                var gatewaySettings = settings.GetGatewaySettings(_slot);
                ApiBaseUrl = gatewaySettings.ApiBaseUrl;
                DelayBetweenMessages = gatewaySettings.DelayBetweenMessages;
                DelayBetweenCheckQueue = gatewaySettings.DelayBetweenCheckQueue;
                IsJobRunning = await deviceService.IsSendSMSBackgroundTaskRunning();
                var logger = EngineContext.Current.Resolve<Core.Services.Logging.ILogger>();
                LogFileSizeKB = logger.GetLocalFileSize();
                // Checked again at the end of the pass, so a permission granted while it ran shows
                // up without waiting for the next tick.
                CheckPermissions();
            });
        }

        private void CheckPermissions()
        {
            var deviceService = EngineContext.Current.Resolve<IPermissionService>();
            HasRequiredPermission = deviceService.HasPermissions(XamAppEngine.RequiredPermissions);
        }

        /// <summary>
        /// Runs on the main thread. If the permission service returns false, the user sees an alert
        /// pointing to the app's settings; otherwise nothing is shown here.
        /// </summary>
        private void RequestPermissions(params PlatformPermission[] permissions)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool requestResult = EngineContext.Current.Resolve<IPermissionService>().RequestPermissions(permissions);
                if (!requestResult)
                {
                    await Application.Current.MainPage.DisplayAlert("Permission error", "Cannot request permission.\nEnable it manually in Settings > Application > TorreRio.", "OK");
                }
            });
        }

        /// <summary>
        /// Keeps the first two and last two characters and replaces every other one with "*", so
        /// "12345678" becomes "12****78". An id of four characters or fewer, such as "abc", comes
        /// back unchanged because every index matches a kept position.
        /// </summary>
        private string MaskQueueId(string queueId)
        {
            var result = "";
            for (int i = 0; i < queueId.Length; i++)
            {
                if (i == 0 || i == 1 || i == queueId.Length - 2 || i == queueId.Length - 1)
                {
                    result += queueId[i].ToString();
                }
                else
                {
                    result += "*";
                }
            }
            return result;
        }

        #endregion

        #region PropertyChange

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with the default equality comparer and returns false without notifying when the
        /// value is unchanged, so the five-second refresh raises events only for values that
        /// differ. On a change it stores the value, runs onChanged, then raises PropertyChanged for
        /// propertyName, which defaults to the name of the calling property.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
                                      [CallerMemberName]string propertyName = "",
                                      Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
        #endregion
    }
}
