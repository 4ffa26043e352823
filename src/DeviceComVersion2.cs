/*
 * Runs requests against a device over one stream, one request at a time. Each public operation
 * takes lock(this), builds a request object, and hands it to ExecuteDownload or ExecuteUpdate.
 * That method stores the request in current_download_data under current_download_mutex, so
 * AbortDownload on another thread can set its Abort flag. It then opens the stream and lets the
 * request talk to the device, using a cache shared across requests. Afterwards it raises the
 * completion event, closes the stream and clears the stored request. Failures are logged, delayed
 * by 250 ms and rethrown to the caller.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using TView;

namespace TView
{
    public class DeviceComVersion2 : DeviceCom
    {
        /// <summary>
        /// Guards current_download_data across threads. AbortDownload takes only this mutex and not
        /// lock(this), so it can reach a request while a download still holds the object lock.
        /// </summary>
        Mutex current_download_mutex;
        /// <summary>
        /// The request now running, or null between requests. ExecuteDownload and ExecuteUpdate set
        /// it on entry and clear it in a finally block.
        /// </summary>
        DeviceComVersion2Data current_download_data;

        /// <summary>
        /// One cache for the whole connection, passed into every Download and Update call. Entries
        /// expire after the InfoCacheTimeout setting.
        /// </summary>
        Cache<Type, DeviceDownloadInfo> _cache;


        /// <summary>
        /// Runs one request from start to end and returns its result, which is null when the
        /// request returns none. Any failure is logged at each level it passes and then rethrown.
        /// </summary>
        DeviceDownloadInfo ExecuteDownload(DeviceComVersion2Data data)
        {
            DeviceDownloadInfo ret = null;
 
            try
            {
				current_download_mutex.WaitOne();
				current_download_data = data;
				current_download_mutex.ReleaseMutex();

				try
				{
					try
					{
						TViewStream stream = Stream;
						string address="";

						try
						{
							// If the port's address cannot be read, logging carries on with an
							// empty address.
							address = stream.DevicePort.Address;
						}
						catch { };
						
						try
						{
							stream.Open();
						}
						catch (Exception ei) 
						{
							// A failed Open is logged and rethrown before Download is reached, so
							// the request is never handed a stream that did not open.
							Debug.log("Stream open exception occurred " + address + ": " + ei.Message + Environment.NewLine + ei.StackTrace);

							try
							{
								// force it closed, since open must have failed but we might still think it's open...
								stream.Close();
							}
							catch { };

							throw;
						};
						try
						{
							// current_download_data is the same object as data here. Completion
							// listeners are called only for a non-null result.
							ret = current_download_data.Download(stream, _cache);
							if (ret != null) InvokeDownloadComplete(ret, null);
						}
						catch (Exception e)
						{
							string msg = e.Message + Environment.NewLine + e.StackTrace;
							Debug.log(address + ": " + msg);
							throw;
						}
						finally
						{
							// The stream is closed whether Download succeeded or threw. A failure
							// in Close is swallowed so that it cannot replace the original
							// exception.
							try
							{
								stream.Close();
							}
							catch { };
						};
					}
					catch (ThreadAbortException)
					{
						// A thread abort passes straight up, with neither the delay nor the
						// logging below.
						throw;
					}
					catch (Exception)
					{
						Thread.Sleep(250);      // while we're erroning, try and crawl.  hopefully if we sleep, we don't error as fast...
						// Because each failure waits 250 ms before it is rethrown, a caller that
						// retries in a loop on one thread fails at most four times a second.
						throw;
					};
				}
				finally
				{
					// This runs even on failure, so a later AbortDownload cannot flag a request
					// that has already ended.
					current_download_mutex.WaitOne();
					current_download_data = null;
					current_download_mutex.ReleaseMutex();
				};
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                string msg = e.Message + Environment.NewLine + e.StackTrace;
                System.Console.Write(msg);
                Debug.log(msg);

                // ret is non-null here only when the request returned a result and a later step
                // threw. Listeners then get that result together with the exception.
                if (ret != null) InvokeDownloadComplete(ret, e);
                throw;            
            };
			return ret;
        }

        /// <summary>
        /// Follows the same sequence as ExecuteDownload, but calls Update with the port and name.
        /// On failure it raises no completion event.
        /// </summary>
        DeviceDownloadInfo ExecuteUpdate(DeviceComVersion2nSensorInfo data, char port, string name)
        {
            DeviceDownloadInfo ret = null;

            try
            {
                current_download_mutex.WaitOne();
                current_download_data = data;
                current_download_mutex.ReleaseMutex();

                try
                {
                    try
                    {
                        TViewStream stream = Stream;
                        string address = "";

                        try
                        {
                            address = stream.DevicePort.Address;
                        }
                        catch { };

                        try
                        {
                            stream.Open();
                        }
                        catch (Exception ei)
                        {
                            Debug.log("Stream open exception occurred " + address + ": " + ei.Message + Environment.NewLine + ei.StackTrace);

                            try
                            {
                                // force it closed, since open must have failed but we might still think it's open...
                                stream.Close();
                            }
                            catch { };

                            throw;
                        };
                        try
                        {
                            ret = data.Update(stream, _cache, port, name);
                            if (ret != null) InvokeDownloadComplete(ret, null);
                        }
                        catch (Exception e)
                        {
                            string msg = e.Message + Environment.NewLine + e.StackTrace;
                            Debug.log(address + ": " + msg);
                            throw;
                        }
                        finally
                        {
                            try
                            {
                                stream.Close();
                            }
                            catch { };
                        };
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(250);      // while we're erroning, try and crawl.  hopefully if we sleep, we don't error as fast...
                        throw;
                    };
                }
                finally
                {
                    current_download_mutex.WaitOne();
                    current_download_data = null;
                    current_download_mutex.ReleaseMutex();
                };
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                string msg = e.Message + Environment.NewLine + e.StackTrace;
                System.Console.Write(msg);
                Debug.log(msg);

                throw;
            };
            return ret;
        }

        public DeviceComVersion2(TViewStream stream) : base(stream)
        {
            current_download_mutex = new Mutex();
            current_download_data = null;

            // The mutex above is created unowned. The cache timeout comes from the application
            // settings.
            _cache = new Cache<Type, DeviceDownloadInfo>(Properties.Settings.Default.InfoCacheTimeout);
        }

        /// <summary>
        /// lock(this) lets only one request at a time use this connection's stream. Every public
        /// operation below takes the same lock.
        /// </summary>
        public override DeviceInfo UpdateSensorInfo(char port, string name)
        {
            lock (this)
            {
                return (DeviceInfo)ExecuteUpdate(new DeviceComVersion2nSensorInfo(this), port, name);
            };
        }

        public override DeviceInfo DownloadDeviceInfo(int retries = -1)
        {
            lock (this)
            {
                return (DeviceInfo)ExecuteDownload(new DeviceComVersion2DeviceInfo(this));
            };
        }

        public override DeviceSensorInfoList DownloadSensorInfo()
        {
            lock (this)
            {
                return (DeviceSensorInfoList)ExecuteDownload(new DeviceComVersion2nSensorInfo(this));
            };
        }

        public override DeviceAlarmInfo DownloadAlarmInfo()
        {
            lock (this)
            {
                return (DeviceAlarmInfo)ExecuteDownload(new DeviceComVersion2AlarmInfo(this));
            };
        }

        public override DeviceCurrent DownloadCurrent()
        {
            lock (this)
            {
                return (DeviceCurrent)ExecuteDownload(new DeviceComVersion2Current(this));
            };
        }

        public override DeviceDebugInfo DownloadDebugInfo()
        {
            lock (this)
            {
                return (DeviceDebugInfo)ExecuteDownload(new DeviceComVersion2DebugInfo(this));
            };
        }


        /// <summary>
        /// A request for zero samples returns an empty result at once, without opening the stream.
        /// </summary>
        public override DeviceSensorData DownloadData(
            DeviceDownloadCallbackDelegate block_callback,
            int port,
            DateTime Start,
            int num_samples,
            DeviceInfo device_info,      // if the caller already knows the devices info (i.e.  because a thread previously downloaded it), it is nice to pass in so we don't have to download it again.
            DeviceSensorInfoList sensor_info            
            )
        {
            lock (this)
            {                
                if (num_samples == 0) return new DeviceSensorData(port, Start, num_samples);

                var data = new DeviceComVersion2SensorData(this, block_callback, port, Start, num_samples);

                // use these if the caller provides them, but note that if these need to be downloaded automatically, be sure to
                // use the instances in the parent class - since that is where updated/cached download information will be!
                data.DeviceInfo = device_info;
                data.SensorInfo = sensor_info;

                // Each finished block is passed through sd_BlockComplete to the block-complete
                // event while the download is still running.
                data.BlockComplete += sd_BlockComplete;

                return (DeviceSensorData)ExecuteDownload(data);
            };
        }

        // caller doesn't know the device or sensor info, so specify null and allow them to be downloaded...
        public override DeviceSensorData DownloadData(DeviceDownloadCallbackDelegate block_callback, int port, DateTime Start, int num_samples)
        {
            return DownloadData(block_callback, port, Start, num_samples, null, null);
        }

        private void sd_BlockComplete(DeviceComVersion2SensorData sender, DeviceSensorData block_data, Exception e)
        {
            InvokeDownloadBlockComplete(block_data, e);
        }


        /// <summary>
        /// Only flags the running request, which must itself notice Abort and stop. With no request
        /// running, nothing happens. Errors are logged, not thrown.
        /// </summary>
        public override void AbortDownload()
        {
            try
            {
                current_download_mutex.WaitOne();
                if (current_download_data != null)
                {
                    current_download_data.Abort = true;
                };
                current_download_mutex.ReleaseMutex();
            }
            catch (Exception e)
            {
                Debug.log("Caught exception while aborting download in DeviceComVersion2:" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
            };
        }

        /// <summary>
        /// Goes through the download path for its stream handling and logging. The result is
        /// dropped.
        /// </summary>
        public override void RebootToBootloader()
        {
            lock (this)
            {
                ExecuteDownload(new DeviceComVersion2RebootToBootloader(this));
            };
        }
    }
}
