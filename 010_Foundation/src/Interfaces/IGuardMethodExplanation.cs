namespace Foundation.Interfaces
{
    /// <summary>
    /// One reason a guard allowed or blocked a method; explanations that share a method name can be
    /// merged.
    /// </summary>
    public interface IGuardMethodExplanation
    {
        /// <summary>
        /// Notifies the object that it should aggregate with the given explanation. This is a way to 
        /// create the appearance of fewer conditions being enforced when parts of a tree have guards 
        /// with the same conditions as one another that don't matter. Therefore, the explanation will 
        /// only hide the one with the lowest index, ignoring the fact that the conditions being enforced 
        /// are more deeply nested.
        /// </summary>
        /// <param name="otherExplanation">Explanation to become the new guiding explanation.</param>
        void AggregateWith(IGuardMethodExplanation otherExplanation);

        /// <summary>
        /// Lets the querant know whether aggregation is a valid thing to do with the given explanation.
        /// </summary>
        /// <param name="otherExplanation">Object being evaluated by the querant to be aggregated onto this one</param>
        /// <returns>True, means the two explanations must share a Method Name.</returns>
        bool CanAggregateWith(IGuardMethodExplanation otherExplanation);

        /// <summary>
        /// Makes an english translation of the explanation.
        /// </summary>
        /// <returns>English translation of the explanation.</returns>
        string ToString();
    }
}
