using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Combined verdict of guard checks, with the explanations behind it.
    /// </summary>
    public interface IGuardMethodResults
    {
        /// <summary>
        /// The reasons whey the method was or wasn't approved by the guards.
        /// </summary>
        IReadOnlyList<IGuardMethodExplanation> Explanations { get; }
        
        /// <summary>
        /// Ability to aggregate results of two methods guards. This is useful when
        /// Chaining methods that each have their own guards. Their independent guard results
        /// can be combined to tell the caller the totality of whether the methods will succeed,
        /// and if not, why not.
        /// </summary>
        /// <param name="otherResult">Results from another guard being aggregated with this one.</param>
        void AggregateWith(IGuardMethodResults otherResult);

        /// <summary>
        /// The conclusion summarizes the Success parameter.
        /// </summary>
        ResultConclusion Conclusion { get; }

        /// <summary>
        /// If any of the Explanations happened to be aggregated, this object allows
        /// access to that aggration through a single explanation object.
        /// </summary>
        string AggregatedExplanation { get; }

        /// <summary>
        /// Tells you whether the method can be safely run or not, based on all the explanations in the class.
        /// </summary>
        bool Success { get; }
    }
}
