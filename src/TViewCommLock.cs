/*
 * Guards communication with one process-wide on/off switch. Instance builds the single object on
 * first use under instanceLock and returns that same object on every later call. A caller takes
 * the switch with Lock, which returns false at once when the switch is held instead of waiting.
 * After Lock returns true, the caller must call Release so that a later Lock can succeed.
 */
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TView
{
    internal class TViewCommLock
    {
        private static volatile TViewCommLock _instance = null;
        private static readonly object instanceLock = new object();

        public static TViewCommLock Instance
        {
            get
            {
                // Checking and creating inside the lock stops two first callers from each building
                // their own object.
                lock (instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new TViewCommLock();
                    }
                    return _instance;
                }
            }
        }

        private static readonly object blockLock = new object();
        private bool _communicationLock;

        private TViewCommLock()
        {
            _communicationLock = false;
        }

        public bool Lock()
        {
            // The test and the set are one step, so two threads never both take the switch.
            lock (blockLock)
            {
            if ( _communicationLock == true )
            {
                return false;
            }
            else
            {
                _communicationLock = true;
                return true;
            }
            }
        }

        public void Release()
        {
            _communicationLock = false;
        }
    }
}
