/*
 * Queues toast messages for forms and shows them one at a time on each form's UI thread through
 * AntdUI Message. Separately, each message is written to hourly text files by a background task.
 * ShowMessage enqueues an item, starts a drain of the queue, and hands a formatted line to
 * logQueue. The static constructor loads the Language.Languages resources and starts
 * ProcessLogQueue, which collects lines in batches and passes them to WriteLogsAsync. CleanupLogs,
 * which can also run on a timer, deletes date folders and hour files older than the retention
 * period, using limits from Config.
 */
using AntdUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Message = AntdUI.Message;

namespace CoreTool.LogHelper
{
    public enum MessagePriority
    {
        Low,
        Normal,
        High
    }

    public static class MessageHelper
    {
        /// <summary>
        /// Messages leave in FIFO order. Priority only decides whether an item is admitted, not
        /// when it is shown.
        /// </summary>
        private static readonly ConcurrentQueue<MessageItem> messageQueue = new ConcurrentQueue<MessageItem>();
        private static readonly ResourceManager resourceManager;
        /// <summary>
        /// The single slot marks a drain in progress. A second drain that finds it taken returns at
        /// once.
        /// </summary>
        private static readonly SemaphoreSlim processingSemaphore = new SemaphoreSlim(1, 1);

        // 日志写入相关
        private static readonly BlockingCollection<string> logQueue = new BlockingCollection<string>();
        /// <summary>
        /// Holds the task that runs ProcessLogQueue, started once by the static constructor.
        /// </summary>
        private static readonly Task logProcessorTask;
        // 日志清理定时器，保存引用以免被回收
        private static System.Threading.Timer logCleanupTimer;

        static MessageHelper()
        {
            resourceManager = new ResourceManager("Language.Languages", typeof(Language.LanguageManager).Assembly);
            logProcessorTask = Task.Run(ProcessLogQueue);
        }

        public static void ShowMessage(Form form, string messageKey, TType type, MessagePriority priority = MessagePriority.Normal, Font font = null, int? duration = null)
        {
            // When 20 (MaxQueueSize) or more items are waiting, Low and Normal messages are
            // dropped without being shown or logged. High is always enqueued, so the queue can
            // grow past the limit.
            if (messageQueue.Count >= Config.MaxQueueSize && priority != MessagePriority.High)
                return;

            var newItem = new MessageItem
            {
                Form = form,
                MessageKey = messageKey,
                Type = type,
                Font = font ?? form.Font,
                Priority = priority,
                Timestamp = DateTime.Now,
                Duration = duration ?? Config.DefaultDuration
            };

            messageQueue.Enqueue(newItem);
            // Each call starts a drain. If one is already running, the new one returns immediately
            // and the running loop picks up this item.
            Task.Run(ProcessMessageQueue);

            // 异步记录日志
            Task.Run(() => LogMessage(newItem));
        }

        private static async Task ProcessMessageQueue()
        {
            // A zero timeout makes WaitAsync return false immediately instead of waiting for the
            // running drain to finish.
            if (!await processingSemaphore.WaitAsync(0))
                return;

            try
            {
                while (messageQueue.TryDequeue(out MessageItem item))
                {
                    try
                    {
                        await DisplayMessage(item);
                    }
                    catch (Exception ex)
                    {
                        // A form that is closed or has no handle yet loses only its own message.
                        Console.WriteLine($"显示消息时出错: {ex.Message}");
                    }
                    // The pause follows every message, including the last. With the 500 ms
                    // default, three queued messages start about 500 ms apart, plus each one's
                    // display call.
                    await Task.Delay(Config.ThrottleInterval);
                }
            }
            finally
            {
                processingSemaphore.Release();
            }

            // A message queued after the loop found the queue empty, but before the release, had
            // its own drain turned away; a new drain picks it up.
            if (!messageQueue.IsEmpty)
                await ProcessMessageQueue();
        }

        /// <summary>
        /// Task.Run moves the blocking Invoke onto a pool thread, and awaiting the task makes the
        /// drain wait until the form's UI thread has run the lambda.
        /// </summary>
        private static Task DisplayMessage(MessageItem item)
        {
            return Task.Run(() =>
            {
                item.Form.Invoke(new MethodInvoker(() =>
                {
                    string localizedMessage = GetLocalizedMessage(item.MessageKey);
                    // A TType other than these four shows nothing, although it is still written to
                    // the log.
                    switch (item.Type)
                    {
                        case TType.Success:
                            Message.success(item.Form, localizedMessage, item.Font, item.Duration);
                            break;
                        case TType.Error:
                            Message.error(item.Form, localizedMessage, item.Font, item.Duration);
                            break;
                        case TType.Warn:
                            Message.warn(item.Form, localizedMessage, item.Font, item.Duration);
                            break;
                        case TType.Info:
                            Message.info(item.Form, localizedMessage, item.Font, item.Duration);
                            break;
                    }
                }));
            });
        }

        private static void LogMessage(MessageItem item)
        {
            // The key is resolved here on a pool thread, so it uses that thread's
            // CurrentUICulture, not the UI thread's culture.
            string logEntry = $"{item.Timestamp:yyyy-MM-dd HH:mm:ss} - {item.Type}: {GetLocalizedMessage(item.MessageKey)}";
            logQueue.Add(logEntry);
        }

        private static async Task ProcessLogQueue()
        {
            // Runs until the collection is marked complete and empty. A failed batch is printed
            // and the loop carries on.
            while (!logQueue.IsCompleted)
            {
                try
                {
                    List<string> logBatch = new List<string>();
                    // A batch ends at 100 lines or after 100 ms with no new line. A steady stream
                    // is written in chunks of up to 100, and a lone line waits about 100 ms.
                    while (logBatch.Count < 100 && logQueue.TryTake(out string logMessage, 100))
                    {
                        logBatch.Add(logMessage);
                    }

                    if (logBatch.Count > 0)
                    {
                        await WriteLogsAsync(logBatch);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"处理日志队列时出错: {ex.Message}");
                }
            }
        }

