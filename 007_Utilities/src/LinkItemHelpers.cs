/*
 * Static helpers that decide whether a selection of HiQnet things may be attached into a link.
 * CanAttachSVs and CanAttachObjects are the entry points. CanAttachSVs runs candidate state
 * variables through PassesBasicStateVariableLinkingCriteria, ValidSensorySVCount and
 * CheckParameterRange, which compares ranges normalized by GetNormalizedMaxMinValues.
 * CanAttachObjects picks a benchmark object and tests each candidate with
 * PassesBasicObjectLinkingCriteria. Link membership is always asked of the link manager passed in,
 * and the class keeps no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public static class LinkItemHelpers
    {
        /// <summary>
        /// True only if every element is a state variable whose control type is Discrete or
        /// BinarySensory. Non-SV elements are logged as failures but otherwise skipped, and an
        /// empty set gives true. If enumeration throws, the exception is reported and whatever
        /// result was reached so far is returned.
        /// </summary>
        public static bool AreBinaryStateVariables(this IEnumerable<Foundation.Interfaces.IHiQnetThing> hqThingSelectionSet)
        {
            bool areBinarySVs = true;

            try
            {
                foreach (Foundation.Interfaces.IHiQnetThing hqThing in hqThingSelectionSet)
                {
                    Foundation.Interfaces.IDeviceStateVariable sv = hqThing as Foundation.Interfaces.IDeviceStateVariable;

                    if (sv == null)
                    {
                        Foundation.TelnetLog.Fail("Tried to query a non sv as an sv");
                    }
                    else
                    {
                        var controlType = Foundation.StateVariableHelpers.GetControlType(sv);

                        if (sv != null && controlType != Foundation.ControlType.Discrete && controlType != Foundation.ControlType.BinarySensory)
                        {
                            areBinarySVs = false;
                            // The first non-binary SV decides the answer, so the rest of the set
                            // is not scanned.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Foundation.ExceptionTracker.Send(ex);
            }
            return areBinarySVs;
        }

        /// <summary>
        /// Returns true at the first SV whose control type is String. Items that are not state
        /// variables fail the sv != null test and never count, so an empty list or a list with no
        /// SVs gives false.
        /// </summary>
        public static bool ContainsStringStateVariables(IList svSelectionSet)
        {
            foreach (var item in svSelectionSet)
            {
                Foundation.Interfaces.IDeviceStateVariable sv = item as Foundation.Interfaces.IDeviceStateVariable;
                var controlType = Foundation.StateVariableHelpers.GetControlType(sv);

                if (sv != null && controlType == Foundation.ControlType.String)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as ContainsStringStateVariables, but it matches Discrete or BinarySensory
        /// control types. It stops at the first match.
        /// </summary>
        public static bool AnyBinaryStateVariables(IList svSelectionSet)
        {
            foreach (var item in svSelectionSet)
            {
                Foundation.Interfaces.IDeviceStateVariable sv = item as Foundation.Interfaces.IDeviceStateVariable;
                var controlType = Foundation.StateVariableHelpers.GetControlType(sv);

                if (sv != null && (controlType == Foundation.ControlType.Discrete || controlType == Foundation.ControlType.BinarySensory))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts SVs whose control type is CountSensory or BinarySensory and skips null entries.
        /// For example, [CountSensory, Discrete, BinarySensory] gives 2.
        /// </summary>
        public static int GetSensorStateVariablesCount(IEnumerable<Foundation.Interfaces.IDeviceStateVariable> svSelectionSet)
        {
            int numberOfSensors = 0;
            foreach (var item in svSelectionSet)
            {
                if (item != null)
                {
                    var controlType = Foundation.StateVariableHelpers.GetControlType(item);

                    if (controlType == Foundation.ControlType.CountSensory || controlType == Foundation.ControlType.BinarySensory)
                    {
                        numberOfSensors++;
                    }
                }
            }
            return numberOfSensors;
        }

        /// <summary>
        /// Allows at most one sensor SV across the link and the proposed additions combined. With a
        /// null link it returns true without counting the proposed set; CanAttachSVs rejects
        /// candidate sets with several sensors separately. For example, a link holding one
        /// BinarySensory SV plus one proposed CountSensory SV gives 1 + 1 = 2, so the result is
        /// false.
        /// </summary>
        public static bool ValidSensorySVCount
        (Foundation.Interfaces.IHiQnetLinkObject linkObject, IEnumerable<Foundation.Interfaces.IDeviceStateVariable> stateVariables)
        {
            if (linkObject == null)
            {
                return true;
            }

            // Only the link's state variables are counted; other kinds of thing in the link are
            // filtered out by OfType.
            int currentNumberOfSensors =
                GetSensorStateVariablesCount(linkObject.HQThingsInLink.OfType<Foundation.Interfaces.IDeviceStateVariable>());

            int proposedNumberOfSensors =
                GetSensorStateVariablesCount(stateVariables);

            return ((currentNumberOfSensors + proposedNumberOfSensors) <= 1);
        }

        /// <summary>
        /// Total count minus logic SVs, so 5 SVs of which 2 are ILogicSV gives 3. The sequence is
        /// enumerated twice.
        /// </summary>
        public static int NonLogicSVCount(IEnumerable<Foundation.Interfaces.IDeviceStateVariable> stateVariables)
        {
            return stateVariables.Count() - stateVariables.OfType<Foundation.Interfaces.ILogicSV>().Count();
        }

        /// <summary>
        /// Prefers the first non-logic SV. When every entry is a logic SV, it falls back to the
        /// first entry. For an empty list the assert fires and the result is null.
        /// </summary>
        public static Foundation.Interfaces.IDeviceStateVariable GetFirstSVFromList
        (IEnumerable<Foundation.Interfaces.IDeviceStateVariable> svList)
        {
            Foundation.Interfaces.IDeviceStateVariable retSV = svList.FirstOrDefault(sv => !(sv is Foundation.Interfaces.ILogicSV));

            if (null == retSV)
            {
                Foundation.TelnetLog.Assert(svList.Count() > 0);
                return svList.FirstOrDefault();
            }

            return retSV;
        }

        /// <summary>
        /// Checks run in a fixed order, and any failure returns false. First the controller vets
        /// the candidates, then every candidate must be an SV, then the basic per-SV rules and the
        /// sensor count apply, and finally the range comparison. Without a linkController the
        /// existing link set stays empty and linkObject stays null. Candidates are then compared
        /// only among themselves, and ValidSensorySVCount passes automatically.
        /// </summary>
        public static bool CanAttachSVs(IEnumerable<Foundation.Interfaces.IHiQnetThing> candidateHQThingsForAttachment, Foundation.Interfaces.IHiQnetLinkManager hqLinkManager, bool isOwningDeviceContrioServer = false, Foundation.Interfaces.ILinkController linkController = null, IEnumerable<Foundation.Interfaces.IDeviceStateVariable> svsToIgnoreCurrentAttachmentState = null)
        {
            if (!candidateHQThingsForAttachment.Any())
            {
                return false;
            }

            Foundation.Interfaces.IHiQnetLinkObject linkObject = null;
            IEnumerable<Foundation.Interfaces.IDeviceStateVariable> selectedLinkSVs = new List<Foundation.Interfaces.IDeviceStateVariable>();

            // the object to attach to already has SV count checks already performed, 
            // so all that is needed is to add them to the current set
            if (linkController != null)
            {
                if (!linkController.HQThingsAreAppropriateForControlType(candidateHQThingsForAttachment))
                {
                    return false;
                }

                // The controller's current things are cast to state variables and become the
                // existing link set used for the range reference.
                selectedLinkSVs = linkController.GetHQThings().Cast<Foundation.Interfaces.IDeviceStateVariable>();
                linkObject = linkController.HQLinkObject;
            }

            var stateVariables = candidateHQThingsForAttachment.OfType<Foundation.Interfaces.IDeviceStateVariable>();

            // A mismatch between the total count and the SV count means some candidate is not a
            // state variable. For example, 3 candidates with 2 SVs gives false.
            int candidateNumberOfSVs = candidateHQThingsForAttachment.Count();
            if (stateVariables.Count() != candidateNumberOfSVs)
            {
                // this is a function just to check attaching svs to other svs.  There's no need
                // for logic errors anymore because we return false is this example.
                Foundation.TelnetLog.Fail("Tried to attach non-svs as svs");
                return false;
            }

            var logicSVs = candidateHQThingsForAttachment.OfType<Foundation.Interfaces.ILogicSV>().ToList();
            // Except is a set difference, so remainingSVs holds the distinct non-logic candidates.
            // Logic SVs are exempt from the range comparison.
            var remainingSVs = stateVariables.Except(logicSVs);

            if (!PassesBasicStateVariableLinkingCriteria(stateVariables, hqLinkManager, isOwningDeviceContrioServer, svsToIgnoreCurrentAttachmentState))
            {
                return false;
            }

            if (!ValidSensorySVCount(linkObject, stateVariables))
            {
                return false;
            }

            // When the link has no non-logic SV, the candidates set the range themselves. A
            // selection made only of logic SVs is accepted. Otherwise at least one remaining SV
            // must be writable, and all remaining SVs must match the range of the first one.
            if (NonLogicSVCount(selectedLinkSVs) == 0)
            {
                if (logicSVs.Count() > 0 && remainingSVs.Count() == 0)
                {
                    return true;
                }

                return !remainingSVs.All(sv => sv.IsReadOnly) && CheckParameterRange(remainingSVs.ElementAt(0), remainingSVs, isOwningDeviceContrioServer);
            }
            else
            {
                Foundation.Interfaces.IDeviceStateVariable compareSV = null;

                // pull a non-logic SV from the list, if there are any that are non-logic,
                // otherwise pull a logic sv
                if (selectedLinkSVs.Any())
                {
                    // The reference comes from the existing link, and GetFirstSVFromList prefers a
                    // non-logic SV there.
                    compareSV = GetFirstSVFromList(selectedLinkSVs);
                }
                else
                {
                    compareSV = GetFirstSVFromList(stateVariables);
                }

                // Only non-logic candidates are compared against the reference range; logic
                // candidates pass regardless.
                return CheckParameterRange(compareSV, remainingSVs, isOwningDeviceContrioServer);
            }
        }

        /// <summary>
        /// Chooses a benchmark object and requires every candidate to match it. With a controller,
        /// the benchmark is the link's first thing if that thing is an IHiQnetObject. Otherwise the
        /// benchmark is the first candidate whose CanBeObjectLinked is true. That candidate is also
        /// tested against itself, which passes the ClassID comparison.
        /// </summary>
        public static bool CanAttachObjects(IEnumerable<Foundation.Interfaces.IHiQnetThing> candidateHQThingsForAttachment, Foundation.Interfaces.IHiQnetLinkManager hqLinkManager, Foundation.Interfaces.ILinkController linkController = null)
        {
            if (!candidateHQThingsForAttachment.Any())
            {
                return false;
            }

            Foundation.IHiQnetObject benchmarkObject = null;

            // the object to attach to already has checks to be an object, so the rest can be
            // checked and ignored
            if (linkController != null)
            {
                if (!linkController.HQThingsAreAppropriateForControlType(candidateHQThingsForAttachment))
                {
                    return false;
                }

                benchmarkObject = linkController.GetHQThings().FirstOrDefault() as Foundation.IHiQnetObject;
            }
            else
            {
                // Without a controller, nothing else has checked the candidate types, so every
                // candidate must be an IHiQnetObject.
                if (!candidateHQThingsForAttachment.All(x => x is Foundation.IHiQnetObject))
                {
                    Foundation.TelnetLog.Fail("Tried to attach non-objects as objects");
                    return false;
                }
            }

            // grab the first usable object
            benchmarkObject = benchmarkObject ?? candidateHQThingsForAttachment.OfType<Foundation.IHiQnetObject>().FirstOrDefault(x => x.CanBeObjectLinked);

            // Null here means neither the link nor any candidate supplied a linkable object.
            if (benchmarkObject == null)
            {
                return false;
            }

            // now test the candidate objects against the benchmark
            var objectCandidates = candidateHQThingsForAttachment.Cast<Foundation.IHiQnetObject>();

            // All stops at the first candidate that fails the object criteria.
            return objectCandidates.All(x => PassesBasicObjectLinkingCriteria(benchmarkObject, x, hqLinkManager));
        }

        /// <summary>
        /// Counts CountSensory and BinarySensory SVs but stops once the count reaches 2, since only
        /// "more than one" matters. A null set gives false, and null entries are skipped.
        /// </summary>
        public static bool AreMultipleSensorSVsPresent(IEnumerable<Foundation.Interfaces.IDeviceStateVariable> svSet)
        {
            if (svSet == null)
            {
                return false;
            }

            int sensorSVCount = 0;
            foreach (var sv in svSet)
            {
                if (sv != null)
                {
                    var controlType = Foundation.StateVariableHelpers.GetControlType(sv);

                    if (controlType == Foundation.ControlType.CountSensory || controlType == Foundation.ControlType.BinarySensory)
                    {
                        sensorSVCount++;

                        if (sensorSVCount > 1)
                        {
                            break;
                        }
                    }
                } 
            }

            return sensorSVCount > 1;
        }

        /// <summary>
        /// Rejects the object if it cannot be object-linked, is already in a link, or has a ClassID
        /// different from the benchmark's.
        /// </summary>
        public static bool PassesBasicObjectLinkingCriteria(Foundation.IHiQnetObject benchmarkObject, Foundation.IHiQnetObject objectToTest, Foundation.Interfaces.IHiQnetLinkManager linkManager)
        {
            // object is already in a link?
            // does the object's Parent type differ from that of the link's?
            if (!objectToTest.CanBeObjectLinked || linkManager.IsHQThingInALink(objectToTest.Key) || objectToTest.ClassID != benchmarkObject.ClassID)
            {
                return false;
            }

            // check if any of the object's children are in links
            foreach (Foundation.Interfaces.IDeviceStateVariable sv in objectToTest.GetStateVariables())
            {
                // An object cannot join a link when any of its own state variables is already
                // linked individually.
                if (linkManager.IsHQThingInALink(sv.Key))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool PassesBasicStateVariableLinkingCriteria(IEnumerable<Foundation.Interfaces.IDeviceStateVariable> selectedSVs, Foundation.Interfaces.IHiQnetLinkManager hqLinkManager, bool isOwningDeviceContrioServer = false, IEnumerable<Foundation.Interfaces.IDeviceStateVariable> svsToIgnoreCurrentAttachmentState = null)
        {
            // certain rules must be met in order for state variables to have the option to attach.
            // These rules may or may not need to be broken depending on the context (ContrioServer or not),
            // so specific behavior may be altered  by behavior flags
            // the 2 in-question behavior flags are:
            // - isOwningDeviceContriolServer
            // - svsToIgnoreCurrentAttachmentState

            svsToIgnoreCurrentAttachmentState = svsToIgnoreCurrentAttachmentState ?? new List<Foundation.Interfaces.IDeviceStateVariable>();

            // The ignore list is defaulted before this check, so callers may pass null for it.
            if (selectedSVs == null)
            {
                return false;
            }

            // Two or more sensor SVs in one selection reject the whole selection before any per-SV
            // checks.
            if (AreMultipleSensorSVsPresent(selectedSVs))
            {
                return false;
            }

            // Any single failing SV rejects the whole selection. After the loop, a duplicate check
            // also fails the selection if the same SV appears twice, for example [a, b, a] gives 2
            // distinct < 3.
            foreach (var sv in selectedSVs)
            {
                // A parent is required because the next checks look up the parent's key in the
                // link manager.
                if (sv == null || sv.Parent == null)
                {
                    return false;
                }

                // if is in a link?
                // is NOT a sv we're supposed to ignore?
                if (hqLinkManager.IsHQThingInALink(sv.Key) && !svsToIgnoreCurrentAttachmentState.Contains(sv))
                {
                    // An SV already in a link blocks attachment unless the caller listed it in
                    // svsToIgnoreCurrentAttachmentState.
                    return false;
                }

                // A linked parent object also blocks its SVs, mirroring the child check in
                // PassesBasicObjectLinkingCriteria.
                if (hqLinkManager.IsHQThingInALink(sv.Parent.Key))
                {
                    return false;
                }

                // is it a link on off sv, function sv, or IDontSupportLinking?
                if (sv is Foundation.Interfaces.IHiQnetLinkOnOffSV
                    || sv is Foundation.Interfaces.IFunctionStateVariable
                    || sv is Foundation.Interfaces.IDontSupportLinking)
                {
                    return false;
                }

                // Soundweb SVs need the LinkingEnabled flag whatever their data type. Any other SV
                // is rejected when its data type is Binary.
                if (sv is Foundation.Interfaces.ISoundwebStateVariable)
                {
                    if (!sv.Flags2.HasFlag(Foundation.SVFLAGS2.LinkingEnabled))
                    {
                        return false;
                    }
                }
                else if (sv.DataType == Foundation.eSvValueTypes.Binary)
                {
                    return false;
                }
            }

            // needed for when the object already has states it can select from outside of the state
            // vector and we try to add another SV (because it already exists in the state vector)
            return selectedSVs.Distinct().Count() >= selectedSVs.Count();
        }

#pragma warning disable IDE1006
        /// <summary>
        /// Returns false without looking at the collection when the base range cannot be
        /// normalized. When the collection is empty and the base range normalizes, the result is
        /// true. For each candidate whose Max has the same runtime type as the base's Max, the raw
        /// Max and Min values must be equal. For candidates with a different type, both ranges are
        /// normalized and compared. If a candidate's range cannot be normalized, its raw values are
        /// compared instead.
        /// </summary>
        public static bool CheckParameterRange(Foundation.Interfaces.IDeviceStateVariable baseSV, IEnumerable<Foundation.Interfaces.IDeviceStateVariable> collection, bool isOwningDeviceContrioServer = false)
        {
            if (baseSV == null || collection == null)
            {
                return false;
            }

            Tuple<dynamic, dynamic> doubleMaxMinValues = GetNormalizedMaxMinValues(baseSV.Max, baseSV.Min, isOwningDeviceContrioServer);

            if (doubleMaxMinValues.Item1 != null && doubleMaxMinValues.Item2 != null)
            {
                 foreach (Foundation.Interfaces.IDeviceStateVariable newSV in collection)
                {
                    if (baseSV.Max.GetType() == newSV.Max.GetType())
                    {
                        if (!baseSV.Max.Equals(newSV.Max) || !baseSV.Min.Equals(newSV.Min))
                        {
                            return false;
                        }
                        continue;
                    }

                    // Example: a base Max of type byte and a candidate Max of type UInt32 differ
                    // in type, so both ranges go through Safe.ToUInt and are compared with dynamic
                    // inequality.
                    Tuple<dynamic, dynamic> newDoubleMaxMinValues = GetNormalizedMaxMinValues(newSV.Max, newSV.Min, isOwningDeviceContrioServer);

                    if (newDoubleMaxMinValues.Item1 != null && newDoubleMaxMinValues.Item2 != null)
                    {
                        if (doubleMaxMinValues.Item1 != newDoubleMaxMinValues.Item1
                            || doubleMaxMinValues.Item2 != newDoubleMaxMinValues.Item2)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!baseSV.Max.Equals(newSV.Max) || !baseSV.Min.Equals(newSV.Min))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        static Tuple<dynamic, dynamic> GetNormalizedMaxMinValues(object svMax, object svMin, bool isOwningDeviceContrioServer = false)
        {
            dynamic doubleSvMax = null;
            dynamic doubleSvMin = null;
            var svMaxType = svMax.GetType();

            if (svMaxType == typeof(byte) || svMaxType == typeof(UInt32))
            {
                doubleSvMax = Safe.ToUInt(svMax);
                doubleSvMin = Safe.ToUInt(svMin);
                return new Tuple<dynamic, dynamic>(doubleSvMax, doubleSvMin);
            }

            if (svMaxType == typeof(int) || svMaxType == typeof(short))
            {
                doubleSvMax = Safe.ToInt(svMax);
                doubleSvMin = Safe.ToInt(svMin);
                return new Tuple<dynamic, dynamic>(doubleSvMax, doubleSvMin);
            }

            if (isOwningDeviceContrioServer)
            {
                if (svMaxType == typeof(double) || svMaxType == typeof(float))
                {
                    doubleSvMax = Safe.ToDouble(svMax);
                    doubleSvMin = Safe.ToDouble(svMin);
                    return new Tuple<dynamic, dynamic>(doubleSvMax, doubleSvMin);
                }
            }

            return new Tuple<dynamic, dynamic>(doubleSvMax, doubleSvMin);
        }
#pragma warning restore IDE1006
    }
}
