/*
 * Keeps the application's download schedules in one process-wide object that is loaded from, and
 * saved to, a per-user configuration file whose name carries a "_ddb" suffix. Each stored schedule
 * has a reader (CurrentReadingThread) at the same index in Threads, or null when building it
 * failed. Every method that adds or removes schedules changes both lists together under
 * _schedule_mutex, so the indexes stay paired. The first use of Instance loads the file, copying
 * in the previous application version's file when the section is missing, and falls back to an
 * empty, freshly saved set after backing up a file it cannot read. Changes are written back after
 * each add, remove, modify or device removal, listeners hear of them through the Schedule events,
 * and on application exit all readers are aborted.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZedGraph;

namespace TView
{
    /// <summary>
    /// Derives from ConfigurationElement so Schedules can be a configuration property; objects are
    /// only built through the private constructor, by the loaders in this class.
    /// </summary>
    public class DownloadDatabase : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Volatile so the unlocked null test in Instantiate sees an instance fully published by
        /// another thread; the loaders set it as well as Instantiate.
        /// </summary>
        private static volatile DownloadDatabase instance;
        /// <summary>
        /// Lock object for the double-checked creation in Instantiate.
        /// </summary>
        private static object syncRoot = new Object();

        #region delegates
        /// <summary>
        /// Handlers receive the schedule ID; ScheduleRemoving is declared with the Removed delegate
        /// type, which has the same signature.
        /// </summary>
        public delegate void ScheduleAddedEventHandler(DownloadDatabase sender, int dsid);
        public delegate void ScheduleRemovedEventHandler(DownloadDatabase sender, int dsid);
        public delegate void ScheduleRemovingEventHandler(DownloadDatabase sender, int dsid);
        #endregion

        #region events
        public event ScheduleRemovedEventHandler ScheduleRemoving;
        public event ScheduleRemovedEventHandler ScheduleRemoved;
        public event ScheduleAddedEventHandler ScheduleAdded;
        #endregion

        #region member variables
        /// <summary>
        /// Next ID that Add hands out; the loaders set it to one more than the highest stored ID,
        /// while an instance built after a failed load keeps 0.
        /// </summary>
        private int _next_id = 0;
        /// <summary>
        /// Guards Schedules and Threads together; methods release it before calling
        /// SaveConfiguration, which takes it again.
        /// </summary>
        private Mutex _schedule_mutex;
        /// <summary>
        /// Monitor object pulsed when the user info changes, waking one thread that waits on it
        /// with Monitor.Wait.
        /// </summary>
        private Object _pulse_object;
        /// <summary>
        /// One reader per schedule, index-aligned with Schedules; an entry is null when
        /// GetNewThread threw for that schedule.
        /// </summary>
        private List<CurrentReadingThread> Threads;
        #endregion

        private DownloadDatabase()
        {
            // Registers Shutdown so readers are aborted when the application exits.
            TViewExit.AddCallback(new TViewExit.ShutdownCallbackDelegate(Shutdown));
            _pulse_object = new Object();
            ScheduleRemoving = null;
            ScheduleRemoved = null;
            ScheduleAdded = null;
            _next_id = 0;
            _schedule_mutex = new Mutex(false);
            // Lets this class drop a device's schedules before the device disappears.
            DeviceDatabase.Instance.DeviceRemoving += new DeviceDatabase.DeviceRemovedEventHandler(DeviceRemoving);
            UserInfo.Instance.Changed += new UserInfo.ChangedDelegate(Instance_Changed);
            Threads = new List<CurrentReadingThread>();
        }

        /// <summary>
        /// Exit callback: errors from Close are written to the console so they do not escape into
        /// the rest of the shutdown sequence.
        /// </summary>
        private void Shutdown()
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once loaded, and the inner one
        /// stops a second thread from loading again after it waited on the lock.
        /// </summary>
        public static void Instantiate()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        // GetConfiguration sets instance itself on success, so a null instance
                        // afterwards means the file could not be read.
                        GetConfiguration();
                        if (!IsInitialized)
                        {
                            // The unreadable file is copied aside before the empty instance's save
                            // overwrites it; a null name means no backup was made, and the message
                            // then leaves the path out.
                            string backupFn = BackupConfiguration();
                            string message = "Device download config file corrupt.  Ignoring.";
                            if (backupFn != null)
                                message += "\nBackup of config file saved to " + backupFn;
                            MessageQueue.AddMessage(new Message(null, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error));
                            // This instance has no schedules and _next_id 0; the save writes that
                            // empty set to the file.
                            instance = new DownloadDatabase();
                            instance.SaveConfiguration();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True once a loader or the fallback in Instantiate has set instance; Instantiate uses it
        /// to detect a failed load.
        /// </summary>
        public static bool IsInitialized
        {
            get { return instance != null; }
        }

        public static DownloadDatabase Instance
        {
            get
            {
                // Every access goes through Instantiate, so the first use from any thread loads
                // the file.
                Instantiate();
                return instance;
            }
        }

        /// <summary>
        /// Runs when the user info changes; it only wakes a waiter and leaves the schedules
        /// untouched.
        /// </summary>
        private void Instance_Changed(object sender)
        {
            lock (_pulse_object)
            {
                Monitor.Pulse(_pulse_object);
            }
        }

        /// <summary>
        /// Drops every schedule for the removed device and aborts their readers, without raising
        /// the Schedule events. The index steps back after each removal so the entry shifted into
        /// that place is checked too; e.g. schedules for devices [5, 5, 7] with 5 removed end as
        /// [7].
        /// </summary>
        private void DeviceRemoving(DeviceDatabase sender, int device_data_id)
        {
            _schedule_mutex.WaitOne();
            for (int i = 0; i < Schedules.Count; i++)
                if (Schedules[i].DeviceDataID == device_data_id)
                {
                    Schedules.RemoveAt(i);
                    if (Threads[i] != null)
                        Threads[i].AbortDownloading();
                    Threads.RemoveAt(i);
                    i--;
                }
            _schedule_mutex.ReleaseMutex();
            // Saved after the mutex is released; the file is rewritten even when no schedule
            // matched.
            SaveConfiguration();
        }

        /// <summary>
        /// The ID is taken from _next_id and _next_id is bumped under the mutex, so two adds never get
        /// the same ID. The returned value equals ds.ID. If building the reader throws, a null
        /// placeholder keeps Threads aligned with Schedules and the schedule is still kept and saved.
        /// </summary>
        public int Add(DownloadSchedule ds)
        {
            _schedule_mutex.WaitOne();
            ds.ID = _next_id++;
            Schedules.Add(ds);
            try
            {
                CurrentReadingThread thread = GetNewThread(ds);
                Threads.Add(thread);
            }
            catch
            {
                Threads.Add(null);
            }
            _schedule_mutex.ReleaseMutex();
            SaveConfiguration();
            // Raised after the save and outside the mutex, so handlers find the new schedule
            // already stored.
            if (ScheduleAdded != null)
                ScheduleAdded(this, ds.ID);
            return ds.ID;
        }

        /// <summary>
        /// Linear search by ID under the mutex; returns the first match, or null when no schedule
        /// has that ID.
        /// </summary>
        public DownloadSchedule Get(int dsid)
        {
            DownloadSchedule rds = null;
            _schedule_mutex.WaitOne();
            for (int i = 0; i < Schedules.Count; i++)
            {
                if (dsid == Schedules[i].ID)
                {
                    rds = Schedules[i];
                    break;
                }
            }
            _schedule_mutex.ReleaseMutex();
            return rds;
        }

        /// <summary>
        /// Removes every schedule with this ID together with its reader. ScheduleRemoving fires
        /// before the mutex is taken, so handlers can still look the schedule up; the save and
        /// ScheduleRemoved follow even when no schedule had the ID.
        /// </summary>
        public void Remove(int dsid)
        {
            if (ScheduleRemoving != null)
                ScheduleRemoving(this, dsid);
            _schedule_mutex.WaitOne();
            for (int i = 0; i < Schedules.Count; i++)
            {
                if (dsid == Schedules[i].ID)
                {
                    Schedules.RemoveAt(i);
                    if (Threads[i] != null)
                        Threads[i].AbortDownloading();
                    Threads.RemoveAt(i);
                    i--;
                }
            }
            _schedule_mutex.ReleaseMutex();
            SaveConfiguration();
            if (ScheduleRemoved != null)
                ScheduleRemoved(this, dsid);
        }

        /// <summary>
        /// Takes the stored schedule (from Get) after it was changed: the running reader is given
        /// the new settings and the file is saved. The exception is thrown after the mutex is
        /// released so the lock is not left held.
        /// </summary>
        public void Modify(DownloadSchedule ds)
        {
            _schedule_mutex.WaitOne();
            bool found = false;
            // Schedules itself is not written here; the saved file reflects ds only when ds is the
            // element already held in the collection.
            for (int i = 0; i < Schedules.Count; i++)
                if (Schedules[i].ID == ds.ID)
                {
                    found = true;
                    // A schedule whose reader failed to build keeps its null entry and is only
                    // saved.
                    if (Threads[i] != null)
                        Threads[i].SetupSchedule(ds);
                    break;
                }
            _schedule_mutex.ReleaseMutex();
            if (!found)
                throw new Exception("Tried to modify a schedule that didn't exist");
            SaveConfiguration();
        }

        /// <summary>
        /// Empties both lists and aborts each reader but does not save, so the file still holds the
        /// schedules for the next start. Because of RemoveAt and the step back, the loop always
        /// works on index 0 until the lists are empty.
        /// </summary>
        public void Close()
        {
            _schedule_mutex.WaitOne();
            for (int i = 0; i < Schedules.Count; i++)
            {
                Schedules.RemoveAt(i);
                if (Threads[i] != null)
                    Threads[i].AbortDownloading();
                Threads.RemoveAt(i);
                i--;
            }
            _schedule_mutex.ReleaseMutex();
        }

        /// <summary>
        /// Incremented by GetRoamingConfigFilename on each call.
        /// </summary>
        static int count = 0;
        /// <summary>
        /// Builds a reader for the schedule's device, with a chart titled by the device name and
        /// sized from the AutoDownloadChart settings, then applies the schedule to it. Failures are
        /// logged and rethrown, and callers turn them into a null entry in Threads.
        /// </summary>
        private CurrentReadingThread GetNewThread(DownloadSchedule schedule)
        {
            try
            {
		        string deviceName = DeviceDatabase.Instance.DeviceName(schedule.DeviceDataID);
                ChartData cd = new ChartData (deviceName
                    , 0, 0
                    , global::TView.Properties.Settings.Default.AutoDownloadChartWidth
                    , global::TView.Properties.Settings.Default.AutoDownloadChartHeight
                    , false
                    , LegendPos.Bottom
                    , Color.White);
                CurrentReadingThread thread = new CurrentReadingThread (schedule.DeviceDataID, cd);
                thread.SetupSchedule(schedule);
                return thread;
            }
            catch(Exception e)
            {
                Debug.log ("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Persisted as the required "schedules" element. The setter replaces the whole set: under
        /// the mutex it aborts all readers, clears the old collection and stores the new one; then
        /// it saves and builds a reader for each incoming schedule, adding null for any that fail.
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("schedules", IsRequired = true)]
        public DownloadScheduleElementCollection Schedules
        {
            get { return (DownloadScheduleElementCollection)this["schedules"]; }
            private set
            {
                _schedule_mutex.WaitOne();

                DownloadScheduleElementCollection old = (DownloadScheduleElementCollection)this["schedules"];

                if (Threads != null)
                {
                    while (Threads.Count > 0)
                    {
                        if (Threads[0] != null)
                            Threads[0].AbortDownloading();
                        Threads.RemoveAt(0);
                    }
                }
                if (old != null)
                {
                    old.Clear();
                }

                // old now refers to the incoming collection, so the loop below builds readers for
                // the new schedules.
                old = value;
                this["schedules"] = value;

                _schedule_mutex.ReleaseMutex();
                // The save comes before the readers are rebuilt, so the file is written even if
                // every reader fails.
                SaveConfiguration();
                Threads = new List<CurrentReadingThread>();
                foreach (DownloadSchedule ds in old)
                {
                    try
                    {
                        CurrentReadingThread thread = GetNewThread(ds);
                        Threads.Add(thread);
                    }
                    catch
                    {
                        Threads.Add(null);
                    }
                }
            }
        }

        /// <summary>
        /// These three route backup, load and save to the roaming per-user variants.
        /// </summary>
        private static string BackupConfiguration()
        {
            return BackupRoamingConfiguration();
        }
        private static void GetConfiguration()
        {
            GetRoamingConfiguration();
        }
        public void SaveConfiguration()
        {
            SaveRoamingConfiguration();
        }

        /// <summary>
        /// Copies the config file next to itself and returns the copy's path. The name is fn +
        /// ".bak", or else the first free of fn0.bak to fn99.bak; e.g. with user_ddb.config.bak and
        /// user_ddb.config0.bak taken, the copy is user_ddb.config1.bak. When all names are taken
        /// or the copy fails, null is returned.
        /// </summary>
        private static string BackupRoamingConfiguration()
        {
            // Perform configuration file saving.
            string fn = GetRoamingConfigFilename();
            string backup_fn = fn + ".bak";
            try
            {
                if (File.Exists(backup_fn))
                {
                    for (int i = 0; i < 100; i++)
                    {
                        backup_fn = fn + i.ToString() + ".bak";
                        if (!File.Exists(backup_fn))
                            break;
                    }
                }
                if (!File.Exists(backup_fn))
                    File.Copy(fn, backup_fn);
                else
                    return null;
            }
            catch
            {
                return null;
            }
            return backup_fn;
        }
        /// <summary>
        /// Same naming scheme and null returns as BackupRoamingConfiguration, applied to the name
        /// from GetAppConfigFilename.
        /// </summary>
        private static string BackupAppConfiguration()
        {
            // Perform configuration file saving.
            string fn = GetAppConfigFilename();
            string backup_fn = fn + ".bak";
            try
            {
                if (File.Exists(backup_fn))
                {
                    for (int i = 0; i < 100; i++)
                    {
                        backup_fn = fn + i.ToString() + ".bak";
                        if (!File.Exists(backup_fn))
                            break;
                    }
                }
                if (!File.Exists(backup_fn))
                    File.Copy(fn, backup_fn);
                else
                    return null;
            }
            catch
            {
                return null;
            }
            return backup_fn;
        }

        /// <summary>
        /// Derives the download-database file from the per-user roaming-and-local config path by
        /// inserting "_ddb" before the extension. For example, user.config becomes user_ddb.config,
        /// and a name without an extension just gets "_ddb" appended, so the file sits in the same
        /// per-version folder as the user settings.
        /// </summary>
        private static string GetRoamingConfigFilename()
        {
            // Get the full name 
            // This specifies the full path to the configuration file.
            // For example:
            // C:\Documents and Settings\
            //      user-name\Local Settings\ | Application Data\
            //      company-name\
            //      app-name_Url_evi550hh3vjr0cgw0w54w2lytrlmxl5v\
            //      1.0.0.0\user.config
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            count++;
            string fn = configuration.FilePath;

            if (System.IO.Path.HasExtension(fn))
            {
                string ext = System.IO.Path.GetExtension(fn);
                fn = fn.Substring(0, fn.Length - ext.Length) + "_ddb" + ext;
            }
            else
                fn += "_ddb";
            return fn;
        }

        private static string GetPreviousRoamingConfigFilename(string fn, out Version thisVersion, out Version prevVersion)
        {
            string dn = Directory.GetParent(fn).FullName;
            thisVersion = new Version(Directory.GetParent(fn).Name);
            prevVersion = null;
            string prevDir = null;
            foreach (DirectoryInfo di in Directory.GetParent(dn).GetDirectories())
            {
                if (di.FullName == dn)
                    continue;
                Version v;
                try
                {
                    v = new Version(di.Name);
                }
                catch { continue; }
                if (v >= thisVersion)
                    continue;
                if (prevVersion == null || prevVersion < v)
                {
                    prevVersion = v;
                    prevDir = di.FullName;
                }
            }
            if (prevDir == null)
                return null;
            // prevDir is already a full path, so the outer Combine returns it unchanged and only
            // the file name is appended.
            return System.IO.Path.Combine(System.IO.Path.Combine(Directory.GetParent(dn).FullName, prevDir), Path.GetFileName(fn));
        }

        private static string GetAppConfigFilename()
        {
            // The first command-line argument names the executable; it is resolved against the
            // current directory to open that executable's config.
            string configFile = Environment.GetCommandLineArgs()[0];

            string configFilepath = System.IO.Path.Combine(Environment.CurrentDirectory, configFile);
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(configFilepath);
                string fn = configuration.FilePath;

                if (System.IO.Path.HasExtension(fn))
                {
                    string ext = System.IO.Path.GetExtension(fn);
                    fn = fn.Substring(0, fn.Length - ext.Length) + "_ddb." + ext;
                }
                else
                    fn += "_ddb";
            }
            catch (Exception e)
            {
                Console.Write("Config caught exception " + e.ToString());
            }

            return null;
        }
        /// <summary>
        /// Loads the roaming file into a new instance. The loop normally runs once and repeats only
        /// after an older version's file has been copied in, and copied limits that to a single
        /// copy. Exceptions are logged; one thrown before the instance is built leaves instance
        /// null, which Instantiate treats as a corrupt file.
        /// </summary>
        private static void GetRoamingConfiguration()
        {
            instance = null;
            // IDs are numbered from 1: with stored IDs 3 and 7 the next is 8, and with none it
            // stays 1.
            int maxid = 1;
            string sectionName = "DownloadDatabase";
            DownloadDatabaseConfigurationSection config = null;
            ExeConfigurationFileMap mapping;
            Configuration configuration;
            bool copied = false;

            string fileFullName = GetRoamingConfigFilename();
            try
            {
                while (fileFullName != null)
                {
                    mapping = new ExeConfigurationFileMap();
                    mapping.ExeConfigFilename = fileFullName;

                    // Open the configuration file.
                    configuration = ConfigurationManager.OpenMappedExeConfiguration(
                        mapping, ConfigurationUserLevel.None);

                    Debug.log("Configuration file is: " + configuration.FilePath);

                    // Retrieve the current section.
                    config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
                    // This ensures the config file is created if it doesn't already exist. Full,
                    // because Mono's Modified drops the content of a section that was only read.
                    configuration.Save(ConfigurationSaveMode.Full);
                    ConfigurationManager.RefreshSection(sectionName);

                    // If the stored version of the setting has the correct type, then cast it.
                    if (config == null)
                    {
                        // Try the config from the previous version
                        try
                        {
                            Version thisVersion, prevVersion;
                            // Throws when the current folder name is not a version; the catch
                            // below then falls through to a new empty section.
                            string prevFileFullName = GetPreviousRoamingConfigFilename(fileFullName, out thisVersion, out prevVersion);
                            if (prevFileFullName != null && !copied)
                            {
                                string dn = System.IO.Path.GetDirectoryName(fileFullName);
                                if (!Directory.Exists(dn))
                                    Directory.CreateDirectory(dn);

                                // The current roaming user.config file doesn't contain any configuration
                                // Try the config from the last version, over the file that
                                // the save above has just made; once only, should it lack the
                                // section too.
                                File.Copy(prevFileFullName, fileFullName, true);
                                copied = true;
                                // MajorRevision and MinorRevision are the two halves of Revision,
                                // so this matches older versions 1.0.x.0 of any build; for those,
                                // the stored type name of the section is rewritten to the short
                                // form used below.
                                if (prevVersion.Major == 1 && prevVersion.MajorRevision == 0 && prevVersion.Minor == 0 && prevVersion.MinorRevision == 0)
                                    ConfigUpdate.ReplaceInFile(fileFullName, "TView.DownloadDatabaseConfigurationSection, TViewIP, Version=2025.09.10.01, Culture=neutral, PublicKeyToken=cb0e10b7555c4b75", "TView.DownloadDatabaseConfigurationSection, TViewIP");
                                // Rereads the copied file from the top of the loop.
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.log("Unable to open backup config file.  Exception: " + e.Message);
                            Debug.log  (e.StackTrace);
                            config = null;
                        }

                        // Reached when no older file exists, one was already copied, or the lookup
                        // failed; a new empty section is added so later saves find it.
                        if (config == null)
                        {
                            config = new DownloadDatabaseConfigurationSection();
                            // MachineToLocalUser allows the section to be defined in machine,
                            // application, roaming-user and local-user files, which a per-user
                            // file needs.
                            config.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                            config.SectionInformation.AllowOverride = true;

                            // Specify an assembly and type Name for the custom configuration section.
                            // (used when the GetSection() is called)
                            // Be sure that the type is inheirited from System.Configuration.ConfigurationSection.
                            config.SectionInformation.Type = "TView.DownloadDatabaseConfigurationSection, TViewIP";

                            configuration.Sections.Add(sectionName, config);
                            configuration.Save(ConfigurationSaveMode.Modified);
                            ConfigurationManager.RefreshSection(sectionName);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < config.DownloadDatabaseElement.Count; i++)
                            if (config.DownloadDatabaseElement[i].ID >= maxid)
                                maxid = config.DownloadDatabaseElement[i].ID + 1;
                    }
                    instance = new DownloadDatabase();
                    // The setter starts a reader for each loaded schedule and saves the file back.
                    instance.Schedules = config.DownloadDatabaseElement;
                    // Set after Schedules, replacing the 0 left by the constructor.
                    instance._next_id = maxid;
                    break;
                }
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to read download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
            catch (Exception e)
            {
                Debug.status("Unable to read download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
        }

        /// <summary>
        /// Writes the current schedules into the roaming file's section. A file that fails to open
        /// or to yield the section is deleted and started anew. Errors are only logged, so callers
        /// get no sign that a save failed.
        /// </summary>
        private void SaveRoamingConfiguration()
        {
            string sectionName = "DownloadDatabase";
            DownloadDatabaseConfigurationSection config = null;
            try
            {
                // Open the configuration file using the file mappiong.
                ExeConfigurationFileMap mapping = new ExeConfigurationFileMap();
                mapping.ExeConfigFilename = GetRoamingConfigFilename();
                Configuration configuration;

                // Mono already refuses a file that does not parse when opening it
                try
                {
                    configuration = ConfigurationManager.OpenMappedExeConfiguration(
                        mapping, ConfigurationUserLevel.None);
                    config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
                }
                catch
                {
                    // The schedules are rewritten in full below, so only the stale content is
                    // lost.
                    File.Delete(mapping.ExeConfigFilename);
                    config = null;
                    configuration = ConfigurationManager.OpenMappedExeConfiguration(
                        mapping, ConfigurationUserLevel.None);
                }
                // Writes the file before the section is filled, creating it if it is absent.
                configuration.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(sectionName);

                // If the stored version of the setting has the correct type, then cast it.
                if (config == null)
                {
                    config = new DownloadDatabaseConfigurationSection();

                    // Specify that the file can be saved by both the roaming per user and local per user.
                    // You must use the same user sections in the .config (not just the same sections)
                    // for this to work properly.
                    config.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    config.SectionInformation.AllowOverride = true;

                    // Specify an assembly and type Name for the custom configuration section.
                    // (used when the GetSection() is called)
                    // Be sure that the type is inheirited from System.Configuration.ConfigurationSection.
                    config.SectionInformation.Type = "TView.DownloadDatabaseConfigurationSection, TViewIP";

                    // The mutex is taken while the schedules are copied into the section. Callers
                    // must not hold the mutex when they call this.
                    _schedule_mutex.WaitOne();
                    for (int i = 0; i < Schedules.Count; i++)
                        config.DownloadDatabaseElement.Add(Schedules[i]);
                    _schedule_mutex.ReleaseMutex();
                    configuration.Sections.Add(sectionName, config);
                }
                else
                {
                    // Cleared and refilled so that schedules removed since the last save also
                    // disappear from the file.
                    config.DownloadDatabaseElement.Clear();
                    _schedule_mutex.WaitOne();
                    for (int i = 0; i < Schedules.Count; i++)
                        config.DownloadDatabaseElement.Add(Schedules[i]);
                    _schedule_mutex.ReleaseMutex();
                }
                // Full, because Mono's Modified leaves out what was loaded with its default
                // value, and so the port 0 entry of a loaded schedule.
                configuration.Save(ConfigurationSaveMode.Full);
                ConfigurationManager.RefreshSection(sectionName);

                Debug.log("Configuration file is: " + configuration.FilePath);
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to save download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
            catch (Exception e)
            {
                Debug.status("Unable to save download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
        }
        /// <summary>
        /// Alternative loader on the executable's own config file: it adds an empty section when
        /// absent, then builds the instance with the same ID rule as the roaming loader. Only
        /// configuration errors are caught.
        /// </summary>
        private static void GetAppConfiguration()
        {
            instance = null;
            string configFile = Environment.GetCommandLineArgs()[0];

            string configFilepath = System.IO.Path.Combine(Environment.CurrentDirectory, configFile);
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(configFilepath);
                string sectionName = "DownloadDatabase";
                DownloadDatabaseConfigurationSection config = new DownloadDatabaseConfigurationSection();
                if (configuration.Sections[sectionName] == null)
                {
                    configuration.Sections.Add(sectionName, config);
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(sectionName);
                }
                config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
                instance = new DownloadDatabase();
                int maxid = 1;
                for (int i = 0; i < config.DownloadDatabaseElement.Count; i++)
                    if (config.DownloadDatabaseElement[i].ID >= maxid)
                        maxid = config.DownloadDatabaseElement[i].ID + 1;
                instance.Schedules = config.DownloadDatabaseElement;
                instance._next_id = maxid;
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to read download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
        }
        /// <summary>
        /// Alternative save to the executable's config file. Opening the file is outside the try,
        /// so failures there reach the caller, and only configuration errors inside are caught.
        /// </summary>
        private void SaveAppConfiguration()
        {
            string configFile = Environment.GetCommandLineArgs()[0];

            string configFilepath = System.IO.Path.Combine(Environment.CurrentDirectory, configFile);
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(configFilepath);
            try
            {

                string sectionName = "DownloadDatabase";
                DownloadDatabaseConfigurationSection config = new DownloadDatabaseConfigurationSection();
                if (configuration.Sections[sectionName] == null)
                {
                    configuration.Sections.Add(sectionName, config);
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(sectionName);
                }
                config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
                config.DownloadDatabaseElement.Clear();
                _schedule_mutex.WaitOne();
                for (int i = 0; i < Schedules.Count; i++)
                    config.DownloadDatabaseElement.Add(Schedules[i]);
                _schedule_mutex.ReleaseMutex();
                configuration.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(sectionName);
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to save download database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
            Debug.log("Configuration file is: " + configuration.FilePath);
        }

        // Creates an Application Configuration File (.exe.config) to handle
        // roaming user and local user settings.
        // It does not require elevated privileges to run.
        private static void MapExeConfiguration()
        {
            instance = null;

            // Get the application configuration file.
            Configuration configuration =
                ConfigurationManager.OpenExeConfiguration(
                ConfigurationUserLevel.None);
            Console.WriteLine(configuration.FilePath);

            if (configuration == null)
            {
                Console.WriteLine("The configuration file does not exist.");
                Console.WriteLine("Use OpenExeConfiguration to create the file.");
            }

            // Create an application configuration file for the roaming and local user.

            // Get the executable file name without the extension.
            string appName = Environment.GetCommandLineArgs()[0];

            // Save the application configuration file using the new name.
            // Note: It must use the executable name (with the exe file extension!)
            string configFile = appName + ".2.config";
            // Copies the application config to the executable name plus ".2.config", which is then
            // mapped and given a DownloadDatabase section.
            configuration.SaveAs(configFile, ConfigurationSaveMode.Full);

            // Map to the new .config file.
            ExeConfigurationFileMap mapping = new ExeConfigurationFileMap();
            mapping.ExeConfigFilename = configFile;
            configuration =
                ConfigurationManager.OpenMappedExeConfiguration(mapping,
                ConfigurationUserLevel.None);

            string sectionName = "DownloadDatabase";
            DownloadDatabaseConfigurationSection config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
            if (config == null)
            {
                config = new DownloadDatabaseConfigurationSection();
                configuration.Sections.Add(sectionName, config);
            }
            else
                config = (DownloadDatabaseConfigurationSection)configuration.GetSection(sectionName);
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(sectionName);

            // instance was cleared at the start, so this runs Instantiate and loads again from the
            // roaming file.
            DownloadDatabase device = DownloadDatabase.Instance;

            Debug.log("Configuration file is: " + configuration.FilePath);
        }
    }
}
