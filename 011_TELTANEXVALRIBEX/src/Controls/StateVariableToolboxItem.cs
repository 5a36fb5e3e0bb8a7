using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>Drag data of parameters dragged onto a panel or a parameter list.</summary>
    public class StateVariableToolboxItem
    {
        public List<StateVariable> StateVariableList { get; set; }
    }
}
