using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// Drives the program's windows as a user would: finds their controls by name, and looks at a
    /// modal window that an action opens, then closes it.
    /// </summary>
    internal static class Modal
    {
        public static T Find<T>(Control p_parent, string p_name) where T : Control
        {
            return (T)p_parent.Controls.Find(p_name, true)[0];
        }

        public static object Call(object p_target, string p_method, params object[] p_arguments)
        {
            return p_target.GetType().GetMethod(p_method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p_target, p_arguments);
        }

        /// <summary>
        /// Runs p_action, which must open a modal window of type T; p_inspect sees it once it shows.
        /// </summary>
        public static void Expect<T>(Action p_action, Action<T> p_inspect) where T : Form
        {
            Exception failure = null;
            bool shown = false;
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form is T && form.Visible && form.Modal)
                        {
                            timer.Stop();
                            shown = true;
                            try
                            {
                                p_inspect((T)form);
                            }
                            catch (Exception exception)
                            {
                                failure = exception;
                            }
                            form.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                p_action();
            }
            if (failure != null)
            {
                throw new Exception("Inspecting the modal window failed", failure);
            }
            Assert.True(shown, typeof(T).Name + " was not shown");
        }

        /// <summary>
        /// The text of the message box that p_action shows; Mono draws it from a private field.
        /// </summary>
        public static string Message(Action p_action)
        {
            string message = null;
            Expect<Form>(p_action, delegate (Form p_form)
            {
                message = (string)p_form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_form);
            });
            return message;
        }
    }
}
