/*
 * Decides which amplifier rack templates a speaker array needs and whether its speaker bandpasses
 * can be covered by available amplifier channels. Bandpass type strings are gathered from the
 * array's circuits. They are then matched greedily against unassociated spare rack channels, the
 * container's rack and sub templates, or an auto-selected VRack wiring mode, and each match is
 * removed until nothing further matches. Matching goes through BandpassTypesTests.IsCompatible
 * rather than string equality. The enum description cache is fetched once in the static
 * constructor, while the node and preference services are looked up on each call. Other helpers
 * list or count speaker models, pick a default rack from preferences or the first speaker's
 * product name, and check generic speaker presets against amplifier product names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage.Models;
using Storage.RackBuilder;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public static class SpeakerArrayHelpers
    {
        #region Private Members

        /// <summary>
        /// Used only by GetBandpassesFromSpeakerArray to turn BandpassFactory strings into
        /// BandpassChannelTypes values. It is assigned once in the static constructor, so the
        /// service has to be registered before any member of this class is first touched.
        /// </summary>
        static readonly IEnumDescConverterCache _enumDescrCache;
        /// <summary>
        /// Product names compared with the first speaker's ProductName in
        /// GetDefaultRackForSpeakerArray. VT4886 and VT4887A are also compared with item Name in
        /// GetModeForAutoAmplification.
        /// </summary>
        private const string VTX_S28_SPEAKER = "VTX_S28";
        private const string VTX_G28_SPEAKER = "VTX_G28";
        private const string VT4880A_SPEAKER = "VT4880A";
        private const string VTX_S25_SPEAKER = "VTX_S25";
        private const string VT4887A_SPEAKER = "VT4887A";
        private const string VT4886_SPEAKER = "VT4886";
        private const string VTX_V20_SPEAKER = "VTX_V20";
        private const string VTX_V25_SPEAKER = "VTX_V25";
        private const string VT4889_SPEAKER = "VT4889";
        private const string VT4888_SPEAKER = "VT4888";
        private const string VT4880_SPEAKER = "VT4880";
        private const string VT4881A_SPEAKER = "VT4881A";
        private const string VT4882_SPEAKER = "VT4882";
        private const string VT4883_SPEAKER = "VT4883";

        #endregion

        #region Ctor(s)

        static SpeakerArrayHelpers()
        {
            // A static constructor runs once, before the first use of any member, so every later
            // call shares this single lookup result.
            _enumDescrCache = ServiceLocator.Instance.GetService<IEnumDescConverterCache>();
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Keeps each item of first that has no compatible label anywhere in second. Items are not
        /// paired off: for first {Sub, Sub} and second {Sub}, nothing is kept, because one
        /// compatible label covers any number of items. The query is lazy, and second is enumerated
        /// again for each item of first.
        /// </summary>
        public static IEnumerable<string> ExceptBandpassCompatible(this IEnumerable<string> first, IEnumerable<string> second)
        {
            return first.Where(x => !second.Any(y => BandpassTypesTests.IsCompatible(x, y)));
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Returns false when circuits or primaryTemplate is null; circuits is not read otherwise.
        /// In an AutoMatch wiring mode the answer depends on whether new rack templates can be
        /// built or spare channels used, and it is plainly true without cgnc. In other modes every
        /// speaker bandpass needs a compatible label in the primary or sub template.
        /// </summary>
        public static bool CanBeAmplified(
            this List<ICircuit> circuits,
            IRackTemplate primaryTemplate,
            IRackTemplate subTemplate,
            CircuitableGriddedNodeCollection cgnc = null,
            bool isCircuitingChangedFromACD = false)
        {

            // True only when cgnc exists and either circuiting changed from ACD or cgnc has no
            // unassociated bandpasses. It is passed on as the all-speakers flag, so bandpasses are
            // then taken from every speaker circuit instead of only the unassociated ones.
            bool hasUnassociactedBandpasses = cgnc != null && (isCircuitingChangedFromACD || !cgnc.HasUnassociatedBandpass);
            if (circuits == null || primaryTemplate == null)
            {
                return false;
            }
            VRackTemplate temp = primaryTemplate as VRackTemplate;
            bool autoMatchMode;
            // AutoMatch only applies when the primary template is a VRackTemplate in one of the
            // two AutoMatch modes.
            autoMatchMode = temp != null && (temp.OutputWiringMode == VRackOutputWiringModes.AutoMatch12000 || temp.OutputWiringMode == VRackOutputWiringModes.AutoMatch4x3500);
            if (autoMatchMode)
            {
                if (cgnc != null)
                {
                    List<IRackTemplate> newRackTemplates = GetNewRackTemplates(cgnc, hasUnassociactedBandpasses);
                    // This is evaluated before the template count is checked, so the spare channel
                    // lookup runs even when new templates are found.
                    bool canUseSpareChan = CanUseSpareAmplifierChannels(cgnc, hasUnassociactedBandpasses);
                    if (newRackTemplates != null && newRackTemplates.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return canUseSpareChan;
                    }
                }
                return true;
            }
            // With a null cgnc this list is empty, so the non-AutoMatch path then returns true.
            List<string> speakerBandposses = GetBandpassesFromSpeakerArray(cgnc, hasUnassociactedBandpasses);
            List<string> rackBandpasses = primaryTemplate.BandpassLabels.ToList();
            if (subTemplate != null)
            {
                rackBandpasses.AddRange(subTemplate.BandpassLabels.ToList());
            }

            // Counts are not compared: speakers {Sub, Sub, Sub} against rack labels {Sub} leave
            // nothing over, so the result is true.
            return !speakerBandposses.ExceptBandpassCompatible(rackBandpasses).Any();
        }

        /// <summary>
        /// False without a collection or with spare channels turned off. Otherwise it is true when
        /// at least one unassociated bandpass on a qualifying spare rack is compatible with some
        /// speaker bandpass.
        /// </summary>
        public static bool CanUseSpareAmplifierChannels(this CircuitableGriddedNodeCollection cgnc, bool rackTemplatesForAllSpeakers = false)
        {
            if (cgnc == null || !(cgnc.UseSpareChannels) )
            {
                return false;
            }
            IPMNodeCollectionManager pmNCM = ServiceLocator.Instance.GetService<IPMNodeCollectionManager>();
            List<string> speakerBandposses = GetBandpassesFromSpeakerArray(cgnc, rackTemplatesForAllSpeakers);

            // This list is replaced through the out parameter, and the racks are not read
            // afterwards.
            List<PMRackModel> racks = new List<PMRackModel>();
            IList<string> existingSpareAmpChans = GetExistingSpareBandpassChannels(cgnc, pmNCM, out racks);

            IList<string> alreadyAssignedChannels = new List<string>();
            // This counts spare channels that have a compatible speaker bandpass, not speakers
            // that found a channel. Spare {Sub, Sub} against speaker {Sub} gives 2.
            int numberOfMatches = CountNumberOfMatches(existingSpareAmpChans, speakerBandposses, alreadyAssignedChannels);

            bool hasSpareChansForRacking = numberOfMatches > 0;
            return (hasSpareChansForRacking);
        }


        /// <summary>
        /// Builds a SpeakerModel from each device's product name. It skips model 0 and models
        /// already in the list, as judged by Contains and SpeakerModel equality, so the result is
        /// in first-seen order.
        /// </summary>
        public static IList<SpeakerModel> GetAllModels(NodeCollection collection)
        {
            List<SpeakerModel> models = new List<SpeakerModel>();
            foreach (IVenueDevice node in collection.AllVenueDevices)
            {
                SpeakerModel speaker = new SpeakerModel(node.ProductInfo.ProductName);
                if (speaker.Model != 0 && !models.Contains(speaker))
                {
                    models.Add(speaker);
                }
            }
            return models;
        }

        /// <summary>
        /// GNCSpeakerModels is jagged. Null entries and SpeakerModels.Empty are skipped, and
        /// duplicates are dropped using SpeakerModel equality.
        /// </summary>
        public static IList<SpeakerModel> GetAllModels(GriddedNodeCollection container)
        {
            List<SpeakerModel> models = new List<SpeakerModel>();
            if (container.GNCSpeakerModels == null || container.GNCSpeakerModels.Length <= 0)
            {
                return models;
            }

            foreach (SpeakerModel[] speakers in container.GNCSpeakerModels)
            {
                foreach (SpeakerModel speaker in speakers)
                {
                    if (speaker != null && speaker != SpeakerModels.Empty && !models.Contains(speaker))
                    {
                        models.Add(speaker);
                    }
                }
            }

            return models;
        }

        /// <summary>
        /// Accepts any ISpeakerCircuit implementation. The checks below filter on the concrete
        /// SpeakerCircuit type instead.
        /// </summary>
        public static IList<SpeakerModel> GetAllModels(this IHaveICircuits container)
        {
            return
                container.GetCircuits().OfType<ISpeakerCircuit>().Select(sp => sp.SpeakerModel).Distinct().ToList();
        }

        /// <summary>
        /// All over an empty sequence is true, so a container with no SpeakerCircuit counts as LAC
        /// compatible.
        /// </summary>
        public static bool AllLACCompatible(IHaveICircuits container)
        {
            return
                container.GetCircuits().OfType<SpeakerCircuit>().Select(sp => sp.SpeakerModel).Distinct().All(
                    sp => sp.LACCompatible);
        }

        public static bool HasVRXSmallboxes(this IHaveICircuits container)
        {
            // Subwoofer models are excluded, so a VRX sub alone gives false.
            return container.GetCircuits().OfType<SpeakerCircuit>().Select(c => c.SpeakerModel).Distinct().Any(sp => sp.IsVRXSeries && !sp.IsSub);
        }

        public static bool HasVTX_M20Smallboxes(this IHaveICircuits container)
        {
            return container.GetCircuits().OfType<SpeakerCircuit>().Select(c => c.SpeakerModel).Distinct().Any(sp => sp.IsVTX_MSeries && !sp.IsSub);
        }

        public static bool HasVTX_V20(this IHaveICircuits container)
        {
            return container.GetCircuits().OfType<SpeakerCircuit>().Select(c => c.SpeakerModel).Distinct().Any(sp => sp == SpeakerModels.VTX_V20);
        }

        /// <summary>
        /// Counts circuits, not bandpasses. A circuit counts when its model is an XLT throw and at
        /// least one of its bandpasses is associated with a RackBandpass on a node with one of the
        /// three I-Tech HD product names. The break stops the inner loop, so each circuit adds at
        /// most 1. Every circuit must be an ISpeakerCircuit, because the direct cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public static int SpeakerCountXLT(List<ICircuit> circuits)
        {
            var count = 0;
            foreach (ICircuit circuit in circuits)
            {
                var spc = (ISpeakerCircuit)circuit;
                if (spc.SpeakerModel.IsXLTThrow)
                {
                    foreach (IBandpass bpInt in spc.Bandpasses)
                    {
                        var bp = bpInt.AssociatedBandpass as RackBandpass;
                        if (bp != null)
                        {
                            IChannelData dev = bp;
                            // The channel's device key is resolved through the global node
                            // manager. Results that are not a Node are skipped.
                            var node = NodeCollectionManager.Instance.GetNodeByKey(dev.DeviceKey) as Node;
                            if (node != null)
                            {
                                if (node.ProductName == "I-Tech 4x3500HD" || node.ProductName == "I-Tech 4x3500 HD" ||
                                    node.ProductName == "I-Tech HD Series")
                                {
                                    ++count;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        //Count Speaker Boxes
        public static int SpeakerCountBlur(bool topBoxes, List<ICircuit> circuits)
        {
            // This follows the same rules as SpeakerCountXLT, but the speaker filter is
            // IsSpeakerBlur(topBoxes), so top boxes and other boxes can be counted separately.
            var count = 0;
            foreach (ICircuit circuit in circuits)
            {
                var spc = (ISpeakerCircuit)circuit;
                if (spc.SpeakerModel.IsSpeakerBlur(topBoxes))
                {
                    foreach (IBandpass bpInt in spc.Bandpasses)
                    {
                        var bp = bpInt.AssociatedBandpass as RackBandpass;
                        if (bp != null)
                        {
                            IChannelData dev = bp;
                            var node = NodeCollectionManager.Instance.GetNodeByKey(dev.DeviceKey) as Node;
                            if (node != null)
                            {
                                if (node.ProductName == "I-Tech 4x3500HD" || node.ProductName == "I-Tech 4x3500 HD" ||
                                    node.ProductName == "I-Tech HD Series")
                                {
                                    ++count;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }
        
        /// <summary>
        /// Scores each wiring mode of a 2- or 4-channel VRack by how many of its output labels can
        /// take a distinct unassociated speaker bandpass, and returns the best mode. On a tie,
        /// ThreeWayPlusSubs wins outright. Otherwise the tied modes are ordered by their number of
        /// distinct labels, and a tied mode already used by a rack in existingRacks is preferred.
        /// </summary>
        private static VRackOutputWiringModes SelectVRack(List<string> unassociated, bool isVRack4x3500, IEnumerable<IRackTemplate>existingRacks )
        {
            Dictionary<VRackOutputWiringModes, int> mcountmap = new Dictionary<VRackOutputWiringModes, int>();
            List<VRackOutputWiringModes> modes = new List<VRackOutputWiringModes>(isVRack4x3500? VRack4ChannelTemplate.WiringModes: VRack2ChannelTemplate.WiringModes);

            // existingRacks is the list of templates the caller has already chosen in the current
            // amplification pass, so earlier choices steer tie-breaking.
            List<VRackOutputWiringModes> existingModes = new List<VRackOutputWiringModes>();
            if (existingRacks != null)
            {
                foreach (IRackTemplate temp in existingRacks)
                {
                    if (temp is VRack2ChannelTemplate)
                    {
                        existingModes.Add((temp as VRack2ChannelTemplate).OutputWiringMode);
                    }
                    else if (temp is VRack4ChannelTemplate)
                    {
                        existingModes.Add((temp as VRack4ChannelTemplate).OutputWiringMode);
                    }
                }
            }
                

            foreach (VRackOutputWiringModes rackMode in modes)
            {
                switch (rackMode)
                {
                    // AutoMatch modes are selectors rather than concrete wirings, so they are
                    // never scored and never returned from the scoring path.
                    case VRackOutputWiringModes.AutoMatch12000: //not valid modes
                    case VRackOutputWiringModes.AutoMatch4x3500: //not valid modes
                        break;
                    default:
                        {
                            var rackBandpasses = VRackTemplate.GetBandpasses(rackMode, false);
                            // A fresh copy is made for each mode so every mode is scored against
                            // the full list. Removing each match means a speaker bandpass fills at
                            // most one label. For example, {Sub, Sub, Mid} against labels {Sub,
                            // Sub} scores 2.
                            var t = new List<string>(unassociated);
                            int matchCount = 0;
                            foreach (string rackbp in rackBandpasses)
                            {
                                var rackbp1 = rackbp;
                                string match = t.FirstOrDefault(bp => BandpassTypesTests.IsCompatible(bp, rackbp1));
                                if (match != null)
                                {
                                    t.Remove(match);
                                    matchCount++;
                                }
                                // Once every speaker bandpass is placed, the mode's remaining
                                // labels do not change the score.
                                if (t.Count == 0)
                                {
                                    break;
                                }
                            }
                            mcountmap.Add(rackMode, matchCount);
                        }
                        break;
                }
            }
            //pick a new vrack based off the highest value
            List<KeyValuePair<VRackOutputWiringModes, int>> sorted = mcountmap.ToList();
            // Sorts by score, highest first. List.Sort is not stable, so modes with equal scores
            // keep no guaranteed order from WiringModes.
            sorted.Sort((x, y) => y.Value.CompareTo(x.Value));

            int topScore = sorted[0].Value;
            // Only the modes sharing the top score stay in the list.
            sorted = sorted.Where(c => c.Value == topScore).ToList();

            if (sorted.Count > 1)
            {
                if (sorted.Any(c => c.Key == VRackOutputWiringModes.ThreeWayPlusSubs))
                {
                    return VRackOutputWiringModes.ThreeWayPlusSubs;
                }

                //tie break this in the event that input count can't be used to determine a winner
                //1) prefer the modes with the most unique bandpasses
                sorted.Sort((x, y) =>
                    VRackTemplate.GetBandpasses(y.Key, false).Distinct().Count().CompareTo(VRackTemplate
                        .GetBandpasses(x.Key, false).Distinct().Count()));

                //2) check that the matches are compatible with existing racks
                var strippedDown = sorted.Where(c => c.Value == topScore).ToList();
                // For each tied mode in sorted order, any equal entries in existingModes are
                // collected, and the first one collected wins. If nothing matches, control falls
                // through to the tied mode with the most distinct labels.
                var preferred = strippedDown.SelectMany(c => existingModes.Where(m => m == c.Key)).ToList();
                if (preferred.Count > 0)
                {
                    return preferred[0];
                }
            }
            

            // This falls back to a fixed mode for each channel count when no mode was scored.
            if (mcountmap.Count == 0)
            {
                return isVRack4x3500 ? VRackOutputWiringModes.TwoWay_4CH : VRackOutputWiringModes.OneWayPassive_2CH;
            }
            return sorted[0].Key;
        }

        /// <summary>
        /// Convenience overload that discards the rack list and the LR-subs flag.
        /// </summary>
        public static List<IRackTemplate> GetNewRackTemplates(this CircuitableGriddedNodeCollection model, bool rackTemplatesForAllSpeakers = false)
        {
            bool useVRackSubs;
            return GetNewRackTemplates(model, null, out useVRackSubs, rackTemplatesForAllSpeakers);
        }


        /// <summary>
        /// Has three paths. With spare channels on, speaker bandpasses are matched against
        /// unassociated spare rack channels, and only that path fills totalRacksForAmplification.
        /// With no LR-subs template, plain amplification is used. Otherwise Subs racks are added
        /// for the omni subs first. doVRack2LRSubs becomes true only on this last path, when the
        /// collection is not mirrored.
        /// </summary>
        public static List<IRackTemplate> GetNewRackTemplates(CircuitableGriddedNodeCollection model, List<PMRackModel> totalRacksForAmplification, out bool doVRack2LRSubs, bool rackTemplatesForAllSpeakers = false)
        {
            IPMNodeCollectionManager pmNCM = ServiceLocator.Instance.GetService<IPMNodeCollectionManager>();

            doVRack2LRSubs = false;
            if (model.UseSpareChannels)
            {
                List<PMRackModel> racks = new List<PMRackModel>();
                IList<string> existingSpareAmpChans = GetExistingSpareBandpassChannels(model, pmNCM, out racks);
                if (totalRacksForAmplification != null)
                {
                    totalRacksForAmplification.AddRange(racks);
                }
                return GetRackTemplatesForContainerAmplification(model, existingSpareAmpChans, false, rackTemplatesForAllSpeakers);
            }
            IRackTemplate lrTemplate = VRackLRSubsTemplate(model);
            if (lrTemplate == null)
            {
                return GetRackTemplatesForContainerAmplification(model, null, false, rackTemplatesForAllSpeakers);
            }
            if (!model.IsMirrored)
            {
                doVRack2LRSubs = true;
            }
            // The Subs racks' labels are passed on as existing bandpasses, so subs they already
            // cover are consumed before any further template is added.
            List<IRackTemplate> existing = AmplifyLRSubsContainer(model, lrTemplate);
            List<string> existBandpasses = new List<string>();
            foreach (IRackTemplate ex in existing)
            {
                existBandpasses.AddRange(ex.BandpassLabels);
            }
            List<IRackTemplate> needed = GetRackTemplatesForContainerAmplification(model, existBandpasses, true, rackTemplatesForAllSpeakers);
            existing.AddRange(needed);
            return existing;
        }

        /// <summary>
        /// For a generic distributed fill, candidate racks are those whose single amplifier product
        /// has a preset in the speaker definition. Otherwise the candidates are racks whose nodes
        /// are all distributed fill output channels. The out list holds the racks before the
        /// orientation filter, and the return value holds the type names of unassociated bandpasses
        /// on racks that pass it.
        /// </summary>
        private static IList<string> GetExistingSpareBandpassChannels(CircuitableGriddedNodeCollection model, IPMNodeCollectionManager pmNCM, out List<PMRackModel> existingRacks)
        {
            List<PMRackModel> racks = new List<PMRackModel>();
            if (model.IsDistributedFill && model.IsGeneric)
            {
                IGenericSpeaker speaker = GetGenericSpeaker(model);
                if (speaker != null)
                {
                    List<PMRackModel> racks1 = pmNCM.GetAllPMRackModels(NodeCollectionManager.Instance.RootNodeCollection) as List<PMRackModel>;
                    if (racks1 != null)
                    {
                        // If the manager's result is not a List<PMRackModel>, the as cast yields
                        // null and no racks are added.
                        racks.AddRange(racks1.Where(rack => DoesAmpliferTypeMatchGenericSpeaker(speaker, rack.Template)));
                    }
                }
            }
            else
            {
                List<PMRackModel> rackModels = pmNCM.GetAllPMRackModels(NodeCollectionManager.Instance.RootNodeCollection) as List<PMRackModel>;
                TelnetLog.Assert(rackModels != null, "rackModels != null");

                // TrueForAll is true for an empty node list, so a rack with no nodes is included.
                racks = rackModels.FindAll(x => x.AllNodes.TrueForAll(node => node.Category.Equals(DeviceCategory.DistributedFill_OutputChannel)));
            }
            existingRacks = racks;
            // A rack is kept when any one of the three orientation tests passes. Each rack may
            // contribute several bandpass names, including duplicates.
            IList<string> existingBPs = racks.Where(r => SpareChannelOrientationMatchesRackOrientation(model, r) || 
                SafeToChangeOrientation(r) || StageOrientationMatches(model, r) ).SelectMany(r => r.GetBandpasses().Where(bp => !bp.IsAssociated)).Select(bp => bp.Type.ToString()).ToList();
            return existingBPs;
        }


        /// <summary>
        /// True only when the rack has no association orientation and no associated bandpass. Such
        /// a rack can still be turned to face either way.
        /// </summary>
        public static bool SafeToChangeOrientation( PMRackModel rack)
        {
            bool associationNone = rack.AssociationOrientation == HouseOrientation.None;
            bool noAssociatedBandpass = !rack.HasAssociatedBandpass;
            if (associationNone)
            {
                return noAssociatedBandpass;
            }
            return false;
        }

        public static bool StageOrientationMatches(CircuitableGriddedNodeCollection c, PMRackModel r)
        {
            // This is plain equality, so two None orientations also count as matching.
            return c.AssociatedRackOrientation == r.AssociationOrientation;
        }

        /// <summary>
        /// Applies only when spare channels are in use. A spare channel orientation of None matches
        /// a rack of any orientation.
        /// </summary>
        public static bool SpareChannelOrientationMatchesRackOrientation(CircuitableGriddedNodeCollection c, PMRackModel r)
        {
            if (c.UseSpareChannels)
            {
                if (c.SpareChannelRackOrientation == r.AssociationOrientation ||
                    c.SpareChannelRackOrientation == HouseOrientation.None)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new 2-channel template in Subs mode when sub mode is on and the rack or sub
        /// template is a VRack template in Subs mode. AutoMatch12000 also qualifies when every
        /// bandpass is a sub type. In all other cases it returns null, which callers read as "no LR
        /// subs handling".
        /// </summary>
        static IRackTemplate VRackLRSubsTemplate(CircuitableGriddedNodeCollection gnc)
        {
            bool allSubs = IsAllSubs(gnc);
            IVRackTemplate rt = gnc.RackTemplate as IVRackTemplate;
            IVRackTemplate st = gnc.SubTemplate as IVRackTemplate;
            if (rt != null || st != null)
            {
                if (gnc.SubMode != SubwooferModes.None)
                {
                    VRack2ChannelTemplate t = new VRack2ChannelTemplate() { OutputWiringMode = VRackOutputWiringModes.Subs };
                    if (rt != null)
                    {
                        if (rt.OutputWiringMode == VRackOutputWiringModes.Subs || ( allSubs && rt.OutputWiringMode == VRackOutputWiringModes.AutoMatch12000))
                        {
                            return t;
                        }
                    }
                    if (st != null)
                    {
                        if (st.OutputWiringMode == VRackOutputWiringModes.Subs || (allSubs && st.OutputWiringMode == VRackOutputWiringModes.AutoMatch12000))
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Greedy loop that adds at most one template per pass. In each pass the remaining speaker
        /// bandpasses are matched against existing channels, the auto-selected VRack mode, the rack
        /// template and the sub template, in that priority. The chosen source's matches are then
        /// removed. The loop ends when no speaker bandpass remains or no source matches. The
        /// caller's existingBandpasses list is consumed as spare channels are used.
        /// </summary>
        public static List<IRackTemplate> GetRackTemplatesForContainerAmplification(IAmplifiableVenueItemContainer containerModel, IList<string> existingBandpasses, bool doVRack2Cardioid, bool rackTemplatesForAllSpeakers = false)
        {
            // RackTemplate must not be null; SubTemplate may be null and then contributes no
            // labels.
            List<string> rackBandpasses = containerModel.RackTemplate.BandpassLabels;
            List<string> subBandpasses = containerModel.SubTemplate != null
                                             ? containerModel.SubTemplate.BandpassLabels
                                             : new List<string>();

            bool autoMatchMode = false;

            // AutoMatch applies for a 2-channel template in AutoMatch12000 or a 4-channel template
            // in AutoMatch4x3500.
            if (containerModel.RackTemplate is VRack2ChannelTemplate && (containerModel.RackTemplate as VRack2ChannelTemplate).OutputWiringMode ==   VRackOutputWiringModes.AutoMatch12000)
            {
                autoMatchMode = true;
            }
            if (containerModel.RackTemplate is VRack4ChannelTemplate && (containerModel.RackTemplate as VRack4ChannelTemplate).OutputWiringMode == VRackOutputWiringModes.AutoMatch4x3500)
            {
                autoMatchMode = true;
            }

            List<string> speakerBandposses = GetBandpassesFromSpeakerArray(containerModel, rackTemplatesForAllSpeakers);
            List<IRackTemplate> racksNeeded = new List<IRackTemplate>();
            while (speakerBandposses.Count > 0)
            {
                // These lists are fresh on each pass because CountNumberOfMatches appends to them
                // and returns their total count.
                List<string> matchingExistingBandpasses = new List<string>();
                List<string> matchingRackBandpasses = new List<string>();
                List<string> matchingSubBandpasses = new List<string>();
                List<string> matchingVRackBandpasses = new List<string>();
                List<string> vrackBandposses = new List<string>();
                if (autoMatchMode)
                {
                    if (containerModel.RackTemplate is VRack2ChannelTemplate)
                    {
                        // The mode is chosen again on each pass from the remaining bandpasses.
                        // racksNeeded lets earlier choices win ties.
                        vrackBandposses = VRackTemplate.GetBandpasses(SelectVRack(speakerBandposses, false, racksNeeded), false);
                    }
                    if (containerModel.RackTemplate is VRack4ChannelTemplate)
                    {
                        VRackOutputWiringModes mode = GetModeForAutoAmplification(containerModel,speakerBandposses, racksNeeded);
                        vrackBandposses = VRackTemplate.GetBandpasses(mode, false);
                    }
                }
                // A null existing list counts as 0 matches.
                int numberOfMatchesWithExistingBandpasses = CountNumberOfMatches(existingBandpasses, speakerBandposses, matchingExistingBandpasses);
                int numberOfMatchesWithMatchingVRackBandpasses = 0;
                if (autoMatchMode)
                {
                    numberOfMatchesWithMatchingVRackBandpasses = CountNumberOfMatches(vrackBandposses, speakerBandposses, matchingVRackBandpasses);
                }

                int numberOfMatchesWithRackBandpasses = CountNumberOfMatches(rackBandpasses, speakerBandposses, matchingRackBandpasses);
                int numberOfMatchesWithSubBandpasses = CountNumberOfMatches(subBandpasses, speakerBandposses, matchingSubBandpasses);

                if (numberOfMatchesWithExistingBandpasses == 0 && numberOfMatchesWithRackBandpasses == 0 && numberOfMatchesWithSubBandpasses == 0 && numberOfMatchesWithMatchingVRackBandpasses ==0)
                {
                    break;
                }
                // Existing channels are used first and taken out of both lists, so a spare channel
                // cannot be used twice. No template is added for them.
                if (numberOfMatchesWithExistingBandpasses > 0)
                {
                    RemoveCompatibleMatches(speakerBandposses, matchingExistingBandpasses);
                    RemoveCompatibleMatches(existingBandpasses, matchingExistingBandpasses);
                }
                else if (numberOfMatchesWithMatchingVRackBandpasses > 0)
                {
                    if (containerModel.RackTemplate is VRack2ChannelTemplate)
                    {
                        // The concrete wiring mode is recovered from the chosen mode's label array
                        // before a new template is created.
                        VRackOutputWiringModes mode = VRack2ChannelTemplate.GetOutputWiringMode(vrackBandposses.ToArray());
                        racksNeeded.Add(new VRack2ChannelTemplate(mode));
                        RemoveCompatibleMatches(speakerBandposses, matchingVRackBandpasses);
                    }
                    else {
                    VRackOutputWiringModes mode = VRack4ChannelTemplate.GetOutputWiringMode(vrackBandposses.ToArray());
                    racksNeeded.Add(new VRack4ChannelTemplate(mode));
                    RemoveCompatibleMatches(speakerBandposses, matchingVRackBandpasses);
                    }
                }
                else if (numberOfMatchesWithRackBandpasses >= numberOfMatchesWithSubBandpasses)
                {
                    racksNeeded.Add(containerModel.RackTemplate);
                    RemoveCompatibleMatches(speakerBandposses, matchingRackBandpasses);
                }
                else
                {
                    // Reached only when the sub matches outnumber the rack matches, so the sub
                    // template has labels and is therefore not null.
                    racksNeeded.Add(containerModel.SubTemplate);
                    RemoveCompatibleMatches(speakerBandposses, matchingSubBandpasses);
                }
            }
            return racksNeeded;
        }

        /// <summary>
        /// Only a CircuitableGriddedNodeCollection yields bandpasses; any other container gives an
        /// empty list. When all speakers are requested, a non-generic array regenerates its
        /// bandpasses from each speaker model and the container's modes, and a generic array takes
        /// every circuit bandpass. Otherwise only unassociated bandpasses are taken. Each bandpass
        /// contributes one entry, so duplicates are kept and counts matter.
        /// </summary>
        private static List<string> GetBandpassesFromSpeakerArray(IAmplifiableVenueItemContainer containerModel, bool allSpeakerBandpasses)
        {
            List<string> bandpassTypes = new List<string>();
            CircuitableGriddedNodeCollection cgnc = containerModel as CircuitableGriddedNodeCollection;
            if (cgnc == null)
            {
                return bandpassTypes;
            }
            if (containerModel == null)
            {
                return bandpassTypes;
            }
            List<ICircuit> cirList = containerModel.GetCircuits();
            if (cirList == null || !cirList.Any())
            {
                return bandpassTypes;
            }
            // Distinct drops repeated circuit references, so a circuit listed twice contributes
            // its bandpasses once.
            IEnumerable<ICircuit> circuits = containerModel.GetCircuits().Distinct();
            if (allSpeakerBandpasses)
            {
                if (!(cgnc.IsGeneric))
                {
                    foreach (ICircuit circuit in circuits)
                    {
                        SpeakerCircuit t = circuit as SpeakerCircuit;
                        if (t != null)
                        {
                            List<string> n = BandpassFactory.Make(t.SpeakerModel, containerModel.SubMode, containerModel.LowFrequencyMode, containerModel.SmallboxMode, containerModel.VTX_V20Mode);
                            if (n != null && n.Count > 0)
                            {
                                foreach (string bandpass in n)
                                {
                                    // The factory strings go through the description cache and
                                    // back out as enum names. This makes them the same form as
                                    // bandpass.Type.ToString() in the other branches.
                                    BandpassChannelTypes type = _enumDescrCache.StringToEnum<BandpassChannelTypes>(bandpass);
                                    bandpassTypes.Add(type.ToString());
                                }
                            }
                        }
                    }
                }
                else { 
                    foreach (ICircuit circuit in circuits)
                    {
                        foreach (IBandpass bandpass in circuit.Bandpasses)
                        {
                            bandpassTypes.Add(bandpass.Type.ToString());
                        }
                    }
                }
            }
            else
            {
                foreach (ICircuit circuit in circuits)
                {
                    foreach (IBandpass bandpass in circuit.UnassociatedBandpasses)
                    {
                        bandpassTypes.Add(bandpass.Type.ToString());
                    }
                }
            }

            return bandpassTypes;
        }

        /// <summary>
        /// Counts unassociated omni sub bandpasses, with single and triple each counting 1. It then
        /// adds the default template once per 6 channels for a 2-channel VRack and once per 12 for
        /// any other template. Seven channels on a 2-channel VRack give 7 - 6 = 1, then -5, so two
        /// templates. Zero channels give an empty list.
        /// </summary>
        public static List<IRackTemplate> AmplifyLRSubsContainer(IHaveICircuits containerViewModel, IRackTemplate defaultTemplate)
        {
            int channelCount =
                containerViewModel.GetCircuits().Distinct().SelectMany(c => c.UnassociatedBandpasses).Count(
                    t => t.Type == BandpassChannelTypes.OmniSubwoofer || t.Type == BandpassChannelTypes.TripleOmniSubwoofers);
            List<IRackTemplate> racksNeeded = new List<IRackTemplate>();
            while (channelCount > 0)
            {
                racksNeeded.Add(defaultTemplate);
                channelCount -= defaultTemplate is VRack2ChannelTemplate ? 6 : 12;
            }
            return racksNeeded;
        }

        /// <summary>
        /// True when every bandpass is one of the four sub types, including when there are no
        /// bandpasses at all. False for a null container.
        /// </summary>
        public static bool IsAllSubs(IHaveICircuits container)
        {
            if (container == null)
            {
                return false;
            }
            return !container.GetCircuits().SelectMany(c => c.Bandpasses).Any(bp => bp.Type != BandpassChannelTypes.OmniSubwoofer && bp.Type != BandpassChannelTypes.TripleOmniSubwoofers && bp.Type != BandpassChannelTypes.Subwoofer && bp.Type != BandpassChannelTypes.TripleSubwoofers);
        }

        /// <summary>
        /// A preferred default rack wins unless it is the "&lt;Let PM decide&gt;" setting. The two
        /// VRack names map to new templates, and any other name is matched against each template's
        /// ToString. When no preference applies or the name matches nothing, the first speaker's
        /// product name decides.
        /// </summary>
        public static IRackTemplate GetDefaultRackForSpeakerArray(CircuitableGriddedNodeCollection circuitableGriddedNodeCollection)
        {
            IRackTemplate template = null;
            ISupportOptions service = ServiceLocator.Instance.GetService<ISupportOptions>();
            IPMPreferences pref = service != null ? service.Prefs as IPMPreferences : null;
            if (pref != null && pref.DefaultRack != "<Let PM decide>")
            {
                string defTemplName = pref.DefaultRack;
                if (defTemplName == "VRack12000")
                {
                    template = new VRack2ChannelTemplate();
                }
                else if (defTemplName == "VRack4x3500")
                {
                    template = new VRack4ChannelTemplate();
                }
                else
                {
                    template = RackTemplateManager.Instance.Templates.FirstOrDefault(
                    templ => templ.ToString() == defTemplName);
                }
            }
            if (template != null)
            {
                return template;
            }

            IRackTemplate defaultTemplate = new VRack4ChannelTemplate();

            // Collection itself must be non-null; only an empty one is handled here.
            if (circuitableGriddedNodeCollection == null || circuitableGriddedNodeCollection.Collection.Count <= 0)
            {
                return defaultTemplate;
            }

            IEnumerable<IVenueDevice> speakers = circuitableGriddedNodeCollection.Collection.Cast<IVenueDevice>();
            IList<IVenueDevice> speakerList = speakers as IList<IVenueDevice> ?? speakers.ToList();
            if (!speakerList.Any())
            {
                return defaultTemplate;
            }

            // Only the first speaker decides, so a mixed array is treated like its first item.
            string modelName = speakerList.ElementAt(0).ProductInfo.ProductName;

            // Only the first group yields a 2-channel rack. The second group and the default both
            // give a 4-channel rack.
            switch (modelName)
            {
                case VTX_S28_SPEAKER:
                case VTX_G28_SPEAKER:
                case VT4880A_SPEAKER:
                    defaultTemplate = new VRack2ChannelTemplate();
                    break;
                case VT4887A_SPEAKER:
                case VT4886_SPEAKER:
                case VTX_S25_SPEAKER:
                case VTX_V20_SPEAKER:
                case VTX_V25_SPEAKER:
                case VT4889_SPEAKER:
                case VT4888_SPEAKER:
                case VT4880_SPEAKER:
                case VT4881A_SPEAKER:
                case VT4882_SPEAKER:
                case VT4883_SPEAKER:
                    defaultTemplate = new VRack4ChannelTemplate();
                    break;
                default:
                    defaultTemplate = new VRack4ChannelTemplate();
                    break;
            }
            return defaultTemplate;
        }

        /// <summary>
        /// Does nothing without a collection. A null new template is replaced with the default for
        /// the array. When nothing is left unassociated, only the caller's variable is updated.
        /// Otherwise the collection's RackTemplate is set and the caller's variable is left
        /// unchanged.
        /// </summary>
        public static void AssignRackTemplate(ref IRackTemplate oldRackTemplate, IRackTemplate newRackTemplate, CircuitableGriddedNodeCollection cgnc)
        {
            if (cgnc == null)
            {
                return;
            }
            newRackTemplate = newRackTemplate ?? GetDefaultRackForSpeakerArray(cgnc);

            if (!cgnc.HasUnassociatedBandpass)
            {
                oldRackTemplate = newRackTemplate;
                return;
            }

            cgnc.RackTemplate = newRackTemplate;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Starts from AutoMatch4x3500 and keeps it when the container is not a circuitable
        /// collection or has no items. Otherwise it checks in order: all items named VT4886 gives
        /// one-way passive, all named VT4887A gives two-way, and all bandpasses triple omni subs
        /// gives 4-channel subs. Anything else is scored by SelectVRack over the 4-channel modes.
        /// </summary>
        private static VRackOutputWiringModes GetModeForAutoAmplification(IAmplifiableVenueItemContainer containerModel, List<string> unassociated, List<IRackTemplate> racksNeeded)
        {
            VRackOutputWiringModes mode = VRackOutputWiringModes.AutoMatch4x3500;

            CircuitableGriddedNodeCollection cont = containerModel as CircuitableGriddedNodeCollection;
            if (cont != null)
            {
                if (cont.Collection != null && cont.Collection.Count > 0)
                {
                    // All over no bandpasses is true, so a collection with items but no bandpasses
                    // also takes the Subs_4CH branch unless a name rule matched first.
                    bool allSubs = cont.GetCircuits().SelectMany(c => c.Bandpasses).All(t => t.Type == BandpassChannelTypes.TripleOmniSubwoofers);

                    IEnumerable<IVenueItem> speakers = cont.Collection.Cast<IVenueItem>();
                    // These tests compare item Name, not product name.
                    if (speakers.All(speaker => speaker.Name == VT4886_SPEAKER))
                    {
                        mode = VRackOutputWiringModes.OneWayPassive_4CH;
                    }
                    else if (speakers.All(speaker => speaker.Name == VT4887A_SPEAKER))
                    {
                        mode = VRackOutputWiringModes.TwoWay_4CH;
                    }
                    else if (allSubs)
                    {
                        mode = VRackOutputWiringModes.Subs_4CH;
                    }
                    else
                    {
                        mode = SelectVRack(unassociated, true, racksNeeded);
                    }
                }
            }
            return mode;
        }

        /// <summary>
        /// For each match, removes one exact copy if present, or else the first compatible entry.
        /// Only one entry is removed per match, so remaining {Sub, Sub, Mid} minus {Sub} leaves
        /// {Sub, Mid}. A match with no compatible entry removes nothing.
        /// </summary>
        static void RemoveCompatibleMatches(IList<string> remainingList, IEnumerable<string> matches)
        {
            foreach (string match in matches)
            {
                int index = remainingList.IndexOf(match);
                if (index != -1)
                {
                    remainingList.RemoveAt(index);
                }
                else
                {
                    index = 0;
                    while (index < remainingList.Count)
                    {
                        if (BandpassTypesTests.IsCompatible(remainingList[index], match))
                        {
                            remainingList.RemoveAt(index);
                            break;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// For each candidate, scans the source from its end and adds the candidate once if any
        /// source entry is compatible. The source is not changed, so several candidates can match
        /// the same entry: candidates {Sub, Sub, Mid} against source {Sub} give 2. The result is
        /// matchList.Count, so it includes anything already in the list. A null candidate list
        /// returns 0 and leaves matchList untouched.
        /// </summary>
        static int CountNumberOfMatches(IEnumerable<string> candidateList, IList<string> sourceList, IList<string> matchList)
        {
            if (candidateList == null)
            {
                return 0;
            }
            foreach (string candidate in candidateList)
            {
                for (int i = sourceList.Count - 1; i >= 0; i--)
                {
                    string type = sourceList[i];
                    if (BandpassTypesTests.IsCompatible(type, candidate))
                    {
                        matchList.Add(candidate);
                        break;
                    }
                }
            }
            return matchList.Count;
        }

        public static bool HasUnassociatedBandpasses(this IHaveICircuits container)
        {
            // True as soon as any one circuit reports an unassociated bandpass; false for no
            // circuits.
            return container.GetCircuits().Any(circuit => circuit.HasUnassociatedBandpass);
        }

        /// <summary>
        /// Returns a definition only for a generic distributed fill collection, looked up by its
        /// product name. Otherwise it returns null.
        /// </summary>
        public static IGenericSpeaker GetGenericSpeaker(this CircuitableGriddedNodeCollection gnc)
        {
            IPMNodeCollectionManager pmNCM = ServiceLocator.Instance.GetService<IPMNodeCollectionManager>();
            if (gnc.IsDistributedFill && gnc.IsGeneric)
            {
                return pmNCM.GetGenericSpeakerFromProductName(gnc.ProductName);
            }
            return null;
        }

        public static bool IsGenericSpeaker(this string modelName)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                return false;
            }
            // Looks the product up by name in the global catalogue and reports its generic flag,
            // or false when no product is returned.
            IProductInfo product = NodeCollectionManager.Instance.Products[modelName];
            return product != null && product.IsGeneric;
        }

        /// <summary>
        /// Returns the generic speaker definition from the product's device info when the item is a
        /// DistributedFill with a generic product. It returns null in every other case.
        /// </summary>
        public static IGenericSpeaker IsGenericSpeaker(this IVenueItem container)
        {
            DistributedFill speaker = container as DistributedFill;
            if (speaker != null && IsGenericSpeaker(speaker.ProductName))
            {
                IProductInfo product = NodeCollectionManager.Instance.Products[speaker.ProductName];
                return product.DeviceInfo.GenericSpeaker;
            }
            return null;
        }

        /// <summary>
        /// A speaker that is not a GenericSpeaker becomes null through the as cast. Reading its
        /// bands in the overload then throws, and that overload logs the exception and returns
        /// false.
        /// </summary>
        public static bool DoesAmpliferTypeMatchGenericSpeaker(IGenericSpeaker speaker, IRackTemplate template)
        {
            try
            {
                // True when the template uses exactly one distinct amplifier product and the
                // speaker has a preset for it. Any exception is logged and the method returns false.
                return template.ProductNames.Distinct().Count() == 1 &&
                    DoesAmpliferTypeMatchGenericSpeaker(speaker as TELTANEX.VALRIBEX.Storage.GenericSpeaker, template.ProductNames.First());
            }
            catch (Exception ex)
            {
                TeltaNexLog.Log((ushort)0, logType.ExceptionError, logCategory.Error, logPriority.Medium, DateTime.Now, "SpeakerArrayHelpers.DoesAmpliferTypeMatchGenericSpeaker", ex.ToString());
            }
            return false;
        }

        public static bool DoesAmpliferTypeMatchGenericSpeaker(TELTANEX.VALRIBEX.Storage.GenericSpeaker speaker, string productName)
        {
            try
            {
                // The two spellings of the 4x3500 HD product are treated as one, so a preset
                // stored under either key counts. Only the first band's presets are consulted.
                if (productName.Equals("I-Tech 4x3500 HD") || productName.Equals("I-Tech 4x3500HD"))
                {
                    return speaker.Bands[0].PresetFiles.ContainsKey("I-Tech 4x3500HD") || speaker.Bands[0].PresetFiles.ContainsKey("I-Tech 4x3500 HD");
                }
                return speaker.Bands[0].PresetFiles.ContainsKey(productName);
            }
            catch (Exception ex)
            {
                // Any failure, such as a speaker with no bands, is logged here and the method
                // returns false.
                TeltaNexLog.Log((ushort)0, logType.ExceptionError, logCategory.Error, logPriority.Medium, DateTime.Now, "SpeakerArrayHelpers.DoesAmpliferTypeMatchGenericSpeaker", ex.ToString());
            }
            return false;
        }

        public static bool IsThreeWayCrossover(Crossover crossover)
        {
            // Exactly these three crossover values count as three-way; every other value gives
            // false.
            switch (crossover)
            {
                case Crossover.C3WX:
                case Crossover.C3W60:
                case Crossover.C3W80:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The limit comes from the first bandpass type only: 3 for full range or omni sub, 6 for
        /// triple subs, and 4 for anything else. The circuit must have at least one bandpass
        /// because index 0 is read directly.
        /// </summary>
        public static int GetMaximumNumberOfBoxesAllowed(ICircuit circuit)
        {
            switch (circuit.Bandpasses[0].Type)
            {
                case BandpassChannelTypes.FullRange: return 3;
                case BandpassChannelTypes.OmniSubwoofer: return 3;
                case BandpassChannelTypes.TripleSubwoofers: return 6;
                default:
                    return 4;
            }
        }

        #endregion
    }
}
