// Stand-in for the SmartView viewer's graphics API: the window and document that a screen's logic
// sees, and its graphic objects, each a Windows Forms control.
using System;
using System.Windows.Forms;
using Kernel.Logic;

namespace Graphics
{
    public interface IGWindow
    {
        double Width { get; set; }
        double Height { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        string Title { get; set; }
        void Maximize();
        void Minimize();
        void Restore();
        void Close();
        void Print(string title);
    }

    public interface IGDocumentWrapper
    {
        IGWindow getWindow();
        object getScriptGraphicObjectByName(string name);
    }
}

namespace Graphics.Objects.ScriptObjects
{
    public class IButton : Button, ILogicalUnit
    {
    }

    public class IBitmap : PictureBox, ILogicalUnit
    {
    }

    public class ILabel : Label, ILogicalUnit
    {
    }

    public class IComboBox : ComboBox, ILogicalUnit
    {
        public IComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public event EventHandler SelectionChanged
        {
            add { SelectedIndexChanged += value; }
            remove { SelectedIndexChanged -= value; }
        }

        public new string SelectedText
        {
            get { return (string)SelectedItem; }
            set { SelectedItem = value; }
        }

        public void InsertItem(string item)
        {
            Items.Add(item);
        }

        public void RemoveAllItems()
        {
            Items.Clear();
        }
    }
}
