/*
 * Looks up a preset model by name plus key, and lists the keys that belong to a named preset
 * group.
 */
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Interfaces.Explorer
{
	public interface IPresetExplorerService
	{
		IExplorerPresetModel GetPresetModelByNameAndRalrarexKey(string name, IRalrarexPresetKey ralrarexKey);
	   IEnumerable<IRalrarexPresetKey> GetRalrarexKeysForPresetGroup(string groupName); 
	}
}
