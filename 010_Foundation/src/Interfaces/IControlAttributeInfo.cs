/*
 * Declares a read-only description of a control attribute: its type, its owning type, and the
 * image, name and order of its toolbox entry. It also persists as XML through ILinqXml.
 */
using System.Drawing;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IControlAttributeInfo : ILinqXml
    {
        System.Type			ControlAttributeType { get; }
        System.Type 		OwningType { get; }
        Image				ToolBoxImage { get; }
        string				ToolBoxName { get; }
        int					ToolBoxOrder { get; }
    }
}
