using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace TorreRio.Core.Helpers
{
    /// <summary>
    /// Callbacks for the results of activities started for a result, each under a request code of
    /// its own; MainActivity hands every result here.
    /// </summary>
    public static class CustomActivityResultCallbackRegistry
    {
        private static readonly Dictionary<int, Action<Result, Intent>> _callbacks = new Dictionary<int, Action<Result, Intent>>();
        private static int _lastRequestCode;

        #region [static methodes]

        /// <summary>
        /// Returns the request code to start the activity with.
        /// </summary>
        public static int RegisterActivityResultCallback(Action<Result, Intent> callback)
        {
            lock (_callbacks)
            {
                // Request codes must fit in 16 bits, so they wrap around.
                _lastRequestCode = (_lastRequestCode + 1) & 0xFFFF;
                _callbacks[_lastRequestCode] = callback;
                return _lastRequestCode;
            }
        }

        public static void UnregisterActivityResultCallback(int requestCode)
        {
            lock (_callbacks)
            {
                _callbacks.Remove(requestCode);
            }
        }

        /// <summary>
        /// A result whose request code has no callback is ignored.
        /// </summary>
        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            Action<Result, Intent> callback;
            lock (_callbacks)
            {
                _callbacks.TryGetValue(requestCode, out callback);
            }
            callback?.Invoke(resultCode, data);
        }

        #endregion
    }
}
