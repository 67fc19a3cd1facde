// Replacement for the AdvancedInspector editor extension: the attributes and interface that the game's
// scripts carry. They only describe how an editor shows a field, so they do nothing here.
using System;

namespace AdvancedInspector
{
    public delegate void GenericEventHandler();

    public interface IDataChanged
    {
        void DataChanged();
        event GenericEventHandler OnDataChanged;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
        public InspectAttribute() { }
        public InspectAttribute(string condition) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RestrictAttribute : Attribute
    {
        public RestrictAttribute(string listMethod) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class ExpandableAttribute : Attribute
    {
        public ExpandableAttribute(bool expandable) { Expandable = expandable; }
        public bool Expandable { get; private set; }
    }
}
