/*
 * Attribute holding a list of enum modes. The constructor copies the arguments and throws
 * ArgumentException if any of them, including a null, is not an Enum.
 */
using System;

namespace Foundation
{
	public class ModeBindingTabAttribute : Attribute
	{
		public ModeBindingTabAttribute(params object[] modes)
		{
			var toSet = new Enum[modes.Length];
			for (var i = 0; i < modes.Length; i++)
			{
				var mode = modes[i] as Enum;
				if (mode == null)
				{
					throw new ArgumentException("mode must be an Enum");
				}
				toSet[i] = mode;
			}
			Modes = toSet;
		}

		public Enum[] Modes { get; protected set; }
	}
}
