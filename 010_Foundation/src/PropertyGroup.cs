/*
 * Property grouping categories in order; None is 0 and so the default.
 */
namespace Foundation
{
	public enum PropertyGroup
	{
        None,
        General,
        Properties,
        Parameters,
		KeyBindings,
		Subrange,
        Options,
        Filters, 
		SignalNames,
		SizeAndAppearence        
	}
}
