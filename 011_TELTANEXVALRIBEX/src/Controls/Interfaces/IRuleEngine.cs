namespace TELTANEX.VALRIBEX.Controls.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The venue's logic rules: the venue file saves and loads their statements, and a timer
    /// evaluates them while the venue runs.
    /// </summary>
    public interface IRuleEngine
    {
        bool HasRuleStatements { get; }
        List<LogicStatement> RuleStatements { get; }
        bool Shutdown { get; set; }
        void SetRuleStatements(List<LogicStatement> logicStatements);
        void Clear();
        bool Evaluate();
    }
}
