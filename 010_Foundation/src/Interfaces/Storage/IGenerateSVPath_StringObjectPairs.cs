/*
 * Supplies a path as an ordered list of string and object pairs.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces.Storage
{
	public interface IGenerateSVPath_StringObjectPairs
	{
		List<System.Tuple<string, object>> GetStringObjectPairsForPath();

	}
}
