/*
 * Holds a table of state-variable locations for each device class and channel, and looks those
 * locations up on live nodes. The locations cover monitor parameters, user filters and input
 * sources, and each is given as an object address plus a state-variable id. A lookup starts from a
 * venue key or a Node and goes Node → NodeChannelTable (matched by class ID and one-based channel)
 * → object through FindObjectByAddressLegacy → StateVariable wrapper. A missing device, table,
 * slot or object gives null or 0 rather than an exception. The data lives in the MonitorSVTable
 * singleton, which is built on first use, and some of its arrays are shared between tables. The
 * same data feeds LoadAmplifiers and GetStateVariableAddresses, and there are also two
 * translations between wiring-mode text, VRackOutputWiringModes and integer indexes. Fb and
 * IqnetAddr are static scratch objects that the conversion and lookup methods overwrite on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Foundation;
using Foundation.Interfaces;
using Utilities;
using Storage.RackBuilder; // Just for VRackOutputWiringModes defines.

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A class of static helpers that performs tasks of little variety.  The idea is to consolidate the amplifier
    /// monitor and filter state variables in one single place, for the device types listed in the device table.
    /// </summary>
    public class PMAmplifierSVTableBasic
    {
        /// <summary>
        /// Scratch value shared by both ConvertObjAddr overloads, which write it and read it back
        /// on every call. FillTables also reaches it through ConvertObjAddr, many times in a row.
        /// Each conversion's result must therefore be taken out before the next conversion starts,
        /// because the next call overwrites the same fields.
        /// </summary>
        private static readonly FourByte Fb = new FourByte();
        /// <summary>
        /// One address instance reused by GetMonitorParameter and GetInputSourceData. Each of those
        /// calls overwrites its node and Obj fields just before its object lookup, so afterwards it
        /// holds whatever the last call wrote. GetFilterParams, GetFilterTypeParams and
        /// GetFreqParams build a fresh IQNetAddress instead of using this one.
        /// </summary>
        private static readonly IQNetAddress IqnetAddr = new IQNetAddress();

        // Performance Mode has a VRack Value Wiring Mode (SV 35) that contains a subset of the values of
        // Wiring Mode (SV 3) of the other product lines, but ! PROBLEM !
        // some of the enums are out of order, which are needed to support rackdefs
        // from the Web App, for example 400A rackDef contains CrownDSP index 8
        // which is "1-WAY ACTIVE", but VRackOutputWiringModes contains a
        // substantial divergence here - CP3000 and PerfA have completely different
        // indecies!  Luckily there are several translation points so I'm wrapping this
        // index translation in helper functions
        public static int VRackWiringModeToCrownWiringModeIndex( 
            VRackOutputWiringModes wiringMode )
        {
            // Two separate index ranges share this one switch. The two-channel modes map to 0–12
            // and never produce 4. The _4CH modes start again at 0 and run to 13. An index alone
            // does not say which layout it belongs to, so the caller must know the device's
            // channel count. Example: TwoWay gives 5, while TwoWay_4CH gives 1.
            switch( wiringMode )
            {
                case VRackOutputWiringModes.ThreeWay:
                    return 0; // WM_3W3W
                case VRackOutputWiringModes.ThreeWayPlusSubs:
                    return 1; // WM_3WSUB
                case VRackOutputWiringModes.ThreeWayPlusTwoWay:
                    return 2; // WM_3W2W
                case VRackOutputWiringModes.Subs:
                    return 3; // WM_SUBSUB
                case VRackOutputWiringModes.TwoWay:
                    // Index 4 is skipped in the two-channel range. TwoWay takes 5, so no
                    // two-channel enum value returns 4.
                    return 5; // WM_2W2W
                case VRackOutputWiringModes.TwoWayPlusSubsTopBottom:
                    // The top/bottom and left/right variants of the two-way-plus-subs mode are not
                    // neighbours here: TopBottom returns 6 and LeftRight returns 11. The passive
                    // variants likewise return 8, 9 and 12.
                    return 6; // WM_2WSUB1 // manual says 2-WAY+SUB 1
                case VRackOutputWiringModes.OneWayPassive:
                    return 7; // WM_1WACTIVE
                case VRackOutputWiringModes.OneWayPassivePlusSubsTopBottom:
                    return 8; // WM_1WACTIVESUB1
                case VRackOutputWiringModes.OneWayPassivePlusSubsLeftRight:
                    return 9; // WM_1WACTIVESUB2
                case VRackOutputWiringModes.SubsPlusThreeWay:
                    return 10; // WM_SUB3W
                case VRackOutputWiringModes.TwoWayPlusSubsLeftRight:
                    return 11; // WM_2WSUB2
                case VRackOutputWiringModes.OneWayPassivePlusSubsMixed:
                    return 12; // WM_1WACTIVESUB3
                // odd ball special case where we don't know what the crown dsp wiring mode is
                // we know it's custom, so we set it to whatever we were given.
                case VRackOutputWiringModes.Custom12000:
                    // -1 means no fixed index, so the caller has to keep whatever index it already
                    // had. The same -1 comes back for Custom4x3500 and for any enum value not
                    // listed, so a -1 result cannot tell custom from unrecognised.
                    return -1;

                case VRackOutputWiringModes.ThreeWay_4CH:
                    // The four-channel block is its own zero-based sequence. Its values overlap
                    // those above, for example ThreeWay and ThreeWay_4CH both return 0.
                    return 0; // CP4000 modes start here
                case VRackOutputWiringModes.TwoWay_4CH:
                    return 1;
                case VRackOutputWiringModes.OneWayPassive_4CH:
                    return 2;
                case VRackOutputWiringModes.Subs_4CH:
                    return 3;
                case VRackOutputWiringModes.ThreeWayPlusSubs_4CH:
                    return 4;
                case VRackOutputWiringModes.ThreeWayPlusTwoWay_4CH:
                    return 5;
                case VRackOutputWiringModes.ThreeWayPlusOneWay_4CH:
                    return 6;
                case VRackOutputWiringModes.TwoWayPlusSubs_4CH:
                    return 7;
                case VRackOutputWiringModes.TwoWayPlusOneWay_4CH:
                    return 8;
                case VRackOutputWiringModes.OneWayPlusSubs_4CH:
                    return 9;
                case VRackOutputWiringModes.SubsPlusTwoWay_4CH:
                    return 10;
                case VRackOutputWiringModes.SubsPlusOneWay_4CH:
                    return 11;
                case VRackOutputWiringModes.SubsAdapterRequired_4CH:
                    return 12;
                case VRackOutputWiringModes.ThreeWayPlusSubsParallel_4CH:
                    return 13;
                // odd ball special case where we don't know what the crown dsp wiring mode is
                // we know it's custom, so we set it to whatever we were given.
                case VRackOutputWiringModes.Custom4x3500:
                    return -1;
            }

            // Reached for every enum value not named in either block. Callers get the same -1 as
            // for the custom modes.
            return -1;
        }

        /// <summary>
        /// WOW, PAY ATTENTION I'M ONLY USING WEB APP VENUE WIRING MODES HERE THE ACTUAL
        /// IMPLEMENTATION HAS ANOTHER CRAZY TRANSLATION!
        /// FOR EXAMPLE, a legacy file might have the wiring mode text saved as "3-WAY+2-WAY" but
        /// because of the logic that assumes the "implied subwoofer monitoring" mentioned in
        /// VenueConfig.cs, GetCrownWiringModeIndex would return 0 for MonitorState.OutputWiringMode,
        /// and thus the verify would set the output roused to 3W/3W...
        /// </summary>
        public static VRackOutputWiringModes CrownWiringModeIndexToVRackWiringMode(string crownWiringMode, int numChannels)
        {
            // The text table is chosen by channel count first, and only then is the text matched.
            // The two vocabularies overlap only on SUB and CUSTOM, which become Subs/Custom12000
            // with 2 channels and Subs_4CH/Custom4x3500 with 4. Matching is exact and
            // case-sensitive, so lower-case text or a trailing space falls to the default.
            // Example: ("3-WAY+2-WAY", 2) gives ThreeWayPlusTwoWay, which
            // VRackWiringModeToCrownWiringModeIndex turns back into 2.
            if (numChannels == 2)
            {
                switch (crownWiringMode)
                {
                    case "3-WAY+3-WAY":
                        return VRackOutputWiringModes.ThreeWay;
                    case "3-WAY+SUB":
                        return VRackOutputWiringModes.ThreeWayPlusSubs;
                    case "3-WAY+2-WAY":
                        return VRackOutputWiringModes.ThreeWayPlusTwoWay;
                    case "SUB":
                        return VRackOutputWiringModes.Subs;
                    case "2-WAY":
                        return VRackOutputWiringModes.TwoWay;
                    // The trailing digit is part of the text and selects the variant. "2-WAY+SUB
                    // 1" is TopBottom and "2-WAY+SUB 2" is LeftRight, and the passive names follow
                    // the same pattern with 3 meaning Mixed.
                    case "2-WAY+SUB 1":
                        return VRackOutputWiringModes.TwoWayPlusSubsTopBottom;
                    case "PASSIVE (1-WAY)":
                        return VRackOutputWiringModes.OneWayPassive;
                    case "PASSIVE+SUB 1":
                        return VRackOutputWiringModes.OneWayPassivePlusSubsTopBottom;
                    case "PASSIVE+SUB 2":
                        return VRackOutputWiringModes.OneWayPassivePlusSubsLeftRight;
                    case "SUB+3-WAY":
                        return VRackOutputWiringModes.SubsPlusThreeWay;
                    case "2-WAY+SUB 2":
                        return VRackOutputWiringModes.TwoWayPlusSubsLeftRight;
                    case "PASSIVE+SUB 3":
                        return VRackOutputWiringModes.OneWayPassivePlusSubsMixed;
                    case "CUSTOM":
                        return VRackOutputWiringModes.Custom12000;
                    // Unrecognised two-channel text becomes ThreeWayPlusSubs without any TelnetLog
                    // report, unlike the four-channel branch. A null string also lands here,
                    // because a switch on a null string matches none of these cases. So a caller
                    // cannot tell a real ThreeWayPlusSubs from bad input.
                    default:
                        return VRackOutputWiringModes.ThreeWayPlusSubs;
                }
            }
            else if( numChannels == 4 )
            {
                switch( crownWiringMode )
                {
                    // The four-channel names are a separate abbreviated vocabulary. Four-channel
                    // text passed with numChannels 2 therefore takes the two-channel default,
                    // except SUB and CUSTOM, which exist in both lists.
                    case "3W":
                        return VRackOutputWiringModes.ThreeWay_4CH;
                    case "2W":
                        return VRackOutputWiringModes.TwoWay_4CH;
                    case "1W":
                        return VRackOutputWiringModes.OneWayPassive_4CH;
                    case "SUB":
                        return VRackOutputWiringModes.Subs_4CH;
                    case "3W+SUB":
                        return VRackOutputWiringModes.ThreeWayPlusSubs_4CH;
                    case "3W+2W":
                        return VRackOutputWiringModes.ThreeWayPlusTwoWay_4CH;
                    case "3W+1W":
                        return VRackOutputWiringModes.ThreeWayPlusOneWay_4CH;
                    case "2W+SUB":
                        return VRackOutputWiringModes.TwoWayPlusSubs_4CH;
                    case "2W+1W":
                        return VRackOutputWiringModes.TwoWayPlusOneWay_4CH;
                    case "1W+SUB":
                        return VRackOutputWiringModes.OneWayPlusSubs_4CH;
                    case "SUB+2W":
                        return VRackOutputWiringModes.SubsPlusTwoWay_4CH;
                    case "SUB+1W":
                        return VRackOutputWiringModes.SubsPlusOneWay_4CH;
                    case "SUB2":
                        return VRackOutputWiringModes.SubsAdapterRequired_4CH;
                    case "3W+SUBP":
                        return VRackOutputWiringModes.ThreeWayPlusSubsParallel_4CH;
                    case "CUSTOM":
                        return VRackOutputWiringModes.Custom4x3500;
                    default:
                        // Unknown four-channel text is reported and then mapped to ThreeWay_4CH.
                        // VRackWiringModeToCrownWiringModeIndex turns that into index 0.
                        TelnetLog.Fail( "CrownWiringModeIndexToVRackWiringMode() illegal mode" );
                        return VRackOutputWiringModes.ThreeWay_4CH;
                }
            }
            else
            {
                // Any other channel count is reported and answered with the two-channel default
                // ThreeWayPlusSubs. That includes 0, 1 and 3, and the three-channel classes in
                // DeviceInfo would land here if their count were passed.
                TelnetLog.Fail( "CrownWiringModeIndexToVRackWiringMode() illegal channel count" );
                return VRackOutputWiringModes.ThreeWayPlusSubs;
            }

        }

        /// <summary>
        /// Converts from formatting a address in string-typical 3 byte values into a single uint.
        /// </summary>
        /// <param name="value">The address, in N.M.O or NULL form.</param>
        /// <returns>An address.</returns>
        public static uint ConvertObjAddr(string value)
        {
            // Turns dotted text such as "5.12.1" into the uint form stored in
            // MonitorSVTriple.ObjectAddress and InputSourceDataInternal.ObjAddr. The word NULL
            // instead yields uint.MaxValue, the sentinel that GetMonitorParameter and
            // GetStateVariableAddresses skip.
            uint addr;

            // Only the exact upper-case word is the sentinel. The comparison is ordinal, so "null"
            // or "Null" goes on to the parse branch and Byte.Parse throws a FormatException there.
            // A null argument fails the comparison and then throws on Split.
            if (value == "NULL")
            {
                addr = uint.MaxValue;
            }
            else
            {
                // Because Fb is shared by every conversion, uval is reset before this call writes
                // b2, b1 and b0 and reads uval back.
                Fb.uval = 0;
                // HACK: ObjectID#ToString() is broken.
                string[] bytes = value.Split( '.' );

                Fb.b2 = Byte.Parse( bytes[0] );
                Fb.b1 = Byte.Parse( bytes[1] );
                Fb.b0 = Byte.Parse( bytes[2] );

                addr = Fb.uval;
            }

            return addr;
        }

        /// <summary>
        /// Converts from a packed address to a human-readable chunk of bytes.
        /// </summary>
        /// <param name="addr">The address, like from an ObjectID.</param>
        /// <returns>The address in N.M.O form.</returns>
        public static string ConvertObjAddr(uint addr)
        {
            // The reverse of the string overload: the value is written into Fb, and only b2, b1
            // and b0 are printed, first to last. The sentinel uint.MaxValue is not turned back
            // into NULL; it is formatted like any other number.
            Fb.uval = addr;

            // We need some object IDs in string form. We're using the
            // index in raw dot notation to format them.
            string str = String.Format( "{0}.{1}.{2}", Fb.b2, Fb.b1, Fb.b0 );

            return str;
        }

        /// <summary>
        /// Gets the count of defined filters.
        /// </summary>
        /// <param name="deviceKey">The amplifier.</param>
        /// <param name="channelNumber">The amplifier channel.</param>
        /// <returns>A count.</returns>
        public static int GetFilterParamsCount(IVenueElementKey deviceKey, int channelNumber)
        {
            // A key that resolves to no Node gives a null device here, and that counts as a
            // device with no filters.
            Node device = NodeCollectionManager.Instance.GetNodeByKey(deviceKey) as Node;

            if( null == device )
            {
                return 0;
            }

            // Both overloads share one count path once the key has resolved, so a key and its Node
            // always give the same answer.
            return GetFilterParamsCount(device, channelNumber);
        }

        public static int GetFilterParamsCount(Node device, int channelNumber)
        {
            // Counts come from the static table, not from the live device: 16 for every channel of
            // classes 76 and 140, 20 for every channel of classes 151–156, 16 for class 227
            // channel 1, and 0 for class 227 channel 2, whose Filters is null. A class or channel
            // number that has no table also gives 0. The device must not be null, because
            // LookupTable reads its ClassID.
            NodeChannelTable table = LookupTable(device, channelNumber);

            if (table != null && table.Filters != null)
            {
                // Filters and FilterObjects are parallel arrays indexed by filter number.
                // FillTables gives them equal lengths in every table (16 or 20), and
                // GetFilterParams depends on this because it indexes both with the same number.
                TelnetLog.Assert( table.Filters.Count() == table.FilterObjects.Count() );
                return table.Filters.Count();
            }

            return 0;
        }

        /// <summary>
        /// Fetches the a filter's parameter group of SV wrappers.
        /// </summary>
        /// <param name="deviceKey">The amplifier.</param>
        /// <param name="channelNumber">The amplifier channel.</param>
        /// <param name="filterNumber">The index of the filter.</param>
        /// <returns>A parameter group.  If the filter doesn't exist, null is returned.</returns>
        public static FilterParams GetFilterParams(IVenueElementKey deviceKey, int channelNumber, int filterNumber)
        {
            // Keys that do not resolve, and keys for elements that are not Node, give null before
            // any table is consulted.
            Node device = NodeCollectionManager.Instance.GetNodeByKey(deviceKey) as Node;

            if( null == device )
            {
                return null;
            }

            return GetFilterParams(device, channelNumber, filterNumber);
        }

        public static FilterParams GetFilterParams(Node device, int channelNumber, int filterNumber)
        {
            // Resolution runs table → object address → live object → six wrappers. filterNumber is
            // zero-based and is not range-checked. A value outside 0 to GetFilterParamsCount − 1
            // throws IndexOutOfRangeException from FilterObjects instead of returning null, so
            // callers should loop over the count.
            NodeChannelTable table = LookupTable(device, channelNumber);

            // A null Filters marks a channel without user filters, which is class 227 channel 2.
            // FillTables sets FilterObjects to null in exactly the same tables, so testing Filters
            // alone covers both arrays.
            if (table == null || table.Filters == null)
            {
                return null;
            }

            // Worked example for class 76 channel 1, filter 3: FilterObjects[3] is the address of
            // 9.35.1 and Filters[3] holds ids 18–23, so Enable is SV 18 and Type is SV 23 of that
            // object. For classes 151–156, filter 12 resolves to 8.29.0 with ids 12–17, because
            // filters 10–19 sit on the second object and their ids restart at 0.
            uint fObj = table.FilterObjects[filterNumber];

            // The address is built fresh from the device's node address and the table's object
            // address, not taken from the shared IqnetAddr. The false argument is passed to
            // FindObjectByAddressLegacy unchanged, as in every lookup in this class.
            Object filter = device.FindObjectByAddressLegacy( new IQNetAddress( device.Address, fObj ), false );
            TelnetLog.Assert( filter != null );

            // The object can be absent from a given device's object tree. After the assertion the
            // method still checks and returns null in that case, so a caller sees the same null as
            // for a channel with no filters.
            if (filter == null)
            {
                return null;
            }

            FilterSextuple sextuple = table.Filters[filterNumber];

            // All six ids are read from the one filter object. Any sextuple must therefore name
            // ids that all live on the object its FilterObjects entry gives; a sextuple spanning
            // two objects cannot be expressed here.
            FilterParams fps = new FilterParams
            {
                Enable = filter.StateVariables[sextuple.Enable],
                Frequency = filter.StateVariables[sextuple.Frequency],
                Q = filter.StateVariables[sextuple.Q],
                Slope = filter.StateVariables[sextuple.Slope],
                Gain = filter.StateVariables[sextuple.Gain],
                Type = filter.StateVariables[sextuple.Type],
            };

            return fps;
        }

        public static StateVariable[,] GetFilterTypeParams(Node device)
        {
            // Builds a grid of Type wrappers with one row per channel and six columns, one for
            // each of the first six filters. Row i is channel i + 1 and column j is filter j. The
            // row count comes from LookupChanelCount, so an unknown class gets an empty 0-by-6
            // array rather than null.
            int numLaccaChannels = LookupChanelCount(device.ClassID);
            StateVariable[,] type = new StateVariable[numLaccaChannels, 6];

            for (int i = 0; i < numLaccaChannels; ++i)
            {
                // LookupTable takes one-based channel numbers, hence i + 1. If any channel lacks a
                // table or filters, the whole result is null and any rows already filled are
                // dropped. For class 227 this happens on channel 2, so the method returns null for
                // that class.
                NodeChannelTable table = LookupTable(device, i + 1);

                if (table == null || table.Filters == null)
                {
                    return null;
                }

                // All filter types on the LAC/LAC-P are in the same object (9.XX.X so why they put the sextuple object look up
                // here I don't know...but having to duplicate work)
                for (ushort j = 0; j < 6; ++j)
                {               
                    // Six ids per filter matches the layout of every Filters array in FillTables,
                    // where filter j uses ids 6j to 6j + 5 counted from the start of its object.
                    const int NUM_SVS_PER_FILTER = 6;
                    // Only the first six filter objects are read. Every table that has filters
                    // holds at least 16, so j up to 5 stays in range. For classes 151–156 these
                    // six entries all point at the first of the two filter objects.
                    uint fObj = table.FilterObjects[j];

                    Object filter = device.FindObjectByAddressLegacy(new IQNetAddress(device.Address, fObj), false);
                    TelnetLog.Assert(filter != null);

                    if (filter == null)
                    {
                        return null;
                    }

                    // This seems to be by convention - we could do this with a sextuple probably but I don't know what it is for other devices 
                    // like CP..
                    ushort typeIndex = (ushort)((j * NUM_SVS_PER_FILTER) + 5);

                    type[i, j] = filter.StateVariables[typeIndex];
                }
            }

            return type;
        }

        public static StateVariable[] GetLACP1FreqParams(Node device)
        {
            // For each channel this reads state variable 1 of the channel's first filter object.
            // In every sextuple array in FillTables, id 1 is the Frequency of filter 0.
            return GetFreqParams(device, 1);
        }

        public static StateVariable[] GetHFThrowDCFreqParams(Node device)
        {
            // The same walk with id 31. In the sextuple arrays that is the Frequency of filter 5
            // (ids 30–35). In every table FilterObjects[5] is the same object as FilterObjects[0],
            // so reading it through the first object reaches the right filter.
            return GetFreqParams(device, 31);
        }

        private static StateVariable[] GetFreqParams(Node device, int frequencySVID)
        {
            // Returns one wrapper per channel in channel order, always taken from FilterObjects[0]
            // with the given id used as is. No per-filter offset is added, so the id alone picks
            // both the filter and the field. An unknown class gives an empty array. A channel
            // without filters, or a device missing the object, makes the whole result null, so
            // class 227 always gets null.
            int numChannels = LookupChanelCount(device.ClassID);
            StateVariable[] freqs = new StateVariable[numChannels];

            for (int i = 0; i < numChannels; ++i)
            {
                NodeChannelTable table = LookupTable(device, i + 1);

                if (table == null || table.Filters == null)
                {
                    return null;
                }

                uint fObj = table.FilterObjects[0]; // Frequency is first SV in 0th filter 
                Object filter = device.FindObjectByAddressLegacy(new IQNetAddress(device.Address, fObj), false);
                TelnetLog.Assert(filter != null);

                if (filter == null)
                {
                    return null;
                }

                // The two callers pass 1 and 31, well inside the ushort range used to index
                // StateVariables.
                ushort frequencyIndex = (ushort)frequencySVID;
                freqs[i] = filter.StateVariables[frequencyIndex];
            }

            return freqs;
        }

        /// <summary>
        /// Fetches the a monitor's state variable given the channel and monitor type.
        /// </summary>
        /// <param name="nodeKey">The amplifier.</param>
        /// <param name="channelNumber">The amplifier channel.</param>
        /// <param name="type">The monitor's type.</param>
        /// <returns>A SV wrapper.</returns>
        public static StateVariable GetMonitorParameter(IVenueElementKey nodeKey, int channelNumber,
            PMMonitorParameterType type)
        {
            // The key resolves the same way as in the filter lookups. A missing element, or one
            // that is not a Node, gives null.
            Node device = NodeCollectionManager.Instance.GetNodeByKey(nodeKey) as Node;

            if( null == device )
            {
                return null;
            }

            return GetMonitorParameter( device, channelNumber, type );
        }

        public static StateVariable GetMonitorParameter(Node device, int channelNumber,
            PMMonitorParameterType type)
        {
            // Four different situations return null: there is no table for the class and channel,
            // the parameter type was never assigned for that table, the slot holds the
            // NULL/UInt16.MaxValue sentinel, or the device lacks the object. The result alone
            // cannot tell "not supported for this channel" from "not found on this device". The
            // type's integer value indexes a 39-slot array, so a value of 39 or more throws
            // IndexOutOfRangeException.
            NodeChannelTable table = LookupTable(device, channelNumber);

            if (table == null)
            {
                return null;
            }

            // Retrieve 'mad data on the monitor in that table.
            MonitorSVTriple triple = table.Triples[(int)type];

            // Slots that FillTables never assigns stay null. Examples are the VRack types on every
            // channel except channel 1 of classes 76 and 140, the limiter and priority types on
            // classes 151–156, and AESStatus on class 227.
            if (triple == null)
            {
                return null;
            }

            // Either half of the sentinel is enough to treat the entry as absent. FillTables
            // always sets the two halves together, pairing NULL with UInt16.MaxValue.
            if (triple.ObjectAddress == UInt32.MaxValue ||
                triple.SVID == UInt16.MaxValue)
            {
                return null;
            }

            // The shared IqnetAddr is rewritten here and consumed by the lookup right after. Its
            // contents only mean something between these lines.
            IqnetAddr.node = device.Address;
            IqnetAddr.Obj = triple.ObjectAddress;
            Object obj = device.FindObjectByAddressLegacy( IqnetAddr, false );

            TelnetLog.Assert( obj != null );

            if( obj == null )
            {
                return null;
            }

            // Example: OutputMute on class 76 channel 2 reads SV 2 of 19.21.2, and on channel 1 it
            // reads SV 2 of 19.21.1. On class 156, InputMeter reads SV 7 of 4.8.0 for all three
            // channels, so every channel gets the same wrapper. Classes 155, 151, 152 and 153 give
            // the same ids, because they share class 156's triple arrays.
            StateVariable sv = obj.StateVariables[triple.SVID];
            return sv;
        }

        public static InputSourceData GetInputSourceData(IVenueElementKey deviceKey, int channelNumber )
        {
            // Pairs each input-source state variable of one channel with its display label,
            // keeping the order of the table. Unlike the other lookups it has no Node overload, so
            // the key is resolved here directly.
            Node device = NodeCollectionManager.Instance.GetNodeByKey(deviceKey) as Node;

            if( null == device )
            {
                return null;
            }

            NodeChannelTable table = LookupTable( device, channelNumber );

            // Check for SPA/CP input pair to allow routing.
            if( table == null || table.InputSources == null )
            {
                // Class 227 has InputSources null on both channels, so it always gets null here,
                // as does any class or channel that has no table.
                return null;
            }

            // For classes 151–156 every channel shares one InputSourceDataInternal on 4.8.0.
            // Channels 1–3 of a device therefore get wrappers for the same three state variables.
            InputSourceDataInternal internalData = table.InputSources;

            // The same shared-address pattern as GetMonitorParameter: IqnetAddr is overwritten and
            // used at once.
            IqnetAddr.node = device.Address;
            IqnetAddr.Obj = internalData.ObjAddr;
            Object obj = device.FindObjectByAddressLegacy( IqnetAddr, false );
            TelnetLog.Assert( obj != null );

            if( obj == null )
            {
                return null;
            }

            InputSourceData data = new InputSourceData();

            // The result array has one entry per table pair, which is three in every table that
            // has input sources. Each key is replaced by its wrapper from the one object, and
            // labels are copied as they are. Example for class 76 channel 1: object 5.12.1, with
            // SV 19 labelled High Priority, 18 Medium Priority and 17 Low Priority, in that order.
            int count = internalData.Pairs.Length;
            data.Pairs = new KeyValuePair<StateVariable, string>[count];

            for( int i = 0; i < count; ++i )
            {
                KeyValuePair<ushort, string> pair = internalData.Pairs[i];
                data.Pairs[i] = new KeyValuePair<StateVariable, string>( obj.StateVariables[pair.Key], pair.Value );
            }

            return data;
        }

        private static NodeChannelTable LookupTable(Node device, int channelNumber)
        {
            // A linear search over all 26 tables in which the first table with both the class ID
            // and the one-based channel number wins, and no match gives null. Channel 0, or a
            // number above the class's channel count, finds nothing. A duplicate (class, channel)
            // pair would hide every copy after the first, so FillTables gives each pair exactly
            // one slot. The first call here also triggers construction of MonitorSVTable.
            NodeChannelTable[] tables = MonitorSVTable.Instance.NodeChannelTables;
            ushort deviceClassID = device.ClassID;

            NodeChannelTable table =
                tables.FirstOrDefault( t => t.NodeClassID == deviceClassID &&
                                            t.ChannelNum == channelNumber );

            return table;
        }

        // This is really just useful for the Lac - if this method is eventually shared by PM4000 family 
        // (e.g. add the PM4000A table data), then we could actually get the channel counts from the table instead of hard coding them
        public static int LookupChanelCount(ushort nodeClassID)
        {
            // The count comes from DeviceInfo, not from the tables: 2 for class 76, 4 for class
            // 140, 3 for classes 151–156 and 2 for class 227. Any other class gives 0, which makes
            // GetFilterTypeParams and GetFreqParams return empty arrays.
            foreach (DeviceClassInfo info in MonitorSVTable.Instance.DeviceInfo)
            {
                if (info.ClassID == nodeClassID)
                {
                    return info.ChannelCount;
                }
            }

            return 0;
        }

        /// <summary>
        /// Hands the host the product of each amplifier in the device table, made as a Crown node
        /// by the program's own node factory: a rack device of the Crown group with the table's
        /// channel count. The four-channel amplifier's product name has "HD" spaced off, as rack
        /// templates and presets look it up ("I-Tech 4x3500 HD").
        /// </summary>
        public static void LoadAmplifiers(IProductHost host)
        {
            // Only DeviceInfo entries that have a ClassName are registered, which in FillTables
            // means classes 76 and 140. The three-channel entries and class 227 have none and are
            // skipped. Products reach the host in DeviceInfo order, one AddProduct call each.
            foreach (DeviceClassInfo info in MonitorSVTable.Instance.DeviceInfo.Where(i => i.ClassName != null))
            {
                // Replace leaves names that lack the substring unchanged, so only the class 140
                // name gains the space. ClassID and ClassName pass through as they are, and the
                // assembly class name and module path both come from the CrownNode type.
                var product = new ProductInfo(info.ProductName.Replace("4x3500HD", "4x3500 HD"), info.ClassID, info.ClassName)
                {
                    GroupName = "Crown",
                    AssemblyClassName = typeof(CrownNode).FullName,
                    DllFileName = typeof(CrownNode).Module.FullyQualifiedName
                };
                // The model element uses the unaltered ProductName, so for class 140 the model
                // keeps the unspaced form while the product name has the space. numberOfChannels
                // repeats the DeviceInfo count (2 or 4), and tourmanager is added as an empty
                // element.
                product.DeviceInfo.FromXml(new XElement("deviceInfo",
                    new XElement("brand", "Crown"),
                    new XElement("model", info.ProductName),
                    new XElement("category", DeviceCategory.Amplifier),
                    new XElement("PMGroup", "CROWN"),
                    new XElement("numberOfChannels", info.ChannelCount),
                    new XElement("containerType", DeviceContainerType.Rack),
                    new XElement("tourmanager")));
                host.AddProduct(product);
            }
        }

        /// <summary>
        /// The state variables (object address, SV id) the tables name for the amplifier class:
        /// its monitor parameters, filters and input sources.
        /// </summary>
        public static IEnumerable<KeyValuePair<uint, ushort>> GetStateVariableAddresses(ushort nodeClassID)
        {
            // A lazy iterator: nothing is read until the caller enumerates, and every enumeration
            // walks the tables again. For each channel table of the class it yields the monitor
            // triples first, then six pairs per filter on that filter's object, then the
            // input-source pairs. Results are not deduplicated. Class 76 channel 1 yields 39 + 96
            // + 3 = 138 pairs, and SV 13 of 5.12.1 appears twice because two parameter types name
            // it. An unknown class yields nothing.
            foreach (NodeChannelTable table in MonitorSVTable.Instance.NodeChannelTables.Where(t => t != null && t.NodeClassID == nodeClassID))
            {
                // Triples is walked in slot order, which is the enum's integer order, not the
                // order FillTables assigned them. Unassigned slots and sentinel entries are
                // skipped.
                foreach (MonitorSVTriple triple in table.Triples.Where(t => t != null && t.ObjectAddress != UInt32.MaxValue && t.SVID != UInt16.MaxValue))
                {
                    yield return new KeyValuePair<uint, ushort>(triple.ObjectAddress, triple.SVID);
                }
                // The Filters null check sits in the loop condition, so channels without filters
                // skip this stage. FilterObjects[i] supplies the object for filter i, the same
                // pairing GetFilterParams uses.
                for (int i = 0; table.Filters != null && i < table.Filters.Length; i++)
                {
                    FilterSextuple f = table.Filters[i];
                    // Ids come out in the order Enable, Frequency, Q, Slope, Gain, Type, so each
                    // filter contributes six consecutive pairs on one object.
                    foreach (ushort id in new[] { f.Enable, f.Frequency, f.Q, f.Slope, f.Gain, f.Type })
                    {
                        yield return new KeyValuePair<uint, ushort>(table.FilterObjects[i], id);
                    }
                }
                if (table.InputSources != null)
                {
                    // Tables that share one InputSourceDataInternal yield the same pairs once per
                    // channel. The three channels of a class 156 device each repeat the three
                    // 4.8.0 pairs.
                    foreach (KeyValuePair<ushort, string> pair in table.InputSources.Pairs)
                    {
                        yield return new KeyValuePair<uint, ushort>(table.InputSources.ObjAddr, pair.Key);
                    }
                }
            }
        }

        #region MAD DATA

        /// <summary>
        /// Represents a triple (3-part key) to crack open the device's channel number and valid
        /// monitor kind.
        /// </summary>
        private class MonitorSVTriple
        {
            /// <summary>
            /// Text addresses go through ConvertObjAddr, so NULL becomes uint.MaxValue. FillTables
            /// pairs it with UInt16.MaxValue so that both halves of the sentinel agree. Malformed
            /// text throws here, which can only happen while MonitorSVTable is first built.
            /// </summary>
            public MonitorSVTriple(PMMonitorParameterType type,
                string objAddrTriple, ushort svid)
            {
                Type = type;
                ObjectAddress = ConvertObjAddr( objAddrTriple );
                SVID = svid;
            }

            /// <summary>
            /// Takes an address that is already packed. FillTables uses it only for the VRack
            /// entries, which it gives as hexadecimal numbers instead of dotted text.
            /// </summary>
            public MonitorSVTriple(PMMonitorParameterType type,
                uint objAddr, ushort svid)
            {
                Type = type;
                ObjectAddress = objAddr;
                SVID = svid;
            }

            /// <summary>
            /// The parameter type is also this triple's slot in NodeChannelTable.Triples. Lookups
            /// go by that slot, and Type can only be read inside this class.
            /// </summary>
            public PMMonitorParameterType Type { private get; set; }
            /// <summary>
            /// uint.MaxValue here means no object, as produced by ConvertObjAddr for NULL.
            /// </summary>
            public uint ObjectAddress { get; set; }
            /// <summary>
            /// UInt16.MaxValue here means no state variable. GetMonitorParameter and
            /// GetStateVariableAddresses test it alongside ObjectAddress.
            /// </summary>
            public ushort SVID { get; set; }
        }

        /// <summary>
        /// Represents the set of state variable ids of the variables that comprise the
        /// complete set of parameters for a PEQ filter.
        /// </summary>
        private class FilterSextuple
        {
            /// <summary>
            /// Ids of the six state variables of one filter, all on the object named by the
            /// parallel FilterObjects entry. In every table here they are six consecutive ids
            /// starting at a multiple of 6.
            /// </summary>
            public ushort Enable { get; private set; } // On/off
            public ushort Frequency { get; private set; } // Hertz
            public ushort Q { get; private set; }
            public ushort Slope { get; private set; } // dB/octave
            public ushort Gain { get; private set; } // dB
            public ushort Type { get; private set; } // LACP -> LAC only

            /// <summary>
            /// Arguments are positional in the order Enable, Frequency, Q, Slope, Gain, Type.
            /// Swapping two would silently swap the wrappers GetFilterParams returns and the order
            /// GetStateVariableAddresses yields.
            /// </summary>
            public FilterSextuple(ushort enable, ushort freq, ushort q, ushort slope, ushort gain, ushort type)
            {
                Enable = enable;
                Frequency = freq;
                Gain = gain;
                Q = q;
                Slope = slope;
                Type = type;
            }
        }

        /// <summary>
        /// Result type of GetFilterParams. It holds the six wrappers of one filter, all taken from
        /// the same filter object by the sextuple's ids.
        /// </summary>
        public class FilterParams
        {
            // ON/OFF
            public StateVariable Enable { get; set; }
            // Hertz
            public StateVariable Frequency { get; set; }
            public StateVariable Q { get; set; }
            // dB/Octave
            public StateVariable Slope { get; set; }
            // dB
            public StateVariable Gain { get; set; }

            public StateVariable Type { get; set; }
        }
        
        /// <summary>
        /// Table form of a channel's input sources: one object address plus (state-variable id,
        /// label) pairs. GetInputSourceData turns it into InputSourceData, and one instance can be
        /// shared by several tables.
        /// </summary>
        private class InputSourceDataInternal
        {
            public uint ObjAddr { get; set; }
            /// <summary>
            /// The order of the pairs is kept by both GetInputSourceData and
            /// GetStateVariableAddresses, so callers can rely on the first pair being the first
            /// listed here.
            /// </summary>
            public KeyValuePair<ushort, string>[] Pairs { get; set; }
        }

        /// <summary>
        /// Resolved form returned by GetInputSourceData. Each pair holds the wrapper in place of
        /// the id, with the same label and position.
        /// </summary>
        public class InputSourceData
        {
            public KeyValuePair<StateVariable, string>[] Pairs { get; set; }
        }

        /// <summary>
        /// Organizes state variable data for filters in a certain set of channels
        /// on various device types.
        /// </summary>
        private class NodeChannelTable
        {
            /// <summary>
            /// There is one table per (class ID, one-based channel) pair. LookupTable matches on
            /// those two values, so they are fixed at construction and cannot be changed from
            /// outside.
            /// </summary>
            public NodeChannelTable(ushort nodeClassId, ushort channelNum)
            {
                NodeClassID = nodeClassId;
                ChannelNum = channelNum;
                // There are 39 slots, one per parameter type by integer value, and FillTables
                // fills all 39 for class 76 channel 1. Slots it leaves alone stay null. For
                // classes 155, 151, 152 and 153 this array is later replaced by a class 156 array
                // and then shared.
                Triples = new MonitorSVTriple[39];
            }

            public ushort NodeClassID { get; private set; }
            public ushort ChannelNum { get; private set; }
            /// <summary>
            /// The setter is public so that FillTables can point several tables at one array. A
            /// write through any of those tables shows in all of them.
            /// </summary>
            public MonitorSVTriple[] Triples { get; set; }

            /// <summary>
            /// Parallel to Filters: FilterObjects[i] is the object whose state variables Filters[i]
            /// names. The same address repeats for every filter that lives on one object.
            /// </summary>
            public uint[] FilterObjects { get; set; }
            public FilterSextuple[] Filters { get; set; }

            /// <summary>
            /// Null when the channel has no input sources to route. GetInputSourceData then returns
            /// null.
            /// </summary>
            public InputSourceDataInternal InputSources { get; set; }
        }

        /// <summary>
        /// Contains an overview of the channel configuration for a device by ID.
        /// </summary>
        private class DeviceClassInfo
        {
            /// <summary>
            /// These counts size NodeChannelTables and drive LookupChanelCount. Each count must
            /// equal the number of tables FillTables creates for that class. ClassName defaults to
            /// null, which keeps an entry out of LoadAmplifiers.
            /// </summary>
            public DeviceClassInfo(ushort id, string name, int chCount, string className = null)
            {
                ClassID = id;
                ProductName = name;
                ChannelCount = chCount;
                ClassName = className;
            }

            public ushort ClassID { get; set; }
            public string ProductName { get; set; }
            public int ChannelCount { get; private set; }

            /// <summary>
            /// The node class of the amplifiers, which the program makes itself (see
            /// LoadAmplifiers); null for the powered speakers.
            /// </summary>
            public string ClassName { get; private set; }
        }

        /// <summary>
        /// A container for all the monitor state variables.
        /// </summary>
        private class MonitorSVTable
        {
            /// <summary>
            /// Backing field for the singleton, which is built lazily. Once it is set, every later
            /// Instance access returns the same tables for the life of the process.
            /// </summary>
            private static MonitorSVTable _instance;

            /// <summary>
            /// Device level information.
            /// </summary>
            public DeviceClassInfo[] DeviceInfo { get; private set; }

            /// <summary>
            /// Channel specific data, tied to various device product types.
            /// </summary>
            public NodeChannelTable[] NodeChannelTables { get; private set; }

            /// <summary>
            /// The constructor is private, so Instance is the only way in. The constructor fills
            /// every table before returning, so no caller ever sees a partly built table set
            /// through Instance.
            /// </summary>
            private MonitorSVTable()
            {
                FillTables();
            }

            /// <summary>
            /// Retrieves the singleton instance.
            /// </summary>
            public static MonitorSVTable Instance
            {
                get
                {
                    // The singleton is built on the first access, which is the first call to any
                    // lookup, LoadAmplifiers or GetStateVariableAddresses. If FillTables throws,
                    // _instance stays null and the next access tries to build it again.
                    return _instance ?? (_instance = new MonitorSVTable());
                }
            }

            /// <summary>
            /// Populates various lists with state variable required ids, verbatim from the
            /// device documentation.
            /// </summary>
            private void FillTables()
            {
                //
                // Table of devices supported here.
                //
                DeviceInfo = new DeviceClassInfo[]
                {
                    new DeviceClassInfo(  76, "I-Tech HD Series", 2, "Crown I-Tech HD" ),
                    new DeviceClassInfo( 140, "I-Tech 4x3500HD", 4, "Crown ITHD4" ),
                    new DeviceClassInfo( 156, "VT4889ADP-DA", 3 ),
                    new DeviceClassInfo( 155, "VT4888DP-DA", 3 ),
                    new DeviceClassInfo( 154, "VT4887ADP-DA", 3 ),
                    new DeviceClassInfo( 151, "VT4880ADP-DA", 3 ),
                    new DeviceClassInfo( 152, "VT4881ADP-DA", 3 ),
                    new DeviceClassInfo( 153, "VT4882DP-DA", 3 ),
                    new DeviceClassInfo( 227, "SRX812P", 2 ),
                };

                // The table count is the sum of channel counts, 2 + 4 + 3×6 + 2 = 26, so the
                // indices run 0–25. Slots are assigned by hand: 0–1 class 76, 2–5 class 140, 6–8
                // class 156, 9–11 class 155, 12–14 class 154, 15–17 class 151, 18–20 class 152,
                // 21–23 class 153 and 24–25 class 227. A new DeviceInfo entry grows the array, so
                // its tables must fill the new indices. An empty slot makes LookupTable throw once
                // its search reaches it, because the predicate reads NodeClassID of every entry.
                int numChannels = DeviceInfo.Sum( dci => dci.ChannelCount );
                NodeChannelTables = new NodeChannelTable[numChannels];

                //
                // CH 1 : I-Tech HD
                //
                NodeChannelTables[0] = new NodeChannelTable( 76, 1 );
                // Each assignment stores the triple in the slot given by its own parameter type.
                // The type appears twice on every such line, and the two must match, or the slot
                // and the stored Type disagree.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "5.12.1", 14 );
                // InputMeter here and InputRMSLevelMeter further down both name SV 13 of 5.12.1,
                // so both types return the same wrapper.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "5.12.1", 13 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "20.22.1", 5 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.21.1", 7 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.25.1", 4 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.25.1", 6 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "20.22.1", 4 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "14.15.1", 5 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.22.1", 3 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.22.1", 2 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "19.21.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.21.1", 2 );
                // AC is given only on channel 1 of this class, on object 26.23.0. Channel 2 stores
                // the sentinel, so GetMonitorParameter returns null for AC there.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "26.23.0", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.21.1", 15 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "5.12.1", 12 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "5.12.1", 13 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "19.21.1", 7 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.17.1", 1 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "8.20.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "8.20.1", 1 );
                // InputAttenuation and OutputLevel both name SV 0 of 19.21.1, so they resolve to
                // one wrapper.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "19.21.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.25.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "8.20.1", 2 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "8.20.1", 3 );
                // EQBypassOne and EQBypassTwo and ArrayVolumeControl take SVs 96, 97 and 98 of the
                // filter object 9.35.1. These follow right after the 96 ids (0–95) used by that
                // object's 16 filter sextuples.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "9.35.1", 96 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "9.35.1", 97 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "9.35.1", 98 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "5.12.1", 15 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "5.12.1", 16 );
                // The three VRack entries give their object as a packed number through the uint
                // constructor, and only channel 1 has them. Channel 2 never sets these slots, so
                // they stay null.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.VRackOutputWiringMode] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackOutputWiringMode, 0x1A0000, 35 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.VRackPrimaryInput] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackPrimaryInput, 0x1A0000, 33 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.VRackSecondaryInput] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackSecondaryInput, 0x1A0000, 34 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "15.16.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "16.17.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "16.17.1", 5 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "17.18.1", 0 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "5.12.1", 50 );
                // AESStatus and AESTrims name object 2.9.0 on both channels. The channels differ
                // only in the SV id: trims use 3 here and 9 on channel 2.
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 24 );
                NodeChannelTables[0].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 3 );

                //
                // CH 2 : I-Tech HD
                //
                NodeChannelTables[1] = new NodeChannelTable( 76, 2 );
                // Channel 2 repeats channel 1 with the last part of each per-channel address
                // changed from 1 to 2. The entries on 26.23.0 and 2.9.0, and the VRack entries,
                // are handled differently below.
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "5.12.2", 14 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "5.12.2", 13 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "20.22.2", 5 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.21.2", 7 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.25.2", 4 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.25.2", 6 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "20.22.2", 4 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "14.15.2", 5 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.22.2", 3 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.22.2", 2 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "19.21.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.21.2", 2 );
                // Sentinel pair: GetMonitorParameter returns null for AC on this channel, and
                // GetStateVariableAddresses leaves it out.
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "NULL", UInt16.MaxValue );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.21.2", 15 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "5.12.2", 12 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "5.12.2", 13 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "19.21.2", 7 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.17.2", 1 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "8.20.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "8.20.2", 1 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "19.21.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.25.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "8.20.2", 2 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "8.20.2", 3 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "9.35.2", 96 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "9.35.2", 97 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "9.35.2", 98 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "5.12.2", 15 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "5.12.2", 16 );
                // Sigh: Yes this is tied to CH1 in PM4k PerfA products.
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "15.16.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "16.17.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "16.17.2", 5 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "17.18.2", 0 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "5.12.2", 50 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 24 );
                NodeChannelTables[1].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 9 );

                // Each address is computed once and repeated 16 times, once per filter, because
                // all 16 filters of a channel live on one object.
                uint hdFltCh1 = PMAmplifierSVTableBasic.ConvertObjAddr( "9.35.1" );
                uint hdFltCh2 = PMAmplifierSVTableBasic.ConvertObjAddr( "9.35.2" );

                NodeChannelTables[0].FilterObjects =
                    new uint[] {hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1,
                                hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1, hdFltCh1 };
                NodeChannelTables[1].FilterObjects =
                    new uint[] {hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2,
                                hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2, hdFltCh2 };

                // One sextuple array serves both channels. The ids are the same, and only
                // FilterObjects differs between channels, so the array must not be edited for one
                // channel alone.
                FilterSextuple[] hdPeq = new FilterSextuple[]{
                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 ),
                        new FilterSextuple(36, 37, 38, 39, 40, 41 ),
                        new FilterSextuple(42, 43, 44, 45, 46, 47 ),
                        new FilterSextuple(48, 49, 50, 51, 52, 53 ),
                        new FilterSextuple(54, 55, 56, 57, 58, 59 ),
                        new FilterSextuple(60, 61, 62, 63, 64, 65 ),
                        new FilterSextuple(66, 67, 68, 69, 70, 71 ),
                        new FilterSextuple(72, 73, 74, 75, 76, 77 ),
                        new FilterSextuple(78, 79, 80, 81, 82, 83 ),
                        new FilterSextuple(84, 85, 86, 87, 88, 89 ),
                        new FilterSextuple(90, 91, 92, 93, 94, 95 )
                                               };

                NodeChannelTables[0].Filters = hdPeq;
                NodeChannelTables[1].Filters = hdPeq;

                // One label array is shared by both channels. The ids are the same on both
                // channels, and only the object address differs between them (5.12.1 and 5.12.2).
                KeyValuePair<ushort, string>[] hdInSrc = new KeyValuePair<ushort, string>[]
                                                       {
                                                        new KeyValuePair<ushort, string>( 19, "High Priority" ),
                                                        new KeyValuePair<ushort, string>( 18, "Medium Priority" ),
                                                        new KeyValuePair<ushort, string>( 17, "Low Priority" )
                                                       };

                NodeChannelTables[0].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "5.12.1" ),
                                                           Pairs = hdInSrc
                                                       };
                NodeChannelTables[1].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "5.12.2" ),
                                                           Pairs = hdInSrc
                                                       };

                //
                // CH 1 : I-Tech 4x3500HD
                //
                NodeChannelTables[2] = new NodeChannelTable( 140, 1 );
                // Class 140 follows the class 76 layout but with other object addresses and some
                // other ids. For example, ReadyLed is SV 31 of 24.23.1 here, against SV 4 of
                // 20.22.1 on class 76.
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "6.13.1", 5 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "6.13.1", 4 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "24.23.1", 5 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "22.22.1", 7 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "25.25.1", 4 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "25.25.1", 6 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "24.23.1", 31 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "16.16.1", 5 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "24.23.1", 3 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "24.23.1", 2 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.22.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.22.1", 2 );
                // AC is on object 33.24.0 for channel 1 only. Channels 2–4 store the sentinel.
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "33.24.0", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.22.1", 16 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "6.13.1", 3 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "6.13.1", 4 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.22.1", 7 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "18.18.1", 1 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "10.21.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "10.21.1", 1 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.22.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "25.25.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "10.21.1", 2 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "10.21.1", 3 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "11.36.1", 96 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "11.36.1", 97 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "11.36.1", 98 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "6.13.1", 6 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "6.13.1", 7 );
                // VRack entries exist on channel 1 only, as on class 76, but with ids 37–39 on the
                // packed address 0x210000.
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.VRackOutputWiringMode] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackOutputWiringMode, 0x210000, 39 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.VRackPrimaryInput] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackPrimaryInput, 0x210000, 37 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.VRackSecondaryInput] =
                    new MonitorSVTriple( PMMonitorParameterType.VRackSecondaryInput, 0x210000, 38 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "17.17.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "18.18.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "18.18.1", 5 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "19.19.1", 0 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "6.13.1", 71 );
                // Over the four channels, AESStatus ids run 72, 72, 73, 73 and AESTrims ids run 3,
                // 9, 15, 21, all on the one object 2.9.0.
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 72 );
                NodeChannelTables[2].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 3 );

                //
                // CH 2 : I-Tech 4x3500HD
                //
                NodeChannelTables[3] = new NodeChannelTable( 140, 2 );
                // Channels 2–4 repeat channel 1 with the last part of each per-channel address set
                // to the channel number.
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "6.13.2", 5 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "6.13.2", 4 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "24.23.2", 5 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "22.22.2", 7 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "25.25.2", 4 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "25.25.2", 6 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "24.23.2", 31 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "16.16.2", 5 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "24.23.2", 3 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "24.23.2", 2 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.22.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.22.2", 2 );
                // Only channel 1 names AC, and the later channels hold the sentinel.
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "NULL", UInt16.MaxValue );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.22.2", 16 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "6.13.2", 3 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "6.13.2", 4 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.22.2", 7 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "18.18.2", 1 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "10.21.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "10.21.2", 1 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.22.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "25.25.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "10.21.2", 2 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "10.21.2", 3 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "11.36.2", 96 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "11.36.2", 97 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "11.36.2", 98 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "6.13.2", 6 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "6.13.2", 7 );
                // There are no VRack A12000 input/output wiremode settings in channels 2+ of other 660HD items
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "17.17.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "18.18.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "18.18.2", 5 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "19.19.2", 0 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "6.13.2", 71 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 72 );
                NodeChannelTables[3].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 9 );

                //
                // CH 3 : I-Tech 4x3500HD
                //
                NodeChannelTables[4] = new NodeChannelTable( 140, 3 );
                // Channel 3 follows the same pattern with addresses ending in 3. Only its AES ids
                // differ from channel 2 in any other way.
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "6.13.3", 5 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "6.13.3", 4 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "24.23.3", 5 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "22.22.3", 7 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "25.25.3", 4 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "25.25.3", 6 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "24.23.3", 31 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "16.16.3", 5 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "24.23.3", 3 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "24.23.3", 2 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.22.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.22.3", 2 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "NULL", UInt16.MaxValue );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.22.3", 16 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "6.13.3", 3 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "6.13.3", 4 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.22.3", 7 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "18.18.3", 1 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "10.21.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "10.21.3", 1 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.22.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "25.25.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "10.21.3", 2 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "10.21.3", 3 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "11.36.3", 96 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "11.36.3", 97 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "11.36.3", 98 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "6.13.3", 6 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "6.13.3", 7 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "17.17.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "18.18.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "18.18.3", 5 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "19.19.3", 0 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "6.13.3", 71 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 73 );
                NodeChannelTables[4].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 15 );

                //
                // CH 4 : I-Tech 4x3500HD
                //
                NodeChannelTables[5] = new NodeChannelTable( 140, 4 );
                // Channel 4 follows the same pattern with addresses ending in 4.
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "6.13.4", 5 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "6.13.4", 4 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "24.23.4", 5 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "22.22.4", 7 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "25.25.4", 4 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "25.25.4", 6 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "24.23.4", 31 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "16.16.4", 5 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "24.23.4", 3 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "24.23.4", 2 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.22.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.22.4", 2 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "NULL", UInt16.MaxValue );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.22.4", 16 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "6.13.4", 3 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "6.13.4", 4 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.22.4", 7 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "18.18.4", 1 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "10.21.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "10.21.4", 1 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.22.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "25.25.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "10.21.4", 2 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "10.21.4", 3 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "11.36.4", 96 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "11.36.4", 97 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.ArrayVolumeControl] =
                    new MonitorSVTriple( PMMonitorParameterType.ArrayVolumeControl, "11.36.4", 98 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "6.13.4", 6 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "6.13.4", 7 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "17.17.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "18.18.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "18.18.4", 5 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "19.19.4", 0 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.PriorityInputStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.PriorityInputStatus, "6.13.4", 71 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "2.9.0", 73 );
                NodeChannelTables[5].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "2.9.0", 21 );

                // There is one filter object per channel, 11.36.1 to 11.36.4, and each holds all
                // 16 filters of its channel.
                uint fltCh1 = PMAmplifierSVTableBasic.ConvertObjAddr( "11.36.1" );
                uint fltCh2 = PMAmplifierSVTableBasic.ConvertObjAddr( "11.36.2" );
                uint fltCh3 = PMAmplifierSVTableBasic.ConvertObjAddr( "11.36.3" );
                uint fltCh4 = PMAmplifierSVTableBasic.ConvertObjAddr( "11.36.4" );

                NodeChannelTables[2].FilterObjects =
                    new uint[] {fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1,
                                fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1, fltCh1 };
                NodeChannelTables[3].FilterObjects =
                    new uint[] {fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2,
                                fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2, fltCh2 };
                NodeChannelTables[4].FilterObjects =
                    new uint[] {fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3,
                                fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3, fltCh3 };
                NodeChannelTables[5].FilterObjects =
                    new uint[] {fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4,
                                fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4, fltCh4 };

                // The id layout is the same as hdPeq, but the array is built separately and shared
                // by the four class 140 channels.
                FilterSextuple[] quadPeq = new FilterSextuple[]{
                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 ),
                        new FilterSextuple(36, 37, 38, 39, 40, 41 ),
                        new FilterSextuple(42, 43, 44, 45, 46, 47 ),
                        new FilterSextuple(48, 49, 50, 51, 52, 53 ),
                        new FilterSextuple(54, 55, 56, 57, 58, 59 ),
                        new FilterSextuple(60, 61, 62, 63, 64, 65 ),
                        new FilterSextuple(66, 67, 68, 69, 70, 71 ),
                        new FilterSextuple(72, 73, 74, 75, 76, 77 ),
                        new FilterSextuple(78, 79, 80, 81, 82, 83 ),
                        new FilterSextuple(84, 85, 86, 87, 88, 89 ),
                        new FilterSextuple(90, 91, 92, 93, 94, 95 )
                                               };

                NodeChannelTables[2].Filters = quadPeq;
                NodeChannelTables[3].Filters = quadPeq;
                NodeChannelTables[4].Filters = quadPeq;
                NodeChannelTables[5].Filters = quadPeq;

                // The priority ids here are 10, 9 and 8, where class 76 uses 19, 18 and 17. The
                // labels are the same.
                KeyValuePair<ushort, string>[] quadInSrc = new KeyValuePair<ushort, string>[]
                                                       {
                                                        new KeyValuePair<ushort, string>( 10, "High Priority" ),
                                                        new KeyValuePair<ushort, string>( 9, "Medium Priority" ),
                                                        new KeyValuePair<ushort, string>( 8, "Low Priority" )
                                                       };

                // Each channel gets its own InputSourceDataInternal so that ObjAddr can differ
                // while Pairs stays shared.
                NodeChannelTables[2].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "6.13.1" ),
                                                           Pairs = quadInSrc
                                                       };
                NodeChannelTables[3].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "6.13.2" ),
                                                           Pairs = quadInSrc
                                                       };
                NodeChannelTables[4].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "6.13.3" ),
                                                           Pairs = quadInSrc
                                                       };
                NodeChannelTables[5].InputSources = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "6.13.4" ),
                                                           Pairs = quadInSrc
                                                       };


                //
                // CH 1 : VT4889ADP-DA
                //
                NodeChannelTables[6] = new NodeChannelTable( 156, 1 );
                // All 18 three-channel tables are created before any triple is set, because the
                // sharing below has to be in place before the class 156 arrays are filled.
                NodeChannelTables[7] = new NodeChannelTable( 156, 2 );
                NodeChannelTables[8] = new NodeChannelTable( 156, 3 );
                NodeChannelTables[9] = new NodeChannelTable( 155, 1 );
                NodeChannelTables[10] = new NodeChannelTable( 155, 2 );
                NodeChannelTables[11] = new NodeChannelTable( 155, 3 );

                // Classes 155, 151, 152 and 153 get no triples of their own: their tables take the
                // very arrays of class 156 channels 1–3. This happens before class 156 is filled,
                // so every later write to NodeChannelTables[6–8].Triples also shows up for those
                // four classes. The arrays their own constructors made are dropped.
                NodeChannelTables[9].Triples = NodeChannelTables[6].Triples;
                NodeChannelTables[10].Triples = NodeChannelTables[7].Triples;
                NodeChannelTables[11].Triples = NodeChannelTables[8].Triples;

                // Class 154 keeps its own arrays and is filled separately further down, with a
                // different channel layout.
                NodeChannelTables[12] = new NodeChannelTable( 154, 1 );
                NodeChannelTables[13] = new NodeChannelTable( 154, 2 );
                NodeChannelTables[14] = new NodeChannelTable( 154, 3 );

                NodeChannelTables[15] = new NodeChannelTable( 151, 1 );
                NodeChannelTables[16] = new NodeChannelTable( 151, 2 );
                NodeChannelTables[17] = new NodeChannelTable( 151, 3 );

                NodeChannelTables[15].Triples = NodeChannelTables[6].Triples;
                NodeChannelTables[16].Triples = NodeChannelTables[7].Triples;
                NodeChannelTables[17].Triples = NodeChannelTables[8].Triples;

                NodeChannelTables[18] = new NodeChannelTable( 152, 1 );
                NodeChannelTables[19] = new NodeChannelTable( 152, 2 );
                NodeChannelTables[20] = new NodeChannelTable( 152, 3 );

                NodeChannelTables[18].Triples = NodeChannelTables[6].Triples;
                NodeChannelTables[19].Triples = NodeChannelTables[7].Triples;
                NodeChannelTables[20].Triples = NodeChannelTables[8].Triples;

                NodeChannelTables[21] = new NodeChannelTable( 153, 1 );
                NodeChannelTables[22] = new NodeChannelTable( 153, 2 );
                NodeChannelTables[23] = new NodeChannelTable( 153, 3 );

                NodeChannelTables[21].Triples = NodeChannelTables[6].Triples;
                NodeChannelTables[22].Triples = NodeChannelTables[7].Triples;
                NodeChannelTables[23].Triples = NodeChannelTables[8].Triples;

                // From here on, the writes go to the class 156 arrays and, through the sharing, to
                // classes 155, 151, 152 and 153 as well.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );

                // Input metering is device-wide. All three channels name SV 7 of 4.8.0 for
                // metering and SV 8 for clip, so every channel returns the same wrapper.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );

                // Per-channel objects such as 19.16.x change only their last part with the
                // channel, while the SV id stays the same.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.16.1", 6 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.16.2", 6 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.16.3", 6 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.19.1", 4 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.19.2", 4 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.19.3", 4 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.19.1", 6 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.19.2", 6 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.19.3", 6 );

                // These classes have no ReadyLed, so all three channels hold the sentinel.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );


                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "19.16.1", 5 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "19.16.2", 5 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "19.16.3", 5 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.17.1", 3 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.17.2", 3 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.17.3", 3 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.17.1", 2 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.17.2", 2 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.17.3", 2 );

                // OutputLevel here and InputAttenuation further down both name SV 4 of 4.8.0. That
                // is one wrapper, shared by every channel.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.16.1", 2 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.16.2", 2 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.16.3", 2 );

                // AC uses SV 12 of 1.18.0, given on all three channels, unlike the two- and
                // four-channel classes where only channel 1 has it.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.16.1", 0 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.16.2", 0 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.16.3", 0 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "16.12.1", 4 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "16.12.2", 4 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "16.12.3", 4 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.12.1", 1 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.12.2", 1 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.12.3", 1 );

                // Delay entries name the device-wide object 6.15.0 for all three channels.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.19.1", 0 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.19.2", 0 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.19.3", 0 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );

                // EQBypassOne and EQBypassTwo both use SV 60, on the filter objects 7.29.0 and
                // 8.29.0 respectively. That id follows right after the ten sextuples (ids 0–59)
                // that each object holds.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );

                // Signal-generator entries exist on channel 1 only. Channels 2 and 3 store
                // sentinels.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "23.7.0", 2 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "NULL", UInt16.MaxValue );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "NULL", UInt16.MaxValue );

                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "23.7.0", 0 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "NULL", UInt16.MaxValue );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "NULL", UInt16.MaxValue );

                // There are no VRack A12000 input/output wiremode settings in channels 2+ of other 660HD items
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "3.6.0", 20 );
                // AES entries also exist on channel 1 only.
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "NULL", UInt16.MaxValue );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "NULL", UInt16.MaxValue );

                // The limiter-suite, priority-input, array-volume and VRack slots are never set
                // for class 156. They stay null in the shared arrays, and GetMonitorParameter
                // returns null for them on all five classes that share these arrays.
                NodeChannelTables[6].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "3.6.0", 3 );
                NodeChannelTables[7].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "NULL", UInt16.MaxValue );
                NodeChannelTables[8].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "NULL", UInt16.MaxValue );


                //
                // CH 1 : VT4887ADP-DA
                //
                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );
                // Class 154 is written to its own arrays. Nothing else shares them, so these
                // entries affect only class 154.
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "4.8.0", 8 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "4.8.0", 7 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "26.22.0", 7 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.16.1", 6 );
                // Class 154 points its second table at the per-channel objects ending in 3
                // (19.16.3, 21.19.3, 20.17.3, 16.12.3). Its third table gets sentinels for every
                // per-channel output entry.
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "19.16.3", 6 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.19.1", 4 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "21.19.3", 4 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.19.1", 6 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "21.19.3", 6 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "19.16.1", 5 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "19.16.3", 5 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.17.1", 3 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "20.17.3", 3 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.17.1", 2 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "20.17.3", 2 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "NULL", UInt16.MaxValue );

                // OutputLevel stays device-wide and is given for all three tables, unlike the
                // per-channel output entries above.
                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "4.8.0", 4 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.16.1", 2 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "19.16.3", 2 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "NULL", UInt16.MaxValue );

                // AC, the input meters, the delay entries and the EQ bypasses use the same
                // device-wide ids as class 156 on all three tables.
                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.18.0", 12 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.16.1", 0 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "19.16.3", 0 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "4.8.0", 6 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "4.8.0", 7 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "16.12.1", 4 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "16.12.3", 4 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.12.1", 1 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "16.12.3", 1 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.15.0", 0 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.15.0", 1 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "4.8.0", 4 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.19.1", 0 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "21.19.3", 0 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.15.0", 2 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.15.0", 3 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "7.29.0", 60 );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "8.29.0", 60 );

                // Signal-generator and AES entries are given for the first table only. The other
                // two store sentinels.
                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "23.7.0", 2 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "NULL", UInt16.MaxValue );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "23.7.0", 0 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "NULL", UInt16.MaxValue );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "NULL", UInt16.MaxValue );

                // There are no VRack 12000 input/output wiremode settings in channels 2+ of other 660xx items
                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "3.6.0", 20 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "NULL", UInt16.MaxValue );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.AESStatus] =
                    new MonitorSVTriple( PMMonitorParameterType.AESStatus, "NULL", UInt16.MaxValue );

                NodeChannelTables[12].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "3.6.0", 3 );
                NodeChannelTables[13].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "NULL", UInt16.MaxValue );
                NodeChannelTables[14].Triples[(int)PMMonitorParameterType.AESTrims] =
                    new MonitorSVTriple( PMMonitorParameterType.AESTrims, "NULL", UInt16.MaxValue );

                // There are two filter objects: the first ten filters of a channel are on 7.29.0
                // and the next ten on 8.29.0.
                uint fltChA = PMAmplifierSVTableBasic.ConvertObjAddr("7.29.0");
                uint fltChB = PMAmplifierSVTableBasic.ConvertObjAddr("8.29.0");

                // One address array is shared by all 18 three-channel tables, so every channel of
                // these classes resolves its filters to the same two objects.
                uint[] d215Geq = { fltChA, fltChA, fltChA, fltChA, fltChA, fltChA, fltChA, fltChA, fltChA, fltChA,
                        fltChB, fltChB, fltChB, fltChB, fltChB, fltChB, fltChB, fltChB, fltChB, fltChB};

                NodeChannelTables[6].FilterObjects = d215Geq;
                NodeChannelTables[7].FilterObjects = d215Geq;
                NodeChannelTables[8].FilterObjects = d215Geq;

                // Ids restart at 0 for filter 10 because it is the first filter on the second
                // object. Filters 0 and 10 therefore have the same ids 0–5 but different
                // FilterObjects entries.
                FilterSextuple[] d215Peq = new FilterSextuple[]{
                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 ),
                        new FilterSextuple(36, 37, 38, 39, 40, 41 ),
                        new FilterSextuple(42, 43, 44, 45, 46, 47 ),
                        new FilterSextuple(48, 49, 50, 51, 52, 53 ),
                        new FilterSextuple(54, 55, 56, 57, 58, 59 ),

                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 ),
                        new FilterSextuple(36, 37, 38, 39, 40, 41 ),
                        new FilterSextuple(42, 43, 44, 45, 46, 47 ),
                        new FilterSextuple(48, 49, 50, 51, 52, 53 ),
                        new FilterSextuple(54, 55, 56, 57, 58, 59 ),
            };

                // From here to the end of this block, every three-channel table points at the same
                // two arrays. GetFilterParamsCount gives 20 for each of them.
                NodeChannelTables[6].Filters = d215Peq;
                NodeChannelTables[7].Filters = d215Peq;
                NodeChannelTables[8].Filters = d215Peq;

                NodeChannelTables[9].FilterObjects = d215Geq;
                NodeChannelTables[10].FilterObjects = d215Geq;
                NodeChannelTables[11].FilterObjects = d215Geq;

                NodeChannelTables[9].Filters = d215Peq;
                NodeChannelTables[10].Filters = d215Peq;
                NodeChannelTables[11].Filters = d215Peq;
                NodeChannelTables[12].FilterObjects = d215Geq;
                NodeChannelTables[13].FilterObjects = d215Geq;
                NodeChannelTables[14].FilterObjects = d215Geq;
                NodeChannelTables[12].Filters = d215Peq;
                NodeChannelTables[13].Filters = d215Peq;
                NodeChannelTables[14].Filters = d215Peq;
                NodeChannelTables[15].FilterObjects = d215Geq;
                NodeChannelTables[16].FilterObjects = d215Geq;
                NodeChannelTables[17].FilterObjects = d215Geq;
                NodeChannelTables[15].Filters = d215Peq;
                NodeChannelTables[16].Filters = d215Peq;
                NodeChannelTables[17].Filters = d215Peq;
                NodeChannelTables[18].FilterObjects = d215Geq;
                NodeChannelTables[19].FilterObjects = d215Geq;
                NodeChannelTables[20].FilterObjects = d215Geq;
                NodeChannelTables[18].Filters = d215Peq;
                NodeChannelTables[19].Filters = d215Peq;
                NodeChannelTables[20].Filters = d215Peq;
                NodeChannelTables[21].FilterObjects = d215Geq;
                NodeChannelTables[22].FilterObjects = d215Geq;
                NodeChannelTables[23].FilterObjects = d215Geq;
                NodeChannelTables[21].Filters = d215Peq;
                NodeChannelTables[22].Filters = d215Peq;
                NodeChannelTables[23].Filters = d215Peq;

                // Ids 0, 1 and 9 of object 4.8.0, each with its label. A single
                // InputSourceDataInternal built from them serves all 18 tables.
                KeyValuePair<ushort, string>[] d215InSrc = new KeyValuePair<ushort, string>[]
                                                       {
                                                        new KeyValuePair<ushort, string>( 0, "Input Mode" ),
                                                        new KeyValuePair<ushort, string>( 1, "AES Channel Select" ),
                                                        new KeyValuePair<ushort, string>( 9, "AES Loop-Thru Configuration" )
                                                       };

                InputSourceDataInternal inSrcCh1 = new InputSourceDataInternal
                                                       {
                                                           ObjAddr = PMAmplifierSVTableBasic.ConvertObjAddr( "4.8.0" ),
                                                           Pairs = d215InSrc
                                                       };

                NodeChannelTables[6].InputSources = inSrcCh1;
                NodeChannelTables[7].InputSources = inSrcCh1;
                NodeChannelTables[8].InputSources = inSrcCh1;
                NodeChannelTables[9].InputSources = inSrcCh1;
                NodeChannelTables[10].InputSources = inSrcCh1;
                NodeChannelTables[11].InputSources = inSrcCh1;
                NodeChannelTables[12].InputSources = inSrcCh1;
                NodeChannelTables[13].InputSources = inSrcCh1;
                NodeChannelTables[14].InputSources = inSrcCh1;
                NodeChannelTables[15].InputSources = inSrcCh1;
                NodeChannelTables[16].InputSources = inSrcCh1;
                NodeChannelTables[17].InputSources = inSrcCh1;
                NodeChannelTables[18].InputSources = inSrcCh1;
                NodeChannelTables[19].InputSources = inSrcCh1;
                NodeChannelTables[20].InputSources = inSrcCh1;
                NodeChannelTables[21].InputSources = inSrcCh1;
                NodeChannelTables[22].InputSources = inSrcCh1;
                NodeChannelTables[23].InputSources = inSrcCh1;


                //
                // CH 1 : SRX812P
                //
                NodeChannelTables[24] = new NodeChannelTable( 227, 1 );
                // Class 227 has two tables. Channel 2 names fewer objects and has neither filters
                // nor input sources.
                NodeChannelTables[25] = new NodeChannelTable( 227, 2 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "3.5.1", 2 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.InputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.InputClip, "3.5.2", 2 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "3.5.1", 1 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.InputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputMeter, "3.5.2", 1 );

                // TempLed, LimitLed, ReadyLed, OutputClip and the output meters sit on object
                // 29.31.0 for channel 1 only. Channel 2 stores sentinels for them, so only channel
                // 1 reports them.
                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "29.31.0", 9 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.TempLed] =
                    new MonitorSVTriple( PMMonitorParameterType.TempLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "29.31.0", 8 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LimitLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LimitLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "24.18.1", 4 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LoadLed] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadLed, "24.18.2", 4 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "24.18.1", 6 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LoadAverge] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadAverge, "24.18.2", 6 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "29.31.0", 11 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.ReadyLed] =
                    new MonitorSVTriple( PMMonitorParameterType.ReadyLed, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "29.31.0", 7 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.OutputClip] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputClip, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "29.31.0", 6 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.OutputMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMeter, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "29.31.0", 5 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.OutputPeakMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputPeakMeter, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.15.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.OutputLevel] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputLevel, "22.15.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.15.1", 2 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.OutputMute] =
                    new MonitorSVTriple( PMMonitorParameterType.OutputMute, "22.15.2", 2 );

                // AC is on 1.17.0 for channel 1 only.
                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "1.17.0", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.AC] =
                    new MonitorSVTriple( PMMonitorParameterType.AC, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.15.1", 13 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.BandGain] =
                    new MonitorSVTriple( PMMonitorParameterType.BandGain, "22.15.2", 13 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "3.5.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.InputPeakLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputPeakLevelMeter, "3.5.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "3.5.1", 1 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.InputRMSLevelMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.InputRMSLevelMeter, "3.5.2", 1 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.15.1", 6 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.GainReductionMeter] =
                    new MonitorSVTriple( PMMonitorParameterType.GainReductionMeter, "22.15.2", 6 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "19.11.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LimiterThreshold] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterThreshold, "19.11.2", 0 );

                // Coarse and fine delay name 6.14.0 for channel 1 only, while the two delay-bypass
                // entries name 6.14.1 and 6.14.2, one per channel.
                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "6.14.0", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.CoarseInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseInputDelay, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "6.14.0", 1 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.FineInputDelay] =
                    new MonitorSVTriple( PMMonitorParameterType.FineInputDelay, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.15.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.InputAttenuation] =
                    new MonitorSVTriple( PMMonitorParameterType.InputAttenuation, "22.15.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "24.18.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LoadMonitoring] =
                    new MonitorSVTriple( PMMonitorParameterType.LoadMonitoring, "24.18.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.14.1", 2 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.CoarseDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.CoarseDelayBypass, "6.14.2", 2 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.14.1", 3 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.FineDelayBypass] =
                    new MonitorSVTriple( PMMonitorParameterType.FineDelayBypass, "6.14.2", 3 );

                // EQBypassOne is SV 24 of 2.24.1 and 2.24.2. EQBypassTwo is a sentinel on both
                // channels.
                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "2.24.1", 24 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.EQBypassOne] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassOne, "2.24.2", 24 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "NULL", UInt16.MaxValue );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.EQBypassTwo] =
                    new MonitorSVTriple( PMMonitorParameterType.EQBypassTwo, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "25.7.0", 2 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.SigGenFader] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenFader, "NULL", UInt16.MaxValue );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "25.7.0", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.SigGenMute] =
                    new MonitorSVTriple( PMMonitorParameterType.SigGenMute, "NULL", UInt16.MaxValue );


                // The limiter entries are per channel. The AESStatus, AESTrims,
                // PriorityInputStatus, ArrayVolumeControl and VRack slots are never set for this
                // class and stay null.
                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "18.10.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.LimiterSuiteEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.LimiterSuiteEnable, "18.10.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "19.11.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.PeakLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterEnable, "19.11.2", 0 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "19.11.1", 5 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.PeakLimiterSidechainEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.PeakLimiterSidechainEnable, "19.11.2", 5 );

                NodeChannelTables[24].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "20.12.1", 0 );
                NodeChannelTables[25].Triples[(int)PMMonitorParameterType.RMSLimiterEnable] =
                    new MonitorSVTriple( PMMonitorParameterType.RMSLimiterEnable, "20.12.2", 0 );


                // Channel 1's first ten filters are on 9.26.0 and its last six are on 10.26.0.
                uint usrFltChA = PMAmplifierSVTableBasic.ConvertObjAddr( "9.26.0" );
                uint usrFltChB = PMAmplifierSVTableBasic.ConvertObjAddr( "10.26.0" );

                NodeChannelTables[24].FilterObjects =
                    new uint[] {usrFltChA, usrFltChA, usrFltChA, usrFltChA, usrFltChA, usrFltChA,
			                    usrFltChA, usrFltChA, usrFltChA, usrFltChA, usrFltChB, usrFltChB,
                                usrFltChB, usrFltChB, usrFltChB, usrFltChB };

                // A null FilterObjects, together with the null Filters below, marks channel 2 as
                // having no filters. GetFilterParamsCount returns 0 and GetFilterParams returns
                // null for it.
                NodeChannelTables[25].FilterObjects = null;

                // Sixteen sextuples: ten on the first object using ids 0–59, then six on the
                // second object with ids starting again at 0 and running to 35.
                FilterSextuple[] user3Ch812Peq = new FilterSextuple[]{
                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 ),
                        new FilterSextuple(36, 37, 38, 39, 40, 41 ),
                        new FilterSextuple(42, 43, 44, 45, 46, 47 ),
                        new FilterSextuple(48, 49, 50, 51, 52, 53 ),
                        new FilterSextuple(54, 55, 56, 57, 58, 59 ),

                        new FilterSextuple(0,  1,  2,  3,  4,  5 ),
                        new FilterSextuple(6,  7,  8,  9,  10, 11 ),
                        new FilterSextuple(12, 13, 14, 15, 16, 17 ),
                        new FilterSextuple(18, 19, 20, 21, 22, 23 ),
                        new FilterSextuple(24, 25, 26, 27, 28, 29 ),
                        new FilterSextuple(30, 31, 32, 33, 34, 35 )
                                               };

                NodeChannelTables[24].Filters = user3Ch812Peq;
                NodeChannelTables[25].Filters = null;

                // Neither channel has input sources, so GetInputSourceData returns null for this
                // class and GetStateVariableAddresses yields no input-source pairs.
                NodeChannelTables[24].InputSources = null;
                NodeChannelTables[25].InputSources = null;
            }
        }

        #endregion
    }
}
