/*
 * Decides whether a cut may proceed by walking the clipboard items and everything reachable below
 * them, combining the report of each ISafeCutCheck item into one result. If that result is not a
 * success, a Yes/No/Cancel dialog defaulting to No shows the combined explanation, and only Yes
 * lets the cut go ahead; the outcome is also kept in UserOkayWithLastCutOperation. Items that
 * implement IHaveChildrenThatNeedSafeCutCheck are walked through their cut enumerator, and other
 * IEnumerable items through plain enumeration. A depth limit turns runaway recursion into an
 * exception, which the report method logs and converts into an error result.
 */
using System;
using System.Collections;
using Foundation;
using Foundation.Exceptions;
using Foundation.Interfaces;

namespace Utilities.Tools
{

    public static class SafeCutChecker
    {
        public static bool UserIsOkayWithCutOperation(IHaveClipboardReadyItems cutSurface)
        {
            //Check for dependent venue elements before cutting and alert User that there may be some references that are lost.
            IGuardMethodResults results = GetCollectionCutSafetyReport(cutSurface.ClipboardReadyItems);
            if (!results.Success)
            {
                string question = "{0}" +
                                    "\n\n{1}"+
                                    "\n{2}";
                question = string.Format(question,
                    "This cut operation will result in lost dependencies",
                    results.AggregatedExplanation,
                    "Continue with the cut operation?");
                Dialog<Answer> cutOperationWarning =
                    new Dialog<Answer>(DialogType.YesNoCancel, Answer.No, "Cut Warning", question, new[] { Answer.Yes, Answer.No });
                // Any answer other than Yes, including the default No, cancels the cut.
                if (cutOperationWarning.GivenResponse != Answer.Yes)
                {
                    UserOkayWithLastCutOperation = false;
                    return false;
                }
            }
            UserOkayWithLastCutOperation = true;
            return true;
        }

        public static bool UserOkayWithLastCutOperation { get; private set; }

        public static IGuardMethodResults GetCollectionCutSafetyReport(IEnumerable collection)
        {
            // Starts as a success, so a null or empty collection yields a successful report.
            IGuardMethodResults results = new GuardMethodResults(ResultConclusion.Success);
            try
            {
                RecurseCollectionForSafeCut(collection, ref results, 0);
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                // Any exception, including RecursionTooDeepException, is logged, and an error
                // result replaces the partial results.
                return new GuardMethodResults(ResultConclusion.Error, "A critical error has happened.");
            }
            return results;
        }

        static void RecurseCollectionForSafeCut(IEnumerable collection, ref IGuardMethodResults results, int depthCounter)
        {
            // The counter is passed by value, so depth grows along each path down the tree and is
            // not shared between siblings. Every nesting level adds two, one for the collection
            // and one for the item, so items arrive at 1, 3, 5 and so on. An item 500 levels down
            // arrives with 1001 and throws, which allows roughly 500 levels.
            CheckAndIncrementDepthCounter(ref depthCounter);
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    CheckAndRecurseItemForSafeCut(item, ref results, depthCounter);
                }
            }
        }
        static void RecurseCollectionForSafeCut(IHaveChildrenThatNeedSafeCutCheck collection, ref IGuardMethodResults results, int depthCounter)
        {
            CheckAndIncrementDepthCounter(ref depthCounter);
            if (collection != null)
            {
                // The cut enumerator can differ from plain enumeration, and it may be null, in
                // which case nothing below this item is checked.
                IEnumerator e = collection.GetCutEnumerator();

                if (e != null)
                {
                    try
                    {
                        while (e.MoveNext())
                        {
                            object item = e.Current;
                            CheckAndRecurseItemForSafeCut(item, ref results, depthCounter);
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed when it implements IDisposable, as foreach
                        // would do, even if a check throws.
                        if (e is IDisposable)
                        {
                            (e as IDisposable).Dispose();
                        }
                    }
                }
            }
        }
        static void CheckAndRecurseItemForSafeCut(object item, ref IGuardMethodResults results, int depthCounter)
        {
            CheckAndIncrementDepthCounter(ref depthCounter);
            if (item is ISafeCutCheck)
            {
                results.AggregateWith((item as ISafeCutCheck).SlowlyGenerateCanSafeCutReport);
            }
            // IHaveChildrenThatNeedSafeCutCheck is tested first, so an item that is also
            // IEnumerable is walked only through its cut enumerator and never twice.
            if (item is IHaveChildrenThatNeedSafeCutCheck)
            {
                RecurseCollectionForSafeCut(item as IHaveChildrenThatNeedSafeCutCheck, ref results, depthCounter);
            }
            else if (item is IEnumerable)
            {
                RecurseCollectionForSafeCut(item as IEnumerable, ref results, depthCounter);
            }
        }

        static void CheckAndIncrementDepthCounter (ref int depthCounter)
        {
            // Throws once the incoming value exceeds 1000, which stops cyclic or very deep object
            // graphs.
            if (depthCounter > 1000)
            {
                throw new RecursionTooDeepException("Passed reasonable depth for cut check");
            }
            ++depthCounter;
        }
    }
}
