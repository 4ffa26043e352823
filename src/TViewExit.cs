/*
 * Shutdown runs each registered callback at most once. The first call sets the flag, copies the
 * list and empties it under the lock, then calls the copies outside the lock, so a callback may
 * add or remove callbacks while the loop runs. Later calls return at once.
 */
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// Runs every registered callback once when the program exits.
    /// </summary>
    public static class TViewExit
    {
        public delegate void ShutdownCallbackDelegate();

        private static readonly object _sync = new object();
        private static readonly List<ShutdownCallbackDelegate> _callbacks = new List<ShutdownCallbackDelegate>();
        /// <summary>
        /// Set by the first Shutdown and never cleared.
        /// </summary>
        private static bool _shutting_down = false;

        public static bool ShuttingDown
        {
            get { lock (_sync) { return _shutting_down; } }
        }

        public static void AddCallback(ShutdownCallbackDelegate callback)
        {
            lock (_sync)
            {
                // A callback added after Shutdown has begun is stored but never run.
                _callbacks.Add(callback);
            }
        }

        public static void RemoveCallback(ShutdownCallbackDelegate callback)
        {
            lock (_sync)
            {
                _callbacks.Remove(callback);
            }
        }

        public static void Shutdown()
        {
            List<ShutdownCallbackDelegate> callbacks;
            lock (_sync)
            {
                if (_shutting_down) return;
                _shutting_down = true;
                callbacks = new List<ShutdownCallbackDelegate>(_callbacks);
                _callbacks.Clear();
            }
            foreach (ShutdownCallbackDelegate callback in callbacks)
            {
                // A callback that throws is logged, and the rest still run.
                try
                {
                    callback();
                }
                catch (System.Exception e)
                {
                    Debug.log("Shutdown callback failed: " + e.Message);
                }
            }
        }
    }
}
