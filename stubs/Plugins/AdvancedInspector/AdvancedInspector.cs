// Stand-in for Advanced Inspector (LightStrikers): its attributes only steer the Unity editor, so here they are plain attributes; not Advanced Inspector's code.
using System;
using UnityEngine;

namespace AdvancedInspector
{
    /// <summary>Marks a class as drawn by Advanced Inspector; expandable: show it inline.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public bool Expandable { get; set; }
        public bool InspectDefaultItems { get; set; }
        public AdvancedInspectorAttribute() { }
        public AdvancedInspectorAttribute(bool inspectDefaultItems) { InspectDefaultItems = inspectDefaultItems; }
        public AdvancedInspectorAttribute(bool inspectDefaultItems, bool expandable) { InspectDefaultItems = inspectDefaultItems; Expandable = expandable; }
    }

    /// <summary>Shows a member in the inspector; priority orders the members.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    public class InspectAttribute : Attribute
    {
        public int Priority { get; set; }
        public InspectAttribute() { }
        public InspectAttribute(int priority) { Priority = priority; }
    }

    /// <summary>Lets the inspector create an instance of a type derived from the field's type.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CreateDerivedAttribute : Attribute { }

    /// <summary>The member is shown but not editable.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class ReadOnlyAttribute : Attribute { }

    /// <summary>Names the (instance) method that builds a new element for the field.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ConstructorAttribute : Attribute
    {
        public string MethodName { get; private set; }
        public ConstructorAttribute(string methodName) { MethodName = methodName; }
    }

    public enum HelpType { None, Info, Warning, Error }

    /// <summary>A help box shown with a member.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class HelpAttribute : Attribute
    {
        public HelpType Type { get; set; }
        public string Message { get; set; }
        public HelpAttribute(HelpType type, string message) { Type = type; Message = message; }
    }

    /// <summary>A MonoBehaviour owned by another one (edited inside its owner's inspector).</summary>
    public abstract class ComponentMonoBehaviour : MonoBehaviour
    {
        MonoBehaviour owner;
        public MonoBehaviour Owner { get { return owner; } set { owner = value; } }
    }
}
