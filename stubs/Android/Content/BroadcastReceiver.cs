// Stands in for android.content.BroadcastReceiver and IntentFilter: a receiver gets the broadcasts
// whose action its filter names, with the result code of the one who sent it.
using System.Collections.Generic;
using Android.App;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public Result ResultCode { get; set; }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        internal bool Matches(Intent intent) => _actions.Contains(intent.Action);
    }
}
