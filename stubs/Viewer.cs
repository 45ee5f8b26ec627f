// Stand-in for the SmartView viewer: opens the screen ScrChangeUserProfileTpl02 in a Windows Forms
// window, built from its .screen file, and joins the screen's logic to it.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Garvolix.SmartView.LogicHelpers.Attributes;
using Graphics;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using PHIFunctionLibrary.Libs;
using SmartView.CustomLogic;

namespace SmartView.Viewer
{
    public class ScreenForm : Form, IGWindow, IGDocumentWrapper, ILogicalUnit
    {
        public event EventHandler Startup;
        public event EventHandler OnOpen;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(Open(args[0], args[1]));
        }

        // Loads the users, logs the user in, opens the screen and joins its logic as the viewer does.
        public static ScreenForm Open(string usersFile, string loggedUser)
        {
            SVSecurity.Load(usersFile);
            ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript = (ScriptVar)loggedUser;

            ScreenForm form = new ScreenForm();
            form.Text = "ScrChangeUserProfileTpl02";
            form.ClientSize = new System.Drawing.Size(420, 230);
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScrChangeUserProfileTpl02.screen")))
            {
                string[] parts = line.Split(' ');
                Control control = (Control)Activator.CreateInstance(Type.GetType("Graphics.Objects.ScriptObjects." + parts[0]));
                control.Name = control.Text = parts[1];
                control.SetBounds(int.Parse(parts[2]), int.Parse(parts[3]), int.Parse(parts[4]), int.Parse(parts[5]));
                form.Controls.Add(control);
            }

            ScrChangeUserProfileTpl02 logic = new ScrChangeUserProfileTpl02();
            logic.Document = form;
            foreach (MethodInfo method in logic.GetType().GetMethods())
            {
                Handler handler = method.GetCustomAttribute<Handler>();
                LinkedExpr link = method.GetCustomAttribute<LinkedExpr>();
                if (handler != null)
                {
                    object subject = handler.ObserverGraphicObject == "Document" ? form : form.getScriptGraphicObjectByName(handler.ObserverGraphicObject);
                    EventInfo subjectEvent = subject.GetType().GetEvent(handler.SubjectKey);
                    EventHandler call = (sender, e) => method.Invoke(logic, new[] { sender });
                    subjectEvent.AddEventHandler(subject, Delegate.CreateDelegate(subjectEvent.EventHandlerType, call.Target, call.Method));
                }
                else if (link != null && method.Name.StartsWith("Func____"))
                {
                    object tags = logic.GetType().GetMethod("GetTags" + method.Name.Substring(8)).Invoke(logic, null);
                    ((Control)form.getScriptGraphicObjectByName(link.ObserverGraphicObject)).Text = "" + method.Invoke(logic, new[] { tags });
                }
            }
            form.FormClosed += (sender, e) => logic.Dispose();

            form.Startup?.Invoke(form, EventArgs.Empty);
            form.OnOpen?.Invoke(form, EventArgs.Empty);
            return form;
        }

        double IGWindow.Width { get { return Width; } set { Width = (int)value; } }
        double IGWindow.Height { get { return Height; } set { Height = (int)value; } }
        double IGWindow.Left { get { return Left; } set { Left = (int)value; } }
        double IGWindow.Top { get { return Top; } set { Top = (int)value; } }
        string IGWindow.Title { get { return Text; } set { Text = value; } }

        public void Maximize()
        {
            WindowState = FormWindowState.Maximized;
        }

        public void Minimize()
        {
            WindowState = FormWindowState.Minimized;
        }

        public void Restore()
        {
            WindowState = FormWindowState.Normal;
        }

        // The viewer's printing is not part of this stand-in: it names what would be printed.
        public void Print(string title)
        {
            SVApplications.Output("Print " + title);
        }

        public IGWindow getWindow()
        {
            return this;
        }

        public object getScriptGraphicObjectByName(string name)
        {
            return Controls[name];
        }
    }
}