        private static async Task WriteLogsAsync(List<string> logs)
        {
            DateTime now = DateTime.Now;
            // The folder and hour come from when the batch is written, not from the item's
            // Timestamp. A line queued just before an hour boundary can land in the next hour's
            // file.
            string logDirectory = Path.Combine(Config.LogBaseDirectory, now.ToString("yyyy-MM-dd"));
            string logFileName = $"Log_{now:HH}.txt";
            string logFilePath = Path.Combine(logDirectory, logFileName);

            try
            {
                Directory.CreateDirectory(logDirectory);
                // The second argument set to true opens the file for appending and creates it if
                // it is missing.
                using (var writer = new StreamWriter(logFilePath, true))
                {
                    foreach (string log in logs)
                    {
                        await writer.WriteLineAsync(log);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"写入日志时出错: {ex.Message}");
            }
        }


        // 清理过期日志
        public static void CleanupLogs()
        {
            try
            {
                var baseDir = new DirectoryInfo(Config.LogBaseDirectory);
                if (!baseDir.Exists) return;

                var cutoffDate = DateTime.Now.AddDays(-Config.LogRetentionDays);

                foreach (var dateDir in baseDir.GetDirectories())
                {
                    // Folders whose names do not parse as yyyy-MM-dd are left untouched.
                    if (DateTime.TryParseExact(dateDir.Name, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dirDate))
                    {
                        // The folder's date is its midnight. If the whole day ends before the
                        // cutoff, the day goes, files and all.
                        if (dirDate.AddDays(1) <= cutoffDate)
                        {
                            dateDir.Delete(true);
                        }
                        else
                        {
                            foreach (var logFile in dateDir.GetFiles("Log_*.txt"))
                            {
                                // In a name like Log_14.txt, characters 4-5 are the hour, read as
                                // a TimeSpan of hours and added to the folder's midnight. If the
                                // cutoff is 14:30 that day, Log_14.txt (14:00) is deleted along
                                // with the earlier hours. A name without a two-digit hour throws,
                                // and the outer catch ends the rest of the cleanup.
                                DateTime fileDateTime = dirDate.Add(TimeSpan.ParseExact(logFile.Name.Substring(4, 2), "hh", CultureInfo.InvariantCulture));
                                if (fileDateTime < cutoffDate)
                                {
                                    logFile.Delete();
                                }
                            }

                            // The folder is removed once its last entry is gone. A non-recursive
                            // Delete works only on an empty folder.
                            if (!dateDir.GetFileSystemInfos().Any())
                            {
                                dateDir.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"清理日志时出错: {ex.Message}");
            }
        }

        public static void StartLogCleanupTimer(int intervalHours = 24)
        {
            // The first cleanup runs immediately and then repeats every intervalHours. Calling
            // this again replaces the stored timer reference.
            logCleanupTimer = new System.Threading.Timer(_ =>
            {
                CleanupLogs();
            }, null, TimeSpan.Zero, TimeSpan.FromHours(intervalHours));
        }

        private static string GetLocalizedMessage(string key)
        {
            // A key with no resource entry is shown and logged as the key text itself.
            return resourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }

        public static void SetLanguage(CultureInfo culture)
        {
            // Changes only the calling thread. Displayed text is resolved on each form's UI
            // thread, so this affects displayed messages only when called on that thread.
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        public static void ShowSuccess(Form form, string messageKey, MessagePriority priority = MessagePriority.Normal, Font font = null, int? duration = null)
        {
            ShowMessage(form, messageKey, TType.Success, priority, font, duration);
        }

        public static void ShowError(Form form, string messageKey, MessagePriority priority = MessagePriority.Normal, Font font = null, int? duration = null)
        {
            ShowMessage(form, messageKey, TType.Error, priority, font, duration);
        }

        public static void ShowWarning(Form form, string messageKey, MessagePriority priority = MessagePriority.Normal, Font font = null, int? duration = null)
        {
            ShowMessage(form, messageKey, TType.Warn, priority, font, duration);
        }

        public static void ShowInfo(Form form, string messageKey, MessagePriority priority = MessagePriority.Normal, Font font = null, int? duration = null)
        {
            ShowMessage(form, messageKey, TType.Info, priority, font, duration);
        }

        /// <summary>
        /// A snapshot of one request. Font and Duration are already filled in from the form and
        /// Config defaults.
        /// </summary>
        private class MessageItem
        {
            public Form Form { get; set; }
            public string MessageKey { get; set; }
            public TType Type { get; set; }
            public Font Font { get; set; }
            public MessagePriority Priority { get; set; }
            public DateTime Timestamp { get; set; }
            public int Duration { get; set; }
        }

        // 配置类
        public static class Config
        {
            /// <summary>
            /// DefaultDuration and ThrottleInterval are in milliseconds. Duration is passed
            /// straight to AntdUI, and the throttle is used by Task.Delay.
            /// </summary>
            public static int DefaultDuration { get; set; } = 3000;
            public static int ThrottleInterval { get; set; } = 500;
            public static int MaxHistoryCount { get; set; } = 100;
            public static int MaxQueueSize { get; set; } = 20;
            public static string LogBaseDirectory { get; set; } = "Logs";
            /// <summary>
            /// Read by CleanupLogs as whole days subtracted from the current time.
            /// </summary>
            public static int LogRetentionDays { get; set; } = 30;
        }
    }
}
