using System;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Names a fault that a device kind can report; device kinds (Node subclasses) carry one per
    /// fault, and Node.Faults lists them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class NodeFaultAttribute : Attribute
    {
        public NodeFaultAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
