/*
 * Model holding several IStateVariableItem entries plus a value unit, a value equation and a venue
 * element key.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
   public interface IQMultiParameterModel : IQModel
	{
   List<IStateVariableItem> StateVariableItems { get; set; }
		string ValueUnit { get; set; }
      VEQSelect ValueEquation { get; set; }
      IVenueElementKey Key { get; set; }
	}
}
