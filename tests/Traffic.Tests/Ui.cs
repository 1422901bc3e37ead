using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Traffic.Tests
{
    /// <summary>
    /// Drives the program's forms: reaches private members, answers modal dialogs as they open,
    /// pumps the message loop, and clears the files the program keeps beside its assembly.
    /// </summary>
    public static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// One thread runs every test that shows forms, as one program's UI thread would: Mono's
        /// Windows Forms keeps its windows and timers per thread.
        /// </summary>
        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action test)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(60000))
                {
                    string open = "";
                    foreach (Form f in Application.OpenForms)
                        open += " " + f.GetType().Name;
                    throw new TimeoutException("The test did not end; open forms:" + open);
                }
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static object Get(object target, string name)
        {
            Type type = target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field.GetValue(target);
                PropertyInfo property = type.GetProperty(name, Any | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property.GetValue(target, null);
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Get(target, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
                foreach (MethodInfo method in type.GetMethods(Any | BindingFlags.DeclaredOnly))
                    if (method.Name == name && method.GetParameters().Length == args.Length)
                        try
                        {
                            return method.Invoke(target, args);
                        }
                        catch (TargetInvocationException e)
                        {
                            throw e.InnerException;
                        }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        /// <summary>
        /// Clicks a menu item or control kept in a private field.
        /// </summary>
        public static void Click(object form, string field)
        {
            object item = Get(form, field);
            if (item is MenuItem)
                ((MenuItem)item).PerformClick();
            else
                Call(item, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Focuses the control and types the text into it as the keyboard would: per character a
        /// key down, the character and a key up.
        /// </summary>
        public static void Type(Control control, string text)
        {
            control.Focus();
            foreach (char c in text)
            {
                IntPtr key = (IntPtr)char.ToUpperInvariant(c);
                Call(control, "WndProc", Message.Create(control.Handle, 0x100, key, IntPtr.Zero));
                Call(control, "WndProc", Message.Create(control.Handle, 0x102, (IntPtr)c, IntPtr.Zero));
                Call(control, "WndProc", Message.Create(control.Handle, 0x101, key, IntPtr.Zero));
            }
        }

        /// <summary>
        /// Runs the answer on the next form of the type that is shown, while the caller's modal
        /// loop runs; Texts collects the text of every message box closed by AnswerMessageBoxes.
        /// </summary>
        public static void When<T>(Action<T> answer) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            Form seen = null;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                    if (open is T && open.Visible)
                    {
                        // Answered at its second sighting, once its own message loop runs.
                        if (open != seen)
                        {
                            seen = open;
                            return;
                        }
                        timer.Stop();
                        timer.Dispose();
                        try
                        {
                            answer((T)open);
                        }
                        catch (Exception)
                        {
                            // A failed answer must not leave its dialog waiting.
                            open.Close();
                            throw;
                        }
                        return;
                    }
            };
            timer.Start();
        }

        public static List<string> MessageBoxes = new List<string>();
        static System.Windows.Forms.Timer boxes;

        /// <summary>
        /// Closes every message box that opens on this thread in the next 30 seconds, or until
        /// called again, keeping its text in MessageBoxes.
        /// </summary>
        public static void AnswerMessageBoxes()
        {
            MessageBoxes.Clear();
            DateTime end = DateTime.Now.AddSeconds(30);
            Form seen = null;
            if (boxes != null)
                boxes.Dispose();
            System.Windows.Forms.Timer timer = boxes = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                if (DateTime.Now > end)
                {
                    timer.Stop();
                    timer.Dispose();
                }
                foreach (Form open in Application.OpenForms)
                    if (open.GetType().Name.Contains("MessageBox") && open.IsHandleCreated)
                    {
                        if (open != seen)
                        {
                            seen = open;
                            return;
                        }
                        seen = null;
                        MessageBoxes.Add((string)Get(open, "msgbox_text"));
                        open.DialogResult = DialogResult.OK;
                        return;
                    }
            };
            timer.Start();
        }

        /// <summary>
        /// Pumps the message loop until the condition holds; false after the timeout.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Removes the stored settings, key, bookmarks and map, and stores preferences that send
        /// every request to the given loopback port, with no refresh of their own.
        /// </summary>
        public static void FreshStart(int port = 9)
        {
            foreach (string name in new[] { "Settings", "Security", "bookmarks", "map.bin" })
                File.Delete(TrafficApplication.Utility.GetFullPath(name));
            // The manager is one for the process: it forgets what earlier tests added.
            foreach (string list in new[] { "allBookmarks", "mapBookmarks" })
                typeof(TrafficApplication.BookmarkManager).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(TrafficApplication.BookmarkManager.getManager(), new System.Collections.ArrayList());
            TrafficApplication.Preferences preferences = new TrafficApplication.Preferences();
            preferences.StartupRefresh = false;
            preferences.RegularRefresh = false;
            preferences.UseProxy = true;
            preferences.ProxyServer = "127.0.0.1";
            preferences.ProxyHTTPPort = port.ToString();
            preferences.ShowDisclaimer = false;
            preferences.Save();
        }
    }
}
