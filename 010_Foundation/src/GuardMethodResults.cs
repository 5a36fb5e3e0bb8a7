/*
 * Holds a guard verdict and its reasons. A result starts with one conclusion and at most one
 * explanation. AggregateWith folds another result in: it keeps whichever conclusion ranks higher
 * on the private Severity scale, and it merges each incoming explanation into the first held one
 * that accepts it, or else appends it. Success and AggregatedExplanation are recomputed from that
 * state on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// The verdict of a method's guards and the reasons for it. Aggregating keeps the worse
    /// conclusion and merges explanations that can be merged.
    /// </summary>
    public class GuardMethodResults : IGuardMethodResults
    {
        /// <summary>
        /// Holds references, not copies, so explanations taken from another result are shared with
        /// it, and a later merge into one changes it for both.
        /// </summary>
        private readonly List<IGuardMethodExplanation> _explanations = new List<IGuardMethodExplanation>();

        public GuardMethodResults(ResultConclusion conclusion)
        {
            Conclusion = conclusion;
        }

        public GuardMethodResults(ResultConclusion conclusion, IGuardMethodExplanation explanation)
            : this(conclusion)
        {
            if (explanation != null)
                _explanations.Add(explanation);
        }

        /// <summary>
        /// A null text still yields an explanation, which joins as an empty line in
        /// AggregatedExplanation.
        /// </summary>
        public GuardMethodResults(ResultConclusion conclusion, string explanation)
            : this(conclusion, new SimpleExplanation(explanation))
        {
        }

        public IReadOnlyList<IGuardMethodExplanation> Explanations
        {
            get { return _explanations; }
        }

        public ResultConclusion Conclusion { get; private set; }

        public bool Success
        {
            // Passes up to severity 2: NotApplicable, the allowing conclusions and the warning
            // conclusions succeed, while errors, Fatal and any unlisted conclusion (3) fail.
            get { return Severity(Conclusion) <= Severity(ResultConclusion.Warning); }
        }

        public string AggregatedExplanation
        {
            // For example, explanations "A" and "B" give "A", a newline, then "B"; with no
            // explanations the result is an empty string.
            get { return string.Join("\n", _explanations.Select(x => x.ToString())); }
        }

        public void AggregateWith(IGuardMethodResults otherResult)
        {
            if (otherResult == null)
                return;
            // The test is strictly greater, so a tie keeps the current value: Allowed followed by
            // Success stays Allowed.
            if (Severity(otherResult.Conclusion) > Severity(Conclusion))
                Conclusion = otherResult.Conclusion;
            foreach (var explanation in otherResult.Explanations)
            {
                // The held explanation is asked, not the incoming one, and only the first match
                // absorbs it.
                var same = _explanations.FirstOrDefault(x => x.CanAggregateWith(explanation));
                if (same != null)
                    same.AggregateWith(explanation);
                else
                    _explanations.Add(explanation);
            }
        }

        /// <summary>
        /// How bad a conclusion is: not applicable, then the allowing ones, warnings, refusals,
        /// errors and fatal errors.
        /// </summary>
        private static int Severity(ResultConclusion conclusion)
        {
            switch (conclusion)
            {
                case ResultConclusion.NotApplicable:
                    return 0;
                case ResultConclusion.NotRejected:
                case ResultConclusion.Allowed:
                case ResultConclusion.Success:
                case ResultConclusion.Okay:
                    return 1;
                case ResultConclusion.AllowedWithWarning:
                case ResultConclusion.Warning:
                    return 2;
                case ResultConclusion.Error:
                case ResultConclusion.ErrorWithExplanation:
                    return 4;
                case ResultConclusion.Fatal:
                    return 5;
                // Unlisted conclusions rank 3, between warnings and errors.
                default:
                    return 3;
            }
        }
    }

    /// <summary>
    /// A guard's reason. Explanations that can aggregate (CanAggregateWith) are combined into one.
    /// </summary>
    public abstract class GuardMethodExplanation : IGuardMethodExplanation
    {
        public void AggregateWith(IGuardMethodExplanation otherExplanation)
        {
            // Skips combining an explanation with itself; Combine runs only after CanAggregateWith
            // agrees.
            if (otherExplanation != this && CanAggregateWith(otherExplanation))
                Combine(otherExplanation);
        }

        /// <summary>
        /// By default nothing merges, so a SimpleExplanation or CutExplanation held in a result
        /// never absorbs another explanation.
        /// </summary>
        public virtual bool CanAggregateWith(IGuardMethodExplanation otherExplanation)
        {
            return false;
        }

        protected virtual void Combine(IGuardMethodExplanation otherExplanation)
        {
        }

        public abstract override string ToString();
    }

    public class SimpleExplanation : GuardMethodExplanation
    {
        private readonly string _text;

        public SimpleExplanation(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public enum CutExcuses
    {
        CutInProgress,
    }

    /// <summary>
    /// Why cutting an item is not safe.
    /// </summary>
    public class CutExplanation : GuardMethodExplanation
    {
        private readonly CutExcuses _excuse;

        public CutExplanation(CutExcuses excuse)
        {
            _excuse = excuse;
        }

        public override string ToString()
        {
            switch (_excuse)
            {
                case CutExcuses.CutInProgress:
                    return "A cut is already in progress.";
                default:
                    // Excuses without a case fall back to Enum.ToString, which gives the member
                    // name, or the number for an undefined value.
                    return _excuse.ToString();
            }
        }
    }
}
