using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Infrastructure
{
    public enum CallStatus
    {
        New,
        Incoming,
        Outgoing,
        Started,
        Missed,
        Ended
    }

    /// <summary>
    /// A call in progress; Primary is set on the call that began while no other call was tracked.
    /// </summary>
    public class CallStateItem
    {
        public int Slot { get; set; }
        public string Number { get; set; }
        public bool Primary { get; set; }
        public CallStatus ActualCallStatus { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime? EndedAt { get; set; }
        public List<CallStatus> History { get; set; } = new List<CallStatus>();
    }

    /// <summary>
    /// Tracks the calls in progress by number; a call that reaches Missed or Ended is reported to
    /// the server for its slot and dropped.
    /// </summary>
    public class CallStateManager
    {
        private readonly Dictionary<string, CallStateItem> _calls = new Dictionary<string, CallStateItem>();

        public static CallStateManager Current { get; } = new CallStateManager();

        #region [methodes]

        public CallStateItem GetCallStateItem(string number)
        {
            lock (_calls)
            {
                return _calls.TryGetValue(number, out var item) ? item : null;
            }
        }

        public bool AnyCall()
        {
            lock (_calls)
            {
                return _calls.Any();
            }
        }

        public void NewCall(int slot, string number, CallStatus status)
        {
            var item = new CallStateItem { Slot = slot, Number = number, StartedAt = DateTime.Now };
            lock (_calls)
            {
                item.Primary = !_calls.Any();
                _calls[number] = item;
            }
            UpdateCall(number, status);
        }

        public void UpdateCall(string number, CallStatus status)
        {
            CallStateItem item;
            lock (_calls)
            {
                if (!_calls.TryGetValue(number, out item))
                {
                    return;
                }
                item.ActualCallStatus = status;
                item.History.Add(status);
                if (status != CallStatus.Missed && status != CallStatus.Ended)
                {
                    return;
                }
                item.EndedAt = DateTime.Now;
                _calls.Remove(number);
            }
            _ = ReportCall(item);
        }

        /// <summary>
        /// Ends every tracked call.
        /// </summary>
        public void FlushCalls()
        {
            string[] numbers;
            lock (_calls)
            {
                numbers = _calls.Keys.ToArray();
            }
            foreach (var number in numbers)
            {
                UpdateCall(number, CallStatus.Ended);
            }
        }

        /// <summary>
        /// Slot 0 is an unknown SIM: the call goes to the first set slot, and nowhere when none is.
        /// </summary>
        private async Task ReportCall(CallStateItem item)
        {
            var logger = EngineContext.Current.Resolve<ILogger>();
            try
            {
                int slot = item.Slot;
                var settings = EngineContext.Current.ApplicationSettings;
                if (slot == 0)
                {
                    int slotCount = EngineContext.Current.Resolve<IDeviceService>().GetSimSlotCount();
                    slot = Enumerable.Range(1, slotCount).FirstOrDefault(settings.IsSlotSet);
                }
                if (slot == 0 || !settings.IsSlotSet(slot))
                {
                    logger.Warning(0, $"CallStateManager: no slot to report the call of {item.Number}");
                    return;
                }
                if (!await EngineContext.Current.Resolve<IGalraVexClient>().ReportCall(slot, item))
                {
                    logger.Warning(slot, $"CallStateManager: call of {item.Number} not reported");
                }
            }
            catch (Exception ex)
            {
                logger.Error(0, "CallStateManager.ReportCall", ex);
            }
        }

        #endregion
    }
}
