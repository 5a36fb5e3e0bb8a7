/*
 * Registers Cobranet input and output bundles by bundle number. Each Add overload takes a bundle,
 * optionally with a new bundle number. Each CanAdd check can also return a failure reason. One
 * bundle number maps to a set of inputs but to only a single output.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ICobranetCommunicationService
    {
        void AddInput(ICobranetInBundle bundle);
        void AddInput(ICobranetInBundle bundle, int newBundleNumber);
        void AddOutput(ICobranetOutBundle bundle);
        void AddOutput(ICobranetOutBundle bundle, int newBundleNumber);

        bool CanAddInput(int bundleNumber, out CanAddFailureReason failureReason);
        bool CanAddInput(int bundleNumber);
        bool CanAddOutput(int bundleNumber, out CanAddFailureReason failureReason);
        bool CanAddOutput(int bundleNumber);
        HashSet<ICobranetInBundle> GetInputsAtBundleNumber(int bundleNumber);
        ICobranetOutBundle GetOutputAtBundleNumber(int bundleNumber);
        void RemoveInput(ICobranetInBundle bundle);
        void RemoveOutput(ICobranetOutBundle bundle);
    }
}
