/*
 * Kinds of logic-link action; None is 0 and so the default.
 */
namespace Foundation
{
	public enum LogicLinkingAction
	{
        None,
        MakeNewLogicLink,
        AddLogicSVtoIncomingLink,
        RelocateLogicSVtoIncomingLink,
        AddLogicSvToNewIncomingLink
	}
}
