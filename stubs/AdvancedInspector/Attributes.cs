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

    public enum RestrictDisplay { DropDown, Toolbox, Toggle }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectAttribute : Attribute
    {
        public InspectAttribute() { }
        public InspectAttribute(int priority) { Priority = priority; }
        public InspectAttribute(string condition) { }
        public InspectAttribute(string condition, int priority) { Priority = priority; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RestrictAttribute : Attribute
    {
        public RestrictAttribute(string listMethod) { }
        public RestrictAttribute(string listMethod, RestrictDisplay display) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { }
        public GroupAttribute(string name, int priority) { Priority = priority; }
        public GroupAttribute(string name, float r, float g, float b, float a) { }
        public GroupAttribute(string name, string description, int priority, float r, float g, float b, float a) { Priority = priority; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public ExpandableAttribute() { Expandable = true; }
        public ExpandableAttribute(bool expandable) { Expandable = expandable; }
        public bool Expandable { get; set; }
        public bool AlwaysExpanded { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute
    {
        public ReadOnlyAttribute() { }
        public ReadOnlyAttribute(bool readOnly) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class BackgroundAttribute : Attribute
    {
        public BackgroundAttribute(float r = 1f, float g = 1f, float b = 1f, float a = 1f) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CollectionAttribute : Attribute
    {
        public bool AlwaysExpanded { get; set; }
        public Type EnumType { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CreateDerivedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsParentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public AdvancedInspectorAttribute() { }
        public AdvancedInspectorAttribute(bool inspectDefaultItems, bool showScript) { }
    }
}
