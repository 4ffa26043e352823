using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// The download actions that are running, and the events of their start and end.
    /// </summary>
    public class TViewDownloadActionList
    {
        private static readonly object syncRoot = new object();
        private static TViewDownloadActionList instance;

        public static TViewDownloadActionList Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null) instance = new TViewDownloadActionList();
                    return instance;
                }
            }
        }

        public delegate void StartedDelegate(TViewDownloadAction action);
        public delegate void CompleteDelegate(TViewDownloadAction action);

        /// <summary>
        /// Raised on the thread that began the action.
        /// </summary>
        public event StartedDelegate Started;

        /// <summary>
        /// Raised on the action's thread, once it has left the list.
        /// </summary>
        public event CompleteDelegate Complete;

        private readonly List<TViewDownloadAction> _actions = new List<TViewDownloadAction>();

        private TViewDownloadActionList()
        {
        }

        /// <summary>
        /// Sets the abort request of the running actions of this device on this chart: true makes
        /// each stop after its current block, with Aborted set.
        /// </summary>
        public void AbortDownloads(int device_data_id, ChartData chart, bool abort)
        {
            foreach (TViewDownloadAction action in Matching(device_data_id, chart))
                action.Abort(abort);
        }

        public bool DownloadInProgress(int device_data_id, ChartData chart)
        {
            return Matching(device_data_id, chart).Count > 0;
        }

        /// <summary>
        /// Whether a running action of this device on this chart has been asked to stop.
        /// </summary>
        public bool DownloadAborted(int device_data_id, ChartData chart)
        {
            foreach (TViewDownloadAction action in Matching(device_data_id, chart))
                if (action.Aborted) return true;
            return false;
        }

        internal void Add(TViewDownloadAction action)
        {
            lock (_actions)
            {
                _actions.Add(action);
            }
            Started?.Invoke(action);
        }

        internal void Remove(TViewDownloadAction action)
        {
            lock (_actions)
            {
                _actions.Remove(action);
            }
        }

        internal void InvokeComplete(TViewDownloadAction action)
        {
            Complete?.Invoke(action);
        }

        private List<TViewDownloadAction> Matching(int device_data_id, ChartData chart)
        {
            List<TViewDownloadAction> matching = new List<TViewDownloadAction>();
            lock (_actions)
            {
                foreach (TViewDownloadAction action in _actions)
                    if (action.DeviceDataID == device_data_id && action.Chart == chart) matching.Add(action);
            }
            return matching;
        }
    }
}
