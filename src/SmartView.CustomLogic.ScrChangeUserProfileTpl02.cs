/*
 * Runs the logic of a screen where an operator picks a user and assigns that user a security
 * profile. Setting Document caches the window and looks up each named graphic object. OnOpen then
 * fills ComboBox1 with all users and ComboBox2 with all profiles. ComboBox1_SelectionChanged shows
 * the chosen user's current profile in ComboBox2. Button2 applies the selected profile through
 * SVSecurity and writes an audit entry, but refuses when the chosen user matches the CURRENTUSER
 * tag. The other members resolve screen-tag expressions, manage the change-notification events,
 * bind Label2 to the current user and release the controls.
 */
using System;
using System.Linq;
using Garvolix.SmartView.LogicHelpers.Attributes;
using Kernel;
using Kernel.Tag;
using Kernel.Logic;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.AppClient;
using PHIFunctionLibrary.Libs;
using System.Windows.Forms;

namespace SmartView.CustomLogic
{
    /// <summary>
    /// Class used to implement all available logic of the current "Graphic Screen"
    /// </summary>
    public class ScrChangeUserProfileTpl02 : IDocumentLogic
    {
        /// <summary>
        /// Static, so every instance of this class shares one window; the last Document assignment
        /// wins, and Dispose on any instance clears it for all of them.
        /// </summary>
        static private IGWindow m_oWindow;

        // This property set the windows to use and convert into the script enviroment.
        [SVDocumentAttribute]
        public IGDocumentWrapper Document
        {
            set
            {
                m_oWindow = value.getWindow();
                // Each explicit cast throws InvalidCastException if the object found under that
                // name is of another graphic type; Dispose null-checks every field before
                // releasing it.
                this.m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                this.m_Image1 = (IBitmap)value.getScriptGraphicObjectByName("Image1");
                this.m_ComboBox1 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox1");
                this.m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
                this.m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
                this.m_Label3 = (ILabel)value.getScriptGraphicObjectByName("Label3");
                this.m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
                this.m_ComboBox2 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox2");
                this.m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
            }
        }

        #region Window methods and properties

        private static bool IsRunningWeb = false;

        static private IGWindow Window
        {
            get { return m_oWindow; }
        }
        /// <summary>
        /// The window wrappers dereference m_oWindow with no null check, so they work only after
        /// Document has been set and before Dispose runs.
        /// </summary>
        static private double Width {
            get { return m_oWindow.Width; } set { m_oWindow.Width = value; }
        }
        static private double Height {
            get { return m_oWindow.Height; } set { m_oWindow.Height = value; }
        }
        static private double Left {
            get { return m_oWindow.Left; } set { m_oWindow.Left = value; }
        }
        static private double Top {
            get { return m_oWindow.Top; } set { m_oWindow.Top = value; }
        }
        static private string Title {
            get { return m_oWindow.Title; } set { m_oWindow.Title = value;  }
        }

        static private void Maximize() {
            m_oWindow.Maximize();
        }
        static private void Minimize()
        {
            m_oWindow.Minimize();
        }
        static private void Restore()
        {
            m_oWindow.Restore();
        }
        static private void Close()
        {
            m_oWindow.Close();
        }
        static private void Print(string title)
        {
            m_oWindow.Print(title);
        }

        #endregion

        #region Graphic Elements

        private IButton m_Button1;
        private IBitmap m_Image1;
        private IComboBox m_ComboBox1;
        private IButton m_Button2;
        private ILabel m_Label2;
        private ILabel m_Label3;
        private ILabel m_Label4;
        private IComboBox m_ComboBox2;
        private ILabel m_Label1;

        private IButton Button1
        {
            get { return m_Button1; }
        }
        private IBitmap Image1
        {
            get { return m_Image1; }
        }
        private IComboBox ComboBox1
        {
            get { return m_ComboBox1; }
        }
        private IButton Button2
        {
            get { return m_Button2; }
        }
        private ILabel Label2
        {
            get { return m_Label2; }
        }
        private ILabel Label3
        {
            get { return m_Label3; }
        }
        private ILabel Label4
        {
            get { return m_Label4; }
        }
        private IComboBox ComboBox2
        {
            get { return m_ComboBox2; }
        }
        private ILabel Label1
        {
            get { return m_Label1; }
        }

        #endregion

        [SVAssignValueInScreenTag]
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
        }

