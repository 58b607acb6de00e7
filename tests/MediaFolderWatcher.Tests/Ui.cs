using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MediaFolderWatcher.Tests
{
    /// <summary>
    /// One UI thread with a message loop for the whole run. A timer on it answers the dialogs that
    /// the program opens: message boxes with MessageAnswer (their texts are kept in Messages), other
    /// forms with the handler registered for their type, so that nothing waits for a person.
    /// </summary>
    public static class Ui
    {
        private static Control s_ctlInvoker;
        private static readonly Dictionary<Type, Action<Form>> s_dictHandlers = new Dictionary<Type, Action<Form>>();
        private static readonly Dictionary<Form, DateTime> s_dictSeen = new Dictionary<Form, DateTime>();

        public static readonly List<string> Messages = new List<string>();
        public static DialogResult MessageAnswer = DialogResult.OK;

        private static void ensureStarted()
        {
            if (s_ctlInvoker != null)
            {
                return;
            }
            ManualResetEvent evtReady = new ManualResetEvent(false);
            Thread objThread = new Thread(() =>
            {
                s_ctlInvoker = new Control();
                s_ctlInvoker.CreateControl();
                System.Windows.Forms.Timer tmrAnswer = new System.Windows.Forms.Timer() { Interval = 50 };
                tmrAnswer.Tick += (sender, e) => answerOpenForms();
                tmrAnswer.Start();
                evtReady.Set();
                Application.Run();
            });
            objThread.SetApartmentState(ApartmentState.STA);
            objThread.IsBackground = true;
            objThread.Start();
            evtReady.WaitOne();
        }

        private static void answerOpenForms()
        {
            foreach (Form frm in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Forms of another UI thread are left to the test that started it.
                if (!frm.Modal || frm.InvokeRequired || s_dictSeen.ContainsKey(frm) && s_dictSeen[frm] == DateTime.MaxValue)
                {
                    continue;
                }
                if (frm.GetType().Name == "MessageBoxForm")
                {
                    s_dictSeen[frm] = DateTime.MaxValue;
                    Messages.Add((string)frm.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frm));
                    frm.DialogResult = MessageAnswer;
                }
                else if (s_dictHandlers.TryGetValue(frm.GetType(), out Action<Form> actHandler))
                {
                    s_dictSeen[frm] = DateTime.MaxValue;
                    s_dictHandlers.Remove(frm.GetType());
                    try
                    {
                        actHandler(frm);
                    }
                    catch (Exception exc)
                    {
                        Messages.Add("Answer failed: " + exc);
                        frm.DialogResult = DialogResult.Cancel;
                    }
                }
                else if (!s_dictSeen.ContainsKey(frm))
                {
                    s_dictSeen[frm] = DateTime.Now;
                }
                else if (DateTime.Now - s_dictSeen[frm] > TimeSpan.FromSeconds(15))
                {
                    // A dialog that no test answers is closed, so that a broken test fails
                    // instead of hanging the run.
                    s_dictSeen[frm] = DateTime.MaxValue;
                    Messages.Add("Unanswered " + frm.GetType().Name);
                    frm.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Answers the next dialog of type T with actAnswer, run on the UI thread.
        /// </summary>
        public static void OnDialog<T>(Action<T> actAnswer) where T : Form
        {
            Run(() => s_dictHandlers[typeof(T)] = frm => actAnswer((T)frm));
        }

        public static void Run(Action act)
        {
            ensureStarted();
            s_ctlInvoker.Invoke(act);
        }

        public static T Get<T>(Func<T> func)
        {
            ensureStarted();
            return (T)s_ctlInvoker.Invoke(func);
        }

        /// <summary>
        /// Polls the condition on the UI thread until it holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> funcCondition, int nMillisecs = 10000)
        {
            Stopwatch objWatch = Stopwatch.StartNew();
            while (objWatch.ElapsedMilliseconds < nMillisecs)
            {
                if (Get(funcCondition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return Get(funcCondition);
        }

        /// <summary>
        /// A click as the user makes it: the control raises its Click event.
        /// </summary>
        public static void Click(Control ctl)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ctl, new object[] { EventArgs.Empty });
        }
    }
}
