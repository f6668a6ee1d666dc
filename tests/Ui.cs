using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

// The parts keep process-wide state (language, log folders, the INI path): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs test bodies on one UI thread, as a WinForms program does, and pumps its messages while
    /// a test waits for timers, Invoke calls and pop-ups.
    /// </summary>
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static readonly List<Timer> answers = new List<Timer>();
        private static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "parts-tests");

        static Ui()
        {
            // The folders of the previous run go; this run's stay for a look until the next.
            if (Directory.Exists(TempRoot)) Directory.Delete(TempRoot, true);

            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // The test host unloads this domain at the end, which waits for MessageHelper's log
            // writer; it loops until its queue is completed, which a program's exit never needs.
            AppDomain.CurrentDomain.DomainUnload += (s, e) =>
                ((BlockingCollection<string>)typeof(CoreTool.LogHelper.MessageHelper)
                    .GetField("logQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).CompleteAdding();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        // Answers no dialog showed up for end with the test.
                        answers.ForEach(t => t.Dispose());
                        answers.Clear();
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Pumps messages until the condition holds; false after the timeout.</summary>
        public static bool Pump(Func<bool> until, int timeoutMs = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!until())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Waits for the next dialog (message box, file dialog, a window with an owner) and clicks its button with the
        /// given text, as a user would; the list gets the dialog's caption and texts when it is shown.
        /// </summary>
        public static List<string> AnswerNextDialog(string button, Action<Form> fill = null)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 100 };
            answers.Add(timer);
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal || f.Owner != null).ToList())
                {
                    Button target = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
                    if (target == null) continue;
                    timer.Stop();
                    timer.Dispose();
                    seen.Add(form.Text);
                    seen.AddRange(All(form).Select(c => c.Text));
                    // A message box draws its text itself: take it from the form's own fields.
                    seen.AddRange(form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)));
                    fill?.Invoke(form);
                    target.PerformClick();
                    return;
                }
            };
            timer.Start();
            return seen;
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child)) yield return grandchild;
            }
        }

        /// <summary>A fresh empty folder made the current directory, where the parts write their relative paths.</summary>
        public static string TempCurrentDirectory()
        {
            string dir = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            return dir;
        }
    }
}
