// Stand-in for the SmartView viewer's script API: the attributes that mark a screen's logic,
// the script value, the logic interfaces, the viewer's in-memory tag table and its service client.
using System;
using System.Collections.Generic;
using PHIFunctionLibrary.Libs;

namespace Garvolix.SmartView.LogicHelpers.Attributes
{
    public class SVDocumentAttribute : Attribute
    {
    }

    public class SVAssignValueInScreenTag : Attribute
    {
    }

    public class SVGetValueFromScreenTag : Attribute
    {
    }

    public class Handler : Attribute
    {
        public string SubjectKey;
        public string ObserverGraphicObject;
        public string Description;
    }

    public class LinkedExpr : Attribute
    {
        public string Tag;
        public string ObserverGraphicObject;
        public SubjectPropertyKey SubjectProperty;
    }

    public enum SubjectPropertyKey
    {
        Value
    }
}

namespace Kernel
{
    public class ScriptVar
    {
        private readonly string m_Text;

        public ScriptVar(string text)
        {
            m_Text = text;
        }

        public static explicit operator ScriptVar(string text)
        {
            return new ScriptVar(text);
        }

        public static ScriptVar operator +(ScriptVar left, ScriptVar right)
        {
            return new ScriptVar("" + left + right);
        }

        public static bool operator ==(ScriptVar left, ScriptVar right)
        {
            return "" + left == "" + right;
        }

        public static bool operator !=(ScriptVar left, ScriptVar right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return this == obj as ScriptVar;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return m_Text ?? "";
        }
    }
}

namespace Kernel.Logic
{
    public interface IDocumentLogic : IDisposable
    {
    }

    public interface ILogicalUnit
    {
    }

    public delegate void ScreenTagChangingHandler(string screenTag);

    public delegate void ScreenTagChangedHandler(string screenTag);
}

namespace Kernel.Tag
{
    public interface ITagProperty
    {
        ScriptVar ValueScript { get; set; }
    }

    public static class ViewerTagManager
    {
        private class TagProperty : ITagProperty
        {
            public ScriptVar ValueScript { get; set; }
        }

        private static readonly Dictionary<string, ITagProperty> m_Tags = new Dictionary<string, ITagProperty>();

        public static ITagProperty GetTagProperty(string name, bool create)
        {
            ITagProperty tag;
            if (!m_Tags.TryGetValue(name, out tag) && create)
            {
                tag = m_Tags[name] = new TagProperty();
            }
            return tag;
        }
    }

    public class ScriptTagWrapper
    {
        public string _Name;
    }

    public static class ScreenTagItem
    {
        public static object NormalizeRuntimeCall(string expr)
        {
            ITagProperty tag = ViewerTagManager.GetTagProperty(expr, false);
            return tag == null ? null : tag.ValueScript;
        }
    }
}

namespace Kernel.AppClient
{
    public static class RunServiceClientHelper
    {
        public static void RunServiceClient(string name)
        {
            SVApplications.Output("Service client " + name + " started");
        }
    }
}
