/*
 * Writes each log item to a local file and, for gateway slots whose minimum level the item meets,
 * queues it in a per-slot buffer that is flushed to the server. Write sends items with slot 0 or
 * less to every configured SIM slot, or to slot 0 when none is set. WriteInternal appends to the
 * file, then buffers the item and starts a background ProcessBuffer for positive slots.
 * ProcessBuffer, serialized by a semaphore, takes a slot's buffer and sends it when it reaches the
 * loop count, holds an error or is forced, and otherwise merges it back. The buffer and semaphore
 * are static and shared by all instances.
 */
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorreRio.Droid.Services.Logging
{
    public class DroidLogger : ILogger
    {
        public const string TAG = "TorreRioDroidLogger";

        /// <summary>
        /// Maps a slot number to its pending items, each keyed by a new Guid so that identical
        /// items never collide.
        /// </summary>
        private static readonly ConcurrentDictionary<int, ConcurrentDictionary<Guid, LogItem>> _logBuffer = new ConcurrentDictionary<int, ConcurrentDictionary<Guid, LogItem>>();
        /// <summary>
        /// One permit, so only one ProcessBuffer runs at a time, across all slots.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public DroidLogger()
        {

        }

        public void Write(int slot, LogItem item)
        {
            try
            {
                // With two SIM slots where only the second is set, the item goes to slot 2 only,
                // and with none set it goes to slot 0, which is file-only.
                if (slot <= 0)
                {
                    var wrote = false;

                    var deviceService = EngineContext.Current.Resolve<IDeviceService>();

                    for (var i = 0; i < deviceService.GetSimSlotCount(); i++)
                    {
                        // Slots are numbered from 1 while the loop index starts at 0.
                        var subscriberIndex = i + 1;
                        if (EngineContext.Current.ApplicationSettings.IsSlotSet(subscriberIndex))
                        {
                            WriteInternal(subscriberIndex, item);
                            wrote = true;
                        }
                    }

                    if (wrote == false)
                    {
                        WriteInternal(0, item);
                    }
                }
                else
                {
                    WriteInternal(slot, item);
                }
            }
            catch
            {

            }
        }

        private void WriteInternal(int slot, LogItem item)
        {
            // With local set to true the check always passes, so every item reaches the file.
            if (IsLogEnabled(slot, item.Level, true))
            {
                try
                {
                    AppendLog(slot, item);
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Wtf(TAG, "error append log");
                }
            }

            // Slot 0 never reaches the server, because IsLogEnabled returns false for it.
            if (IsLogEnabled(slot, item.Level, false) && slot > 0)
            {
                // Async send to server

                try
                {
                    // Another writer may add first, in which case TryAdd keeps the existing buffer
                    // and TryGetValue then fetches that one.
                    if (_logBuffer.ContainsKey(slot) == false)
                    {
                        _logBuffer.TryAdd(slot, new ConcurrentDictionary<Guid, LogItem>());
                    }

                    if (_logBuffer.TryGetValue(slot, out var buffer) == false)
                    {
                        // True only if ProcessBuffer removed the buffer between the two calls, and
                        // then the item is not queued.
                        return;
                    }

                    buffer.TryAdd(Guid.NewGuid(), item);

                    // Each queued item starts a flush attempt, and the attempt itself decides
                    // whether enough has piled up.
                    Task.Run(async () =>
                    {
                        await ProcessBuffer(slot);
                    });
                }
                catch
                {

                }
            }
        }

        public List<string> ReadAll()
        {
           var logs = new List<string>();

            try
            {
                var file = GetFilename();

                if (File.Exists(file))
                {
                    // The true flag lets the reader detect a byte-order mark to choose the
                    // encoding.
                    using (StreamReader r = new StreamReader(file, true))
                    {
                        string line;
                        while ((line = r.ReadLine()) != null)
                        {
                            logs.Add(line);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }

            // Returned newest first because the file is appended in time order, and after a read
            // failure the lines read so far are still returned.
            logs.Reverse();

            return logs;
        }

        public void AppendLog(int slot, LogItem item)
        {
            try
            {
                var file = GetFilename();
                // Multi-line items such as stack traces become a single line, so ReadAll yields
                // one entry per item.
                var log = string.Format("{0}", item).Replace(Environment.NewLine, "-->");

                if (File.Exists(file))
                {
                    // The size is in KB, so the file is emptied once it grows past 2048 KB.
                    if (GetLocalFileSize() > 2048)
                    {
                        File.WriteAllText(file, "");
                        // The marker goes back through Write and AppendLog into the now-empty
                        // file, and the current item is appended after it.
                        Write(slot, new LogItem(LogLevel.Info, "LOG CLEARED!", ""));
                    }

                    File.AppendAllLines(file, new[] { log });
                }
                else
                {
                    File.WriteAllLines(file, new[] { log });
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void ClearAll()
        {
            try
            {
                var file = GetFilename();
                // Deleting a file that does not exist does not throw.
                System.IO.File.Delete(file);
            }
            catch (Exception ex)
            {
            }
        }

        private string GetFilename()
        {
            // On Android, Personal maps to the app's private files directory.
            var dirPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return System.IO.Path.Combine(dirPath, "app.log");
        }

        public async Task ProcessBuffer(int slot, bool force = false)
        {
            // These defaults cover an exception thrown before the buffer is taken, and a failed
            // TryRemove sets buffer to null but returns before it is used.
            var buffer = new ConcurrentDictionary<Guid, LogItem>();
            var logs = new LogItem[0];

            try
            {
                await _semaphore.WaitAsync();

                // Removing the whole buffer means writers start a fresh one while this batch is
                // handled.
                if (_logBuffer.TryRemove(slot, out buffer) == false)
                {
                    return;
                }

                // With a loop count of 10, four Info items keep waiting, but one Error item among
                // them sends all four at once.
                var save = force || buffer.Count >= EngineContext.Current.ApplicationSettings.GetGatewaySettings(slot).LogLoopCount || buffer.Any(i => i.Value.Level >= LogLevel.Error);

                if (!save || buffer.Count == 0)
                {
                    if (buffer.Count > 0)
                    {
                        // Put back and merged into any buffer that writers created in the
                        // meantime.
                        _logBuffer.AddOrUpdate(slot, buffer, (key, current) =>
                        {
                            foreach (var pair in buffer)
                            {
                                current.TryAdd(pair.Key, pair.Value);
                            }

                            return current;
                        });
                    }

                    return;
                }

                var applicationStatusLog = EngineContext.Current.ApplicationDiagnosticsLog.GetValue(slot);
                // Saved before the send, so this records the time of the attempt, not of a
                // success.
                applicationStatusLog.LastLogAttemp = DateTime.Now;

                var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                await settingsService.SaveSettingsPart(applicationStatusLog);

                logs = buffer.Select(i => i.Value).ToArray();
                // The batch leaves the buffer while it is sent; a failure below puts it back once.
                buffer.Clear();

                var apiClient = EngineContext.Current.Resolve<IGalraVexClient>();
                var saved = await apiClient.Log(slot, logs.Select(i => new LogRequestData
                {
                    Level = i.Level,
                    Message = string.IsNullOrEmpty(i.FullMessage)? i.ShortMessage : i.ShortMessage + " :: " + i.FullMessage,
                    TimeStamp = i.TimeStamp
                }));

                if (saved == false)
                {
                    // Thrown so that the catch restores the batch just as it would after a network
                    // exception.
                    throw new Exception("Send logs failed!");
                }
            }
            catch (Exception ex)
            {
                foreach (var log in logs)
                {
                    buffer.TryAdd(Guid.NewGuid(), log);
                }

                // A warning carrying the failure message is queued as well, so a later successful
                // send reports it.
                buffer.TryAdd(Guid.NewGuid(), new LogItem(LogLevel.Warning, ex.Message, ""));

                // Merged, because writers may have created a new buffer while the batch was sent.
                _logBuffer.AddOrUpdate(slot, buffer, (key, current) =>
                {
                    foreach (var pair in buffer)
                    {
                        current.TryAdd(pair.Key, pair.Value);
                    }

                    return current;
                });
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private bool IsLogEnabled(int slot, LogLevel level, bool local)
        {
            if (local)
            {
                return true;
            }

            if (slot > 0)
            {
                var setting = EngineContext.Current.ApplicationSettings;
                // Levels are compared by enum value against the gateway's LogMinimumLevel.
                return level >= setting.GetGatewaySettings(slot).LogMinimumLevel;
            }

            return false;
        }

        public decimal GetLocalFileSize()
        {
            try
            {
                var file = GetFilename();
                
                if (File.Exists(file))
                {
                    var fileInfo = new FileInfo(file);
                    // Bytes are divided by 1024 to give KB, so 3,145,728 bytes gives 3072.
                    return (decimal)fileInfo.Length / 1024;
                }
            }
            catch
            {

            }

            // A missing file and an I/O error both read as size 0.
            return 0m;
        }
    }
}