        [SVGetValueFromScreenTag]
        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }

        /// <summary>
        /// Resolves an expression such as "#Tag1.Value" in steps: split on '.', strip every '#'
        /// from the first part, and look that name up with getScreenTag. Keep the last '/'-segment
        /// of the tag's _Name (for example "a/b/Tag1" gives "Tag1"), then re-append the remaining
        /// parts to get "Tag1.Value". NormalizeRuntimeCall receives that result.
        /// </summary>
        [SVGetValueFromScreenTag]
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                // With no dot, the one-element array holds the whole expression, so split[0] is
                // used the same way in both cases.
                string[] split = new string[] { screenTagExpr };
                if(screenTagExpr.Contains('.'))
                {
                    split = screenTagExpr.Split('.');
                }
                // Any exception on this path, including a null returned by getScreenTag, is
                // swallowed by the empty catch, and the method then returns null.
                string tempScreenTag = getScreenTag(split[0].Replace("#", ""))._Name.Split('/').Last();
                
                if(split.Length > 1)
                {
                    for(int i = 1; i < split.Length; i ++)
                    {
                        tempScreenTag += "." + split[i];
                    }
                }
                return ScreenTagItem.NormalizeRuntimeCall(tempScreenTag);
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Event that indicates that the ScreenTag has changed, clients of this interface can
        /// use this event to respond to the value of ScreenTag changed.
        /// </summary>
        public event ScreenTagChangingHandler ScreenTagChanging;

        /// <summary>
        /// Removes any existing subscription with the same method and target before adding, so
        /// registering one handler twice still leaves a single subscription and it fires once.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
                ScreenTagChanging += handler;
            else
            {
                this.UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }

        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                // GetInvocationList returns a separate array, so unsubscribing inside the loop
                // does not disturb the iteration; each entry is matched by Method and Target
                // rather than by delegate identity.
                foreach (Delegate currentHandler in this.ScreenTagChanging.GetInvocationList())
                {
                    if (currentHandler.Method == handler.Method &&
                        currentHandler.Target == handler.Target)
                    {
                        ScreenTagChanging -= (ScreenTagChangingHandler)currentHandler;
                    }
                }
            }
        }

        private void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
            {
                ScreenTagChanging(screenTag);
            }
        }

        /// <summary>
        /// Event that indicates that the ScreenTag has changed, clients of this interface can
        /// use this event to respond to the value of ScreenTag changed.
        /// </summary>
        public event ScreenTagChangedHandler ScreenTagChanged;

        /// <summary>
        /// Follows the same rule as RegisterOnScreenTagChanging: an earlier subscription of the
        /// same method on the same target is removed first, so it is never duplicated.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
                ScreenTagChanged += handler;
            else
            {
                this.UnregisterOnScreenTagChanged(handler);
                ScreenTagChanged += handler;
            }
        }

        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
            {
                foreach (Delegate currentHandler in this.ScreenTagChanged.GetInvocationList())
                {
                    if (currentHandler.Method == handler.Method &&
                        currentHandler.Target == handler.Target)
                    {
                        ScreenTagChanged -= (ScreenTagChangedHandler)currentHandler;
                    }
                }
            }
        }

        private void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
            {
                ScreenTagChanged(screenTag);
            }
        }

        /// <summary>
        /// Releases only the controls the Document setter actually found, then clears the shared
        /// window reference.
        /// </summary>
        public void Dispose()
        {
            if (Button1 != null) { Button1.Dispose(); }
            if (Image1 != null) { Image1.Dispose(); }
            if (ComboBox1 != null) { ComboBox1.Dispose(); }
            if (Button2 != null) { Button2.Dispose(); }
            if (Label2 != null) { Label2.Dispose(); }
            if (Label3 != null) { Label3.Dispose(); }
            if (Label4 != null) { Label4.Dispose(); }
            if (ComboBox2 != null) { ComboBox2.Dispose(); }
            if (Label1 != null) { Label1.Dispose(); }

            m_oWindow = null;
        }

        [Handler(SubjectKey="OnOpen", ObserverGraphicObject = "Document", Description = "")]
        public void OnOpen(ILogicalUnit sender)
        {
            SVApplications.Output("On open ScrChangeUserProfileTpl02");
            foreach(string userName in SVSecurity.AllUsers())
            {
                this.ComboBox1.InsertItem(userName);
            }

            // ComboBox2 is emptied before it is refilled, and each profile name is also written to
            // the application output.
            var profiles = SVSecurity.AllProfiles();
            this.ComboBox2.RemoveAllItems();
            foreach (string profileName in profiles)
            {
                this.ComboBox2.InsertItem(profileName);
                SVApplications.Output(profileName);
            }
            // Selects the first user so that a user is chosen as soon as the screen opens.
            this.ComboBox1.SelectedIndex = 0;
        }

        [Handler(SubjectKey="SelectionChanged", ObserverGraphicObject = "ComboBox1", Description = "")]
        public void ComboBox1_SelectionChanged(ILogicalUnit sender)
        {
            // Looks up the newly selected user's profile and selects it in ComboBox2 by matching
            // its text.
            this.ComboBox2.SelectedText = SVSecurity.GetUserProfile(this.ComboBox1.SelectedText);
        }

        [Handler(SubjectKey="MouseUp", ObserverGraphicObject = "Button2", Description = "")]
        public void Button2_MouseUp(ILogicalUnit sender)
        {
            // Compares the CURRENTUSER tag value, as a ScriptVar, with the selected user name; a
            // profile change is attempted only for a user other than the one currently logged in.
            if(ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript != (ScriptVar)this.ComboBox1.SelectedText)
            {
                // The audit entry is written only when ChangeUserProfile returns true; a false
                // result ends the handler with no message to the operator.
                if(SVSecurity.ChangeUserProfile(this.ComboBox1.SelectedText, this.ComboBox2.SelectedText))
                {
                    // The log text names the user but not the newly assigned profile.
                    string logData = "Changed User Profile - User: " + this.ComboBox1.SelectedText;
                    SVSecurity.AuditLog(logData, "Changing profile");
                }
            } else
            {
                System.Windows.Forms.MessageBox.Show("Changing profile from a logged user is not allowed", "Error changing profile");
            }
        }

        /// <summary>
        /// Returns a one-element array for the CURRENTUSER tag; if the lookup throws, the exception
        /// is swallowed and the array still comes back with a null element.
        /// </summary>
        [LinkedExpr(Tag = "CURRENTUSER;0", ObserverGraphicObject = "Label2", SubjectProperty = SubjectPropertyKey.Value)]
        public ITagProperty[] GetTags96a60907_5c89_455c_9c4d_f7a4e71a580e()
        {
            ITagProperty[] tags = new ITagProperty[1];

            try { tags[0] = ViewerTagManager.GetTagProperty("CURRENTUSER;0", true); }
            catch (Exception) { } 

            return tags;
        }

        [LinkedExpr(Tag = "CURRENTUSER;0", ObserverGraphicObject = "Label2", SubjectProperty = SubjectPropertyKey.Value)]
        public ITagProperty[] GetScreenTags96a60907_5c89_455c_9c4d_f7a4e71a580e()
        {
            // Returns an empty array because this expression reads only the global CURRENTUSER tag
            // and no screen tag.
            return new ITagProperty[0];
        }

        /// <summary>
        /// Builds the Label2 text from element 0 of the array, so it needs at least one tag; for a
        /// tag value "admin" the result is "Current user: admin".
        /// </summary>
        [LinkedExpr(Tag = "CURRENTUSER;0", ObserverGraphicObject = "Label2", SubjectProperty = SubjectPropertyKey.Value)]
        public object Func____9636833f_9573_42a7_8772_42b98653c786(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return (ScriptVar)"Current user: " + Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        [LinkedExpr(Tag = "CURRENTUSER;0", ObserverGraphicObject = "Label2", SubjectProperty = SubjectPropertyKey.Value)]
        public ITagProperty[] GetTags9636833f_9573_42a7_8772_42b98653c786()
        {
            // Unlike GetTags96a60907_5c89_455c_9c4d_f7a4e71a580e, a failing lookup here is not
            // caught, so the exception reaches the caller.
            return new ITagProperty[] { ViewerTagManager.GetTagProperty("CURRENTUSER;0", true) };
        }

        [LinkedExpr(Tag = "CURRENTUSER;0", ObserverGraphicObject = "Label2", SubjectProperty = SubjectPropertyKey.Value)]
        public ITagProperty[] GetScreenTags9636833f_9573_42a7_8772_42b98653c786()
        {
            return new ITagProperty[0];
        }

        [Handler(SubjectKey="Startup", ObserverGraphicObject = "Document", Description = "")]
        public void Startup(ILogicalUnit sender)
        {
            // On the document's Startup event, calls RunServiceClientHelper.RunServiceClient with
            // the key "Startup".
            RunServiceClientHelper.RunServiceClient("Startup");
        }
    }
}
