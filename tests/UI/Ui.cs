using System;
using System.Linq;
using System.Windows.Forms;

namespace PELDEBEX.Tests.UI
{
    /// <summary>Drives modal windows the way a user would: each step is posted by a timer tick to the newest window.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Runs show (which opens a modal window) while the steps run one per tick; a failing step, or a window
        /// still open 5 s after the last step, closes every open window so that the test never hangs.
        /// </summary>
        public static T Drive<T>(Func<T> show, params Action[] steps)
        {
            Exception failure = null;
            int next = 0, idle = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (failure == null && next < steps.Length && top != null)
                    {
                        // posted, so that a step which opens a window of its own leaves the timer running
                        Action step = steps[next++];
                        top.BeginInvoke((MethodInvoker)delegate
                        {
                            try { step(); }
                            catch (Exception ex) { failure = failure ?? ex; }
                        });
                    }
                    else if (failure != null || ++idle > 50)
                    {
                        failure = failure ?? new TimeoutException("a window stayed open");
                        foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                            form.Close();
                    }
                };
                timer.Start();
                T result = show();
                timer.Stop();
                if (failure == null && next < steps.Length)
                    failure = new InvalidOperationException("the window closed before step " + (next + 1));
                if (failure != null)
                    throw new Exception("UI step failed", failure);
                return result;
            }
        }

        /// <summary>The newest open window of the type.</summary>
        public static TForm Top<TForm>() where TForm : Form
        {
            return Application.OpenForms.OfType<TForm>().Last();
        }

        /// <summary>The control of that designer name on the form.</summary>
        public static TControl Get<TControl>(Control root, string name) where TControl : Control
        {
            return (TControl)root.Controls.Find(name, true).Single();
        }

        /// <summary>The button of the form that gives this dialog result.</summary>
        public static void Click(Control root, DialogResult result)
        {
            All(root).OfType<Button>().First(b => b.DialogResult == result).PerformClick();
        }

        /// <summary>Clicks a bar item: its click, whatever state the panel last gave it.</summary>
        public static void Click(DevExpress.XtraBars.BarItem item)
        {
            typeof(DevExpress.XtraBars.BarItem).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item, new object[] { null });
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }
    }
}
