/*
 * Exercises the VALRIBEX control library without showing any window, in three fixtures. The first
 * builds EQ graphs from parameter objects and checks curve gains, grouped bands, selection, attach
 * state and drawing. It also checks dynamics transfer curves. The second checks widgets that map
 * state variable values to positions, entries, colours or segments, and the device frame that
 * readdresses its controls and saves itself to XML. The third round-trips panels through XML,
 * checks transparent background painting, and drives the region wizard and transform dialogs by
 * pressing OK. Every graph test builds its state variables by hand through the small factory
 * helpers, so no device is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Foundation;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.XType;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;

namespace PMShell.Tests
{
    /// <summary>
    /// Graph and curve tests; each test builds its own graph, channel and parameter items, so no
    /// state is shared between tests.
    /// </summary>
    [TestFixture]
    public class TELTANEXVALRIBEXTests
    {
        /// <summary>
        /// Builds a state variable with DataType Unknown and the given value; classId defaults to 0
        /// and is set only where band compatibility is tested.
        /// </summary>
        private static StateVariable Sv(ushort id, double value, ushort classId = 0)
        {
            return new StateVariable(classId, id, null) { DataType = eSvValueTypes.Unknown, Value = value };
        }

        private static StateVariableItem Item(StateVariable sv)
        {
            return new StateVariableItem(sv);
        }

        /// <summary>
        /// One parametric band's parameter set with ids 1 to 6; Active and Slope are fixed at 1, so
        /// the band is live unless a test clears Active.
        /// </summary>
        private static PEQ_Params Band(double freq, double gain, double q, int type = 0)
        {
            return new PEQ_Params
            {
                _ActiveSVI = Item(Sv(1, 1)),
                _FrequencySVI = Item(Sv(2, freq)),
                _GainSVI = Item(Sv(3, gain)),
                _QSVI = Item(Sv(4, q)),
                _SlopeSVI = Item(Sv(5, 1)),
                _FilterTypeSVI = Item(Sv(6, type))
            };
        }

        /// <summary>
        /// Wires the given curves into one channel labelled "Ch. 1" and makes it the graph's only
        /// channel. Later assertions rely on that label.
        /// </summary>
        private static EQChannel Channel(TeltaNexEQGraph graph, params TeltaNexEQCurve[] curves)
        {
            var channel = new EQChannel { ChannelLabel = "Ch. 1" };
            for (int i = 0; i < curves.Length; i++)
            {
                // BandNumber is the curve's index in the channel, which is the index
                // SetSelectedCurve takes later.
                curves[i].BandNumber = i;
                curves[i].ParentGraph = graph;
                curves[i].ParentChannel = channel;
                // Each curve is also added as a child control of the graph, as well as being
                // listed in channel.Curves.
                graph.Controls.Add(curves[i]);
            }
            channel.Curves = curves;
            channel.ParentGraph = graph;
            // Replaces any earlier channels, so calling this twice on one graph leaves only the
            // last channel.
            graph.Channels = new[] { channel };
            return channel;
        }

        /// <summary>
        /// A fixed 570 by 260 size gives the pixel mapping in the drawing test something to scale
        /// to.
        /// </summary>
        private static TeltaNexEQGraph Graph()
        {
            return new TeltaNexEQGraph { Size = new Size(570, 260) };
        }

        [Test]
        public void ABandFollowsItsParameters()
        {
            var graph = Graph();
            var band = new TeltaNexParametricEQCurve();
            var channel = Channel(graph, band);
            PEQ_Params p = Band(1000, 6, 1.41);

            // Assigning Parameters is all that binds the band; no separate attach call is made
            // before reading CenterFreq or CalcGain.
            band.Parameters = new GraphParamBase[] { p };

            Assert.AreEqual(1000, band.CenterFreq);
            // At its own centre frequency a peaking band contributes its full gain, so the channel
            // sum at 1000 Hz equals the 6 dB set.
            Assert.AreEqual(6.0, channel.CalcGain(1000), 1e-9);
            // Changing the state variable directly, with the test as sender, is expected to reach
            // the band and the channel sum with no refresh call.
            p._GainSVI.SV.SetValue(this, -3.0);
            Assert.AreEqual(-3.0, band.GainDB);
            Assert.AreEqual(-3.0, channel.CalcGain(1000), 1e-9);
            // Clearing Active removes the band from the sum entirely, so the channel gain at the
            // former peak drops to exactly 0.
            p._ActiveSVI.SV.SetValue(this, 0.0);
            Assert.IsFalse(band.Active);
            Assert.AreEqual(0.0, channel.CalcGain(1000));
        }

        [Test]
        public void AGroupedBandSendsItsValuesToEverySetAndShowsWhenTheyDiffer()
        {
            var graph = Graph();
            var band = new TeltaNexParametricEQCurve();
            Channel(graph, band);
            PEQ_Params first = Band(500, 0, 1), second = Band(500, 0, 1);
            // Two parameter sets on one band make it a grouped band; identical values at start
            // mean it is not mixed.
            band.Parameters = new GraphParamBase[] { first, second };
            Assert.IsFalse(band.MixedState);

            // GainDB only changes the curve; the second set's gain stays 0 until UpdateShadowSVs
            // is called for that parameter type.
            band.GainDB = 4;
            Assert.AreEqual(0.0, second._GainSVI.SV.UnitValue, "setting the value alone sends nothing");
            // Pushes the curve's gain to every set it holds, so both sets read 4 afterwards.
            band.UpdateShadowSVs((int)EqParameterType.eqGain);
            Assert.AreEqual(4.0, first._GainSVI.SV.UnitValue);
            Assert.AreEqual(4.0, second._GainSVI.SV.UnitValue);

            // Once one set disagrees (800 against 500 Hz) the band reports MixedState but keeps
            // showing the first set's value.
            second._FrequencySVI.SV.SetValue(this, 800.0);
            Assert.IsTrue(band.MixedState);
            Assert.AreEqual(500, band.CenterFreq, "the band shows its first set");
        }

        [Test]
        public void TheFilterTypeParameterPicksTheResponse()
        {
            var graph = Graph();
            var band = new TeltaNexParametricEQCurve();
            Channel(graph, band);
            // Filter type 1 is expected to select the shelving response labelled LPSh2.
            band.Parameters = new GraphParamBase[] { Band(200, 6, 1, type: 1) };

            Assert.AreEqual("LPSh2", band.FilterTypeLabelShort);
            Assert.AreEqual(FilterGenus.SHELF, band.CurveGenus);
            // A low shelf of +6 dB reaches its full gain far below 200 Hz and returns to 0 far
            // above it; 0.05 dB allows for the slope's tails.
            Assert.AreEqual(6.0, band.ComputeGainDB(20), 0.05);
            Assert.AreEqual(0.0, band.ComputeGainDB(20000), 0.05);
        }

        [Test]
        public void ACrossoverPassesItsBandAndFallsOffPastItsCorners()
        {
            var graph = Graph();
            var xover = new TeltaNexCrossoverCurve();
            Channel(graph, xover);
            var p = new Bandpass_Params();
            // Crossover parameters are stored by XoverConfigSVs slot rather than in named fields,
            // so each slot is filled with its own item.
            p.Items[(int)XoverConfigSVs.HighpassFrequency] = Item(Sv(1, 100));
            p.Items[(int)XoverConfigSVs.HighpassSlope] = Item(Sv(2, 24));
            p.Items[(int)XoverConfigSVs.LowpassFrequency] = Item(Sv(3, 10000));
            p.Items[(int)XoverConfigSVs.LowpassSlope] = Item(Sv(4, 12));
            p.Items[(int)XoverConfigSVs.BandpassGain] = Item(Sv(5, 2));
            xover.Parameters = new GraphParamBase[] { p };

            // Inside the pass band, well away from both corners, the response equals the 2 dB band
            // gain.
            Assert.AreEqual(2.0, xover.ComputeGainDB(1000), 0.01);
            // At each corner the expected loss is 3.01 dB, the Butterworth value of 10·log10(2).
            // Past a corner the expected loss is 10·log10(1+(fc/f)^(2n)), with order n equal to
            // the slope divided by 6. At 25 Hz, n=4 and the ratio is 4, giving 4^8. At 20 kHz, n=2
            // and the ratio is 2, giving 2^4, or about 12.3 dB of loss.
            Assert.AreEqual(2.0 - 3.01, xover.ComputeGainDB(100), 0.01);
            Assert.AreEqual(2.0 - 3.01, xover.ComputeGainDB(10000), 0.01);
            // two octaves below a 24 dB/octave corner, one octave above a 12 dB/octave one
            Assert.AreEqual(2.0 - 10 * Math.Log10(1 + Math.Pow(4, 8)), xover.ComputeGainDB(25), 0.01);
            Assert.AreEqual(2.0 - 10 * Math.Log10(1 + Math.Pow(2, 4)), xover.ComputeGainDB(20000), 0.01);
            Assert.AreEqual("BW24", xover.HighpassSlopeTypeLabelShort);
        }

        /// <summary>
        /// A state variable that carries its own buddy id list, so AttachBuddies can be fed
        /// arbitrary id sequences.
        /// </summary>
        private class BuddySV : StateVariable, ISVBuddiesBase
        {
            public BuddySV(int[] ids) : base(0, 1, null) { BuddySVIDs = ids; }
            public BuddyType MyBuddyType { get { return BuddyType.SECONDARY; } }
            public BuddyProcessingGroups MyBuddyGroup { get { return BuddyProcessingGroups.TRIMTONE_BUDDIES; } }
            public int[] BuddySVIDs { get; private set; }
        }

        [Test]
        public void ABuddySetFillsTheBandInOrderAndLeavesTheChannelSwitchOut()
        {
            // Seven ids: the first (9) is passed over and the remaining six fill the band's slots
            // in order, Active=10 through FilterType=15.
            var withPrimary = new BuddySV(new[] { 9, 10, 11, 12, 13, 14, 15 });
            var band = new PEQ_Params();
            // The second argument is null; this test only checks which ids land in which slot.
            band.AttachBuddies(withPrimary, null);
            Assert.AreEqual(10, band._ActiveSVI.svID);
            Assert.AreEqual(11, band._FrequencySVI.svID);
            Assert.AreEqual(15, band._FilterTypeSVI.svID);

            // Six ids fill the band from Active onward with nothing skipped; the 0xFFFF in the
            // slope slot leaves _SlopeSVI null while the slots after it still fill.
            var missingSlope = new BuddySV(new[] { 10, 11, 12, 13, 0xFFFF, 15 });
            band.AttachBuddies(missingSlope, null);
            Assert.IsNull(band._SlopeSVI);
            Assert.AreEqual(13, band._QSVI.svID);
            // A buddy list with at least one usable id counts as valid; a plain state variable,
            // which has no buddy list, does not.
            Assert.IsTrue(missingSlope.HasValidBuddies());
            Assert.IsFalse(Sv(1, 0).HasValidBuddies());
        }

        [Test]
        public void SelectingABandSelectsItsChannelAndRaisesTheSelection()
        {
            var graph = Graph();
            var low = new TeltaNexParametricEQCurve();
            // The middle band cannot be selected, so picking index 1 must leave the previous
            // selection in place.
            var locked = new TeltaNexParametricEQCurve { IsSelectable = false };
            var high = new TeltaNexParametricEQCurve();
            Channel(graph, low, locked, high);
            var raised = new List<TeltaNexEQCurve>();
            graph.OnSelectionChanged += (s, e) => raised.Add(e._curve);

            // Arguments are band index, channel index and sender; a null sender marks a pick that
            // did not come from the graph itself.
            graph.SetSelectedCurve(2, 0, null);
            Assert.AreSame(high, graph.SelectedCurve);
            Assert.IsTrue(high.IsSelected);
            Assert.AreSame(graph.Channels[0], graph.SelectedChannel);

            // The refused pick still raises OnSelectionChanged, carrying the curve that stays
            // selected; that is why the raised list holds high twice.
            graph.SetSelectedCurve(1, 0, null);
            Assert.AreSame(high, graph.SelectedCurve, "a band that may not be picked keeps the last one");
            Assert.AreEqual(new[] { high, high }, raised.ToArray());

            // Passing the graph as sender is treated as its own echo and changes nothing.
            graph.SetSelectedCurve(0, 0, graph);
            Assert.AreSame(high, graph.SelectedCurve, "the graph's own echo is ignored");
        }

        [Test]
        public void BandGroupsOfTheSameFilterTypeClassAreCompatible()
        {
            // Each band's compatibility class comes from the classId of its filter type state
            // variable.
            Func<ushort, IEqBand> band = classId =>
            {
                PEQ_Params p = Band(1000, 0, 1);
                p._FilterTypeSVI = Item(Sv(6, 0, classId));
                return new TestBand { PEQCurveParameters = p };
            };
            // Group a has class 7 twice, same has one class 7, and other mixes 7 and 8.
            var a = new BandGroup { band(7), band(7) };
            var same = new BandGroup { band(7) };
            var other = new BandGroup { band(7), band(8) };

            // Groups match when their classes agree; mixing in a class 8 band breaks the match,
            // and an empty group matches anything.
            Assert.IsTrue(a.IsCompatibleWith(same));
            Assert.IsFalse(a.IsCompatibleWith(other));
            Assert.IsTrue(a.IsCompatibleWith(new BandGroup()));
        }

        [Test]
        public void AGraphWithAMissingParameterIsDetachedAndNamesTheChannel()
        {
            var graph = Graph();
            var band = new TeltaNexParametricEQCurve();
            Channel(graph, band);
            // A band with no parameters leaves the graph Unattached; AssessControlAttachMode must
            // run before ControlAttachMode is read.
            Assert.AreEqual(ControlAttachMode.Unattached, AttachModeAfterAssess(graph));

            band.Parameters = new GraphParamBase[] { Band(1000, 0, 1) };
            Assert.AreEqual(ControlAttachMode.Attached, AttachModeAfterAssess(graph));
            Assert.AreEqual("", graph.AlertString);

            PEQ_Params lost = Band(1000, 0, 1);
            // An item holding only an id and no state variable stands for a parameter that could
            // not be found.
            lost._GainSVI = new StateVariableItem { svID = 3 };
            band.Parameters = new GraphParamBase[] { lost };
            // One lost parameter detaches the whole graph, and AlertString names the channel label
            // set by the Channel helper.
            Assert.AreEqual(ControlAttachMode.Detached, AttachModeAfterAssess(graph));
            StringAssert.Contains("Ch. 1", graph.AlertString);
        }

        /// <summary>
        /// Reassesses and then reads the mode, because ControlAttachMode is not expected to update
        /// by itself.
        /// </summary>
        private static ControlAttachMode AttachModeAfterAssess(TeltaNexEQGraph graph)
        {
            graph.AssessControlAttachMode();
            return graph.ControlAttachMode;
        }

        [Test]
        public void TheGraphDrawsEachChannelsSumOfItsBands()
        {
            var graph = Graph();
            // The composite curve is turned off so the only line drawn in SumCurveColor is the
            // channel sum.
            graph.ShowCompositeCurve = false;
            var band = new TeltaNexParametricEQCurve();
            var xover = new TeltaNexCrossoverCurve();
            Channel(graph, band, xover);
            graph.SumCurveColor = Color.FromArgb(255, 0, 255, 0);
            graph.SumCurveThickness = 3;
            band.Parameters = new GraphParamBase[] { Band(1000, 9, 2) };
            // Selecting the band puts its nub on the peak, which is why the sampled point is taken
            // off to one side.
            graph.SetSelectedCurve(0, 0, null);

            using (var bitmap = new Bitmap(graph.Width, graph.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    graph.Draw(g);
                // beside the peak, where no nub covers the line
                double f = graph.ConvertXToFreq((int)Math.Round(graph.ConvertFreqToX(1500)));
                // The frequency is first snapped to a whole pixel column, by converting to x,
                // rounding and converting back, so x and f describe the same column. Adding the
                // margins turns graph coordinates into bitmap coordinates.
                int x = graph.MarginWidth + (int)Math.Round(graph.ConvertFreqToX(f));
                int y = graph.MarginHeight + (int)Math.Round(graph.ConvertGainToY(graph.Channels[0].CalcGain(f)));
                // The search runs three pixels either way around the expected row, allowing for
                // rounding and a 3 px line, and stops at the first match.
                bool found = false;
                for (int dy = -3; dy <= 3 && !found; dy++)
                    found = bitmap.GetPixel(x, y + dy).ToArgb() == graph.SumCurveColor.ToArgb();
                Assert.IsTrue(found, "the sum curve passes through the band's response");
            }
        }

        /// <summary>
        /// Builds a dynamics curve with one parameter set, Active on and a default 80 dB range.
        /// AssignParameters must follow adding to ParameterList before OutputFor is used.
        /// </summary>
        private static T Processor<T>(double threshold, double ratio, double knee, double gain, double range = 80) where T : TeltaNexStaticDynCurve, new()
        {
            var curve = new T();
            curve.ParameterList.Add(new DynProcessorGraphParams
            {
                ActiveSVI = Item(Sv(1, 1)),
                ThresholdSVI = Item(Sv(5, threshold)),
                RatioSVI = Item(Sv(4, ratio)),
                KneeSVI = Item(Sv(3, knee)),
                GainSVI = Item(Sv(2, gain)),
                RangeSVI = Item(Sv(6, range))
            });
            curve.AssignParameters();
            return curve;
        }

        [Test]
        public void ACompressorBendsItsCurveAtTheThresholdWithinItsKnee()
        {
            // Threshold -20, ratio 4, no knee, 3 dB makeup gain. Below threshold -40 gives -40+3.
            // At 0, the 20 dB over threshold shrinks to 5, giving -20+5+3 = -12.
            var hard = Processor<TeltaNexCompressorCurve>(-20, 4, 0, 3);
            Assert.AreEqual(-40 + 3, hard.OutputFor(-40), 1e-9);
            Assert.AreEqual(-20 + 20.0 / 4 + 3, hard.OutputFor(0), 1e-9);

            // With a 10 dB knee the curve bends between -25 and -15. The expected output is
            // x+(1/R-1)(x-T+W/2)²/(2W). At -20 that is -20-0.75·25/20 = -20.9375. At -25 the
            // square term is 0, so the output is unchanged. At -15 the result is -18.75, which
            // meets the hard-knee line.
            var soft = Processor<TeltaNexCompressorCurve>(-20, 4, 10, 0);
            Assert.AreEqual(-20 + (0.25 - 1) * 25 / 20, soft.OutputFor(-20), 1e-9);
            Assert.AreEqual(-25, soft.OutputFor(-25), 1e-9);
            Assert.AreEqual(-15 + (0.25 - 1) * 100 / 20, soft.OutputFor(-15), 1e-9);

            // Turning Active off makes the processor pass its input unchanged, so 0 dB in gives 0
            // dB out.
            hard.ParameterList[0].ActiveSVI.SV.SetValue(this, 0.0);
            Assert.AreEqual(0, hard.OutputFor(0), "a bypassed processor passes its input");
        }

        [Test]
        public void ALimiterHoldsTheThresholdAndAGateStopsAtItsRange()
        {
            // A limiter at -6 caps any input above it at -6 and leaves quieter inputs, such as
            // -12, untouched.
            var limiter = Processor<TeltaNexDynLimiterCurve>(-6, 0, 0, 0);
            Assert.AreEqual(-6, limiter.OutputFor(10), 1e-9);
            Assert.AreEqual(-12, limiter.OutputFor(-12), 1e-9);

            // Gate at -40 with ratio 3 and a 30 dB range. Inputs above threshold pass, so -30
            // stays -30.
            var gate = Processor<TeltaNexGateCurve>(-40, 3, 0, 0, range: 30);
            Assert.AreEqual(-30, gate.OutputFor(-30), 1e-9);
            // Five dB under threshold expands to fifteen under: -40+(-5)·3 = -55, written as
            // -45-10.
            Assert.AreEqual(-45 - 10, gate.OutputFor(-45), 1e-9);
            // At -70 expansion would give -130, but the 30 dB range caps the cut at -70-30 = -100.
            Assert.AreEqual(-70 - 30, gate.OutputFor(-70), 1e-9);
        }

        /// <summary>
        /// A band that is always available, never in use and never reserved; only its parameters
        /// matter for BandGroup.
        /// </summary>
        private class TestBand : IEqBand
        {
            public bool IsAvailable { get { return true; } }
            public bool IsInUse { get { return false; } }
            public bool IsReserved { get { return false; } }
            public PEQ_Params PEQCurveParameters { get; set; }
        }
    }

    /// <summary>The widget library's jobs that run without a screen: value and position mapping, lists, LEDs, meters.</summary>
    [TestFixture]
    public class TELTANEXVALRIBEXWidgetTests
    {
        /// <summary>
        /// A gain parameter spanning -100 to 12 dB, 112 dB in all, used for positions and tick
        /// checks.
        /// </summary>
        private static StateVariable Gain()
        {
            return new StateVariable(0x100, 4, null) { DataType = eSvValueTypes.Int, Min = -100, Max = 12, UnitType = eSvUnits.Gain_dB };
        }

        /// <summary>
        /// A 0 or 1 switch parameter used for the combo, radio, LED and meter tests.
        /// </summary>
        private static StateVariable Switch()
        {
            return new StateVariable(0x100, 5, null) { DataType = eSvValueTypes.Int, Min = 0, Max = 1 };
        }

        /// <summary>A knob whose nudge buttons can be pressed from a test.</summary>
        private class TestPot : TeltaNexPot
        {
            public void Bump(double multiplier)
            {
                BumpControl(multiplier);
            }
        }

        /// <summary>
        /// The pot shows whole numbers without units and is limited to the SVMin..SVMax sub-range.
        /// Both min/max change notices are sent so the limits take effect without attaching.
        /// </summary>
        private static TestPot PotOn(StateVariable sv, string min, string max)
        {
            var pot = new TestPot { Format = "0", DisplayUnits = false };
            pot.StateVariableItems = new[] { new StateVariableItem(sv) };
            pot.SVMin = min;
            pot.SVMax = max;
            // Max is announced before min, and both calls are needed for the new limits to be
            // applied.
            pot.StateVariableMinMaxChanged(Foundation.Interfaces.eSvChangeType.EpMax);
            pot.StateVariableMinMaxChanged(Foundation.Interfaces.eSvChangeType.EpMin);
            return pot;
        }

        [Test]
        public void AKnobLimitedToPartOfItsRangeMapsItsTravelOntoThatPart()
        {
            // The knob's travel covers -50..0 of the -100..12 parameter.
            var sv = Gain();
            var pot = PotOn(sv, "-50", "0");
            pot.Attached();
            Assert.AreEqual(1.0, pot.RelativePos, 1e-6, "attaching shows the value at once");

            // Half the travel maps to the middle of the limited range, -25, not the middle of the
            // full range.
            pot.RelativePos = 0.5;
            Assert.AreEqual(-25.0, sv.UnitValue, 1e-9);

            // The pot learns of the new value only through StateVariableValueChanged; (-10+50)/50
            // = 0.8.
            sv.UnitValue = -10;
            pot.StateVariableValueChanged(null, sv.ID);
            Assert.AreEqual(0.8, pot.RelativePos, 1e-6);

            // 12 dB lies outside -50..0, so the position is clamped to the end of the travel.
            sv.UnitValue = 12;
            pot.StateVariableValueChanged(null, sv.ID);
            Assert.AreEqual(1.0, pot.RelativePos, 1e-6, "a value past the limit shows at the end");
        }

        [Test]
        public void ACounterclockwiseKnobLimitedToPartOfItsRangeMapsItsTravelOntoThatPart()
        {
            var sv = Gain();
            var pot = PotOn(sv, "-50", "0");
            pot.Orientation = TeltaNexPot.KnobOrientation.Counterclockwise;

            // Counterclockwise travel counts down from the maximum: 0-0.2·50 = -10.
            pot.RelativePos = 0.2;
            Assert.AreEqual(-10.0, sv.UnitValue, 1e-9, "a fifth of the turn leaves a fifth of the range below the maximum");
        }

        [Test]
        public void ANudgeStepsByTheIncrementAndStopsAtTheLimits()
        {
            var sv = Gain();
            var pot = PotOn(sv, "-50", "0");
            // In Value mode, Increment is added in parameter units.
            pot.InterfaceType = BumpInterface.Value;
            pot.Increment = 4;
            sv.UnitValue = -2;

            // -2+4 would be 2, which is past the 0 limit, so the result is clamped to 0. A step
            // down from there gives -4.
            pot.Bump(1);
            Assert.AreEqual(0.0, sv.UnitValue);
            pot.Bump(-1);
            Assert.AreEqual(-4.0, sv.UnitValue);

            // In Percent mode, Increment is a share of the limited range: 10% of 50 is 5, so -25
            // becomes -20. The value change is announced first so the pot starts from -25.
            pot.InterfaceType = BumpInterface.Percent;
            pot.Increment = 10;
            sv.UnitValue = -25;
            pot.StateVariableValueChanged(null, sv.ID);
            pot.Bump(1);
            Assert.AreEqual(-20.0, sv.UnitValue, 1e-9, "a percent nudge moves a tenth of the limited range");
        }

        [Test]
        public void TypedValuesAreKeptWithinTheLimitsAndAMaximumUnderTheMinimumIsRefused()
        {
            var sv = Gain();
            var pot = PotOn(sv, "-50", "0");
            // Typed text is parsed and clamped: 6 becomes the 0 limit and -80 becomes the -50
            // limit.
            pot.SetSVValue("6");
            Assert.AreEqual(0.0, sv.UnitValue);
            pot.SetSVValue("-80");
            Assert.AreEqual(-50.0, sv.UnitValue);

            string max = pot.SVMax;
            // A maximum below the current minimum is refused, leaving SVMax as it was, so typed
            // values are still clamped at 0.
            pot.SVMax = "-60";
            Assert.AreEqual(max, pot.SVMax);
            pot.SetSVValue("6");
            Assert.AreEqual(0.0, sv.UnitValue);
        }

        [Test]
        public void AComboShowsTheEntryOfTheValueAndWritesTheEntryPicked()
        {
            var sv = Switch();
            var combo = new TeltaNexComboBox();
            combo.StateVariableItems = new[] { new StateVariableItem(sv) };
            combo.ValueArray = new[] { new DiscreteItem("Off", "0"), new DiscreteItem("On", "1") };
            int written = 0;
            // Counts writes made through the ValueChanged callback, to tell user picks from device
            // updates.
            combo.ValueChanged = (s, e) => written++;

            sv.UnitValue = 1;
            // A device value of 1 selects the entry whose value is "1" without firing
            // ValueChanged.
            combo.StateVariableValueChanged(null, sv.ID);
            Assert.AreEqual(1, combo.SelectedIndex);
            Assert.AreEqual(0, written, "a value read from the device is not written back");

            // A user pick writes that entry's value, 0, to the parameter and fires ValueChanged
            // once.
            combo.SelectedIndex = 0;
            Assert.AreEqual(0.0, sv.UnitValue);
            Assert.AreEqual(1, written);

            combo.StateVariableValueChanged(null, sv.ID);
            // After the list is replaced by entries 5 and 9, the current value 0 matches none, so
            // no entry is selected (-1).
            combo.ValueArray = new[] { new DiscreteItem("Low", "5"), new DiscreteItem("High", "9") };
            combo.StateVariableValueChanged(null, sv.ID);
            Assert.AreEqual(-1, combo.SelectedIndex, "a value no entry holds selects none");
        }

        [Test]
        public void AComboFillsBlankLabelsFromTheValuesOfTheListGiven()
        {
            var combo = new TeltaNexComboBox();
            combo.ValueArray = new[] { new DiscreteItem("Off", "0"), new DiscreteItem("On", "1") };
            // Entries given with blank labels take their value strings as labels; the earlier list
            // is fully replaced.
            combo.ValueArray = new[] { new DiscreteItem("", "5"), new DiscreteItem("", "9") };
            CollectionAssert.AreEqual(new[] { "5", "9" }, combo.ValueArray.Select(i => i.Label).ToArray());
        }

        [Test]
        public void RadioButtonsKeepTheEntryPickedAndWriteNoValueReadFromTheDevice()
        {
            var a = Switch();
            var b = Switch();
            var radio = new TeltaNexRadBtns();
            // Two parameters drive one set of buttons; the first is the one whose change is
            // announced here.
            radio.StateVariableItems = new[] { new StateVariableItem(a), new StateVariableItem(b) };
            radio.ValueArray = new[] { new DiscreteItem("Off", "0"), new DiscreteItem("On", "1") };

            // A device value of 1 on the first parameter selects "On" but is not copied to the
            // second parameter.
            a.UnitValue = 1;
            radio.StateVariableValueChanged(null, a.ID);
            Assert.AreEqual(1, radio.SelectedIndex);
            Assert.AreEqual(0.0, b.UnitValue, "a value read from the device is not written back");

            // A user pick writes 0 to every attached parameter. Changing ForeColor afterwards must
            // not reset the selection.
            radio.SelectedIndex = 0;
            radio.ForeColor = Color.Red;
            Assert.AreEqual(0, radio.SelectedIndex, "a colour change keeps the entry picked");
            Assert.AreEqual(new[] { 0.0, 0.0 }, new[] { a.UnitValue, b.UnitValue });
        }

        [Test]
        public void ValueEquationsCombineTheParametersAndUnknownOnesAreRefused()
        {
            // The cache is expected to return the same compiled object for the same equation text.
            ValueEquationAssem max = ValueEquationCache.Instance.LookupValueEquation("Max(P)");
            Assert.AreSame(max, ValueEquationCache.Instance.LookupValueEquation("Max(P)"));
            double[] p = { -3, 7, -12 };
            // Calls the compiled method directly through reflection and compares with Evaluate.
            // For {-3,7,-12}: max 7, mean -8/3, min -12, and largest magnitude 12.
            Assert.AreEqual(7.0, (double)max._method.Invoke(max._inst, new object[] { p }));
            Assert.AreEqual(-8.0 / 3, ValueEquationCache.Instance.LookupValueEquation("Avg(P)").Evaluate(p), 1e-9);
            // A space between the name and the bracket is accepted.
            Assert.AreEqual(-12.0, ValueEquationCache.Instance.LookupValueEquation("Min (P)").Evaluate(p));
            Assert.AreEqual(12.0, ValueEquationCache.Instance.LookupValueEquation("MaxAbsValue(P)").Evaluate(p));
            // An unknown function or a parameter name other than P yields null rather than an
            // equation.
            Assert.IsNull(ValueEquationCache.Instance.LookupValueEquation("Median(P)"));
            Assert.IsNull(ValueEquationCache.Instance.LookupValueEquation("Max(Q)"));
        }

        [Test]
        public void TheDefaultScaleSpreadsLabelledMajorTicksWithMinorOnesBetween()
        {
            // Three majors with one minor between each give 5 ticks over -50..0, labelled every 25
            // dB.
            TickData[] ticks = Gain().UnitTics(3, 1, -50, 0, "0");
            Assert.AreEqual(5, ticks.Length);
            CollectionAssert.AreEqual(new[] { true, false, true, false, true }, System.Array.ConvertAll(ticks, t => t.major));
            // Positions are fractions of the full 112 dB range: -50 sits at 50/112 and 0 at
            // 100/112.
            Assert.AreEqual(50.0 / 112, ticks[0].position, 1e-9);
            Assert.AreEqual(100.0 / 112, ticks[4].position, 1e-9);
            CollectionAssert.AreEqual(new[] { "-50", "", "-25", "", "0" }, System.Array.ConvertAll(ticks, t => t.label));
        }

        [Test]
        public void AColourLedLightsTheColourOfTheRangeHoldingItsValue()
        {
            var a = Switch();
            var b = Switch();
            var led = new TeltaNexLEDColor();
            led.StateVariableItems = new[] { new StateVariableItem(a), new StateVariableItem(b) };
            // Each MinMaxColor covers one value range; here 0 lights red and 1 lights lime.
            led.MinMaxArray = new[]
            {
                new MinMaxColor { MinString = "0", MaxString = "0", Color = Color.Red },
                new MinMaxColor { MinString = "1", MaxString = "1", Color = Color.Lime },
            };

            b.UnitValue = 1;
            led.StateVariableValueChanged(null, b.ID);
            // Only the second parameter is set to 1; without an equation the LED uses the first
            // parameter, which matches the red range.
            Assert.AreEqual(Color.Red, led.CurrentColor, "without an equation the primary decides");

            // With Max(P) the highest of the two values, 1, decides, so the lime range applies.
            led.ValueEquation = "Max(P)";
            led.StateVariableValueChanged(null, b.ID);
            Assert.AreEqual(Color.Lime, led.CurrentColor);
        }

        [Test]
        public void ASegmentMeterLightsItsShareOfSegmentsInTheSectionColours()
        {
            // Lit segments scale with the level: 0.5 of 20 gives 10, and out-of-range levels clamp
            // to 0 and 20.
            var meter = new TeltaNexSegMeter { SegmentCount = 20 };
            Assert.AreEqual(0, meter.LitSegments(-0.2));
            Assert.AreEqual(10, meter.LitSegments(0.5));
            Assert.AreEqual(20, meter.LitSegments(1.3));
            // The expected section boundaries are segment 11 as the last of section 1 and 16 as
            // the last of section 2.
            Assert.AreEqual(meter.Section1Color, meter.SectionColor(11));
            Assert.AreEqual(meter.Section2Color, meter.SectionColor(12));
            Assert.AreEqual(meter.Section2Color, meter.SectionColor(16));
            Assert.AreEqual(meter.Section3Color, meter.SectionColor(17));
        }

        [Test]
        public void ForcingSetsEveryParameterToTheChosenOnesValue()
        {
            var a = Gain();
            var b = Gain();
            var c = Gain();
            a.UnitValue = -10;
            b.UnitValue = 3;
            c.UnitValue = -40;
            // Primary is a zero-based index into StateVariableItems; 1 picks the second parameter,
            // whose value is 3.
            var force = new ForceButton { Primary = 1 };
            force.StateVariableItems = new[] { new StateVariableItem(a), new StateVariableItem(b), new StateVariableItem(c) };

            // Force copies 3 onto the first and third parameters.
            force.Force();
            Assert.AreEqual(3.0, a.UnitValue);
            Assert.AreEqual(3.0, c.UnitValue);

            // Index 3 is past the three items, so Force changes nothing and the first parameter
            // stays 0.
            force.Primary = 3;
            a.UnitValue = 0;
            force.Force();
            Assert.AreEqual(0.0, a.UnitValue, "a column past the list forces nothing");
        }

        /// <summary>
        /// Records each ushort address map passed to Readdress, so a test can read which devices
        /// were swapped.
        /// </summary>
        private class Readdressable : IHProReaddressable
        {
            public readonly List<Dictionary<ushort, ushort>> Maps = new List<Dictionary<ushort, ushort>>();
            public bool IsLooseReaddressable() { return true; }
            public HashSet<Foundation.Interfaces.IVenueElementKey> GetReaddressableDeviceKeys() { return null; }
            public HashSet<Foundation.Interfaces.IVenueElementKey> GetReaddressableSubconfigKeys() { return null; }
            public void Readdress(Dictionary<Utilities.IQNetAddress, Utilities.IQNetAddress> addressMap) { }
            public void Readdress(Dictionary<ushort, ushort> addressMap) { Maps.Add(addressMap); }
        }

        private static Node Device(ushort address, string name)
        {
            return new Node(address, false, null) { Name = name };
        }

        [Test]
        public void DeviceFrameSwapsItsControlsToTheChosenDevice()
        {
            var control = new Readdressable();
            // The factory lambda supplies the controls to readdress; the panel is the container
            // the swapper works in.
            var swapper = new DeviceSwapperViewModel(() => new List<IHProReaddressable> { control }, new System.Windows.Forms.Panel());
            var chooser = (System.Windows.Forms.ComboBox)swapper.SwapperView();
            swapper.AddDevice(Device(10, "Amp A"));
            swapper.AddDevice(Device(20, "Amp B"));
            Assert.AreEqual(0, chooser.SelectedIndex, "the first device is the current one");
            Assert.IsEmpty(control.Maps);

            // Picking the second device readdresses the controls from 10 to 20.
            chooser.SelectedIndex = 1;
            Assert.AreEqual(20, control.Maps[0][10]);

            // Setting DeviceOrder, even to the same two devices, makes the top one current, which
            // readdresses from 20 back to 10.
            swapper.DeviceOrder = new System.Collections.ObjectModel.ReadOnlyCollection<Foundation.Interfaces.INameAndAddress>(
                new Foundation.Interfaces.INameAndAddress[] { swapper.DeviceOrder[0], swapper.DeviceOrder[1] });
            Assert.AreEqual(10, control.Maps[1][20], "a new order makes its topmost device current");
            Assert.AreEqual(0, chooser.SelectedIndex);
        }

        [Test]
        public void DeviceFrameTakesOnlyNewDevicesAndParametersOfItsCurrentDevice()
        {
            var swapper = new DeviceSwapperViewModel(() => new List<IHProReaddressable>(), new System.Windows.Forms.Panel());
            // With no devices listed any address is accepted, and the notify call adds it as the
            // first device.
            Assert.AreEqual(Foundation.Interfaces.ResultConclusion.Okay, swapper.CanAddNewDeviceReference(30).Conclusion, "an empty frame takes any device");
            Assert.IsTrue(swapper.NotifyOfNewDeviceReferenceAdded(30).Success);
            Assert.AreEqual(30, swapper.DeviceOrder[0].Address);

            // A device already listed is refused; a new address is accepted.
            Assert.AreEqual(Foundation.Interfaces.ResultConclusion.NotOkay, swapper.CanAddDevice(Device(30, "Amp")).Conclusion);
            Assert.AreEqual(Foundation.Interfaces.ResultConclusion.Okay, swapper.CanAddDevice(Device(31, "Amp")).Conclusion);
            swapper.AddDevice(Device(31, "Amp"));

            // The first item belongs to device 30, the current one; the second belongs to 31,
            // listed but not current.
            var items = new[] { new StateVariableItem(new Utilities.IQNetAddress(30, 0, 1), 1, 0), new StateVariableItem(new Utilities.IQNetAddress(31, 0, 1), 1, 0) };
            Assert.IsTrue(swapper.CanAddStateVariable(items[0]).Success);
            // One item from a non-current device makes the whole batch an Error.
            Assert.AreEqual(Foundation.Interfaces.ResultConclusion.Error, swapper.CanAddStateVariables(items).Conclusion, "parameters of a listed but not current device");
        }

        [Test]
        public void DeviceFrameKeepsItsDevicesAndCurrentDeviceInTheFile()
        {
            var swapper = new DeviceSwapperViewModel(() => new List<IHProReaddressable>(), new System.Windows.Forms.Panel());
            var chooser = (System.Windows.Forms.ComboBox)swapper.SwapperView();
            swapper.AddDevice(Device(10, "Amp A"));
            swapper.AddDevice(Device(20, "Amp B"));
            chooser.SelectedIndex = 1;

            // The block is written inside a ComplexProperties element followed by a sibling, to
            // check that FromXml stops at the block's end.
            var text = new System.IO.StringWriter();
            using (var w = new System.Xml.XmlTextWriter(text))
            {
                w.WriteStartElement("ComplexProperties");
                swapper.ToXml(w);
                w.WriteEndElement();
                w.WriteElementString("Next", "x");
            }
            var loaded = new DeviceSwapperViewModel(() => new List<IHProReaddressable>(), new System.Windows.Forms.Panel());
            var loadedChooser = (System.Windows.Forms.ComboBox)loaded.SwapperView();
            // The writer produced two top-level elements, so a Root wrapper is added for the
            // reader to accept the text.
            var r = new System.Xml.XmlTextReader(new System.IO.StringReader("<Root>" + text + "</Root>"));
            // FromXml is entered with the reader on the ComplexProperties start element.
            r.ReadToFollowing("ComplexProperties");
            loaded.FromXml(r);

            Assert.AreEqual(new ushort[] { 10, 20 }, new[] { loaded.DeviceOrder[0].Address, loaded.DeviceOrder[1].Address });
            Assert.AreEqual("Amp B", loaded.DeviceOrder[1].Name);
            Assert.AreEqual(1, loadedChooser.SelectedIndex);
            // The device order, names and chosen device are restored, and the reader is left just
            // before the following sibling.
            Assert.IsTrue(r.Read() && r.Name == "Next", "the reader stops at the end of the block");
        }

        [Test]
        public void ParametersAddedToAPlainWidgetReplaceItsOwnAndItsInfoListsThem()
        {
            var widget = new TeltaNexSVControl();
            Assert.IsNull(widget.StateVariableItemsInfo);
            var a = Gain();
            a.Name = "Gain";
            var b = Switch();
            b.Name = "Mute";
            // This earlier attachment is replaced by AddStateVariables rather than extended.
            widget.Attach(new StateVariableItem(Gain()));

            widget.AddStateVariables(new List<StateVariableItem> { new StateVariableItem(a), new StateVariableItem(b) });

            Assert.AreEqual(new[] { a, b }, Array.ConvertAll(widget.StateVariableItems, i => i.SV));
            // The info lists the parameter names one per line, joined with a newline and no
            // trailing break.
            Assert.AreEqual("Gain\nMute", widget.StateVariableItemsInfo);
        }

        [Test]
        public void DeviceFrameRefusesOtherFramesAndParametersOfOtherDevicesInsideIt()
        {
            var frame = new TeltaNexDeviceFrame();
            var inner = new TeltaNexPanel();
            // The SV control sits two levels down, inside a panel that sits inside a frame.
            frame.Controls.Add(inner);
            var control = new TeltaNexSVControl();
            inner.Controls.Add(control);

            // Asking to place another frame anywhere inside a frame gives an Error whose
            // explanation mentions nesting; ordinary controls are allowed.
            var nested = ControlFilteringHelper.IsControlAllowedInThisContext(typeof(TeltaNexDeviceFrame).FullName, null, inner);
            Assert.AreEqual(Foundation.Interfaces.ResultConclusion.Error, nested.Conclusion);
            StringAssert.Contains("cannot be nested", nested.AggregatedExplanation);
            Assert.IsTrue(ControlFilteringHelper.IsControlAllowedInThisContext(typeof(TeltaNexSVControl).FullName, null, inner).Success);

            // The frame lists device 10, so only parameters at that address are allowed for
            // controls inside it.
            frame.AddDevice(Device(10, "Amp A"));
            var own = new List<StateVariableItem> { new StateVariableItem(new Utilities.IQNetAddress(10, 0, 1), 1, 0) };
            var other = new List<StateVariableItem> { new StateVariableItem(new Utilities.IQNetAddress(11, 0, 1), 1, 0) };
            Assert.IsTrue(ControlFilteringHelper.AreTheseStateVariablesAllowedInThisContext(own, control).Success);
            Assert.IsFalse(ControlFilteringHelper.AreTheseStateVariablesAllowedInThisContext(other, control).Success);
            Assert.IsTrue(ControlFilteringHelper.AreTheseStateVariablesAllowedInThisContext(other, new TeltaNexSVControl()).Success, "outside any frame");
        }
        /// <summary>
        /// A toolbox entry with its display name; the menu filters by type and name.
        /// </summary>
        private static System.Drawing.Design.ToolboxItem Tool(Type type, string displayName)
        {
            return new System.Drawing.Design.ToolboxItem(type) { DisplayName = displayName };
        }

        [Test]
        public void ParameterMenuOffersTheWidgetsThatEveryChosenParameterCanUse()
        {
            // Three entries share the SV control type; the Combo Box entry deliberately uses the
            // panel type.
            var basic = new System.Drawing.Design.ToolboxItemCollection(new[]
            {
                Tool(typeof(TeltaNexSVControl), "Text Box"),
                Tool(typeof(TeltaNexSVControl), "Fader - Vertical"),
                Tool(typeof(TeltaNexSVControl), "Text Label"),
                Tool(typeof(TeltaNexPanel), "Combo Box"),
            });
            // The mocked toolbox returns the Basic category, and the mocked designer host hands
            // out that toolbox.
            var toolbox = new Moq.Mock<System.Drawing.Design.IToolboxService>();
            toolbox.Setup(t => t.GetToolboxItems("Basic")).Returns(basic);
            var host = new Moq.Mock<System.ComponentModel.Design.IDesignerHost>();
            host.Setup(h => h.GetService(typeof(System.Drawing.Design.IToolboxService))).Returns(toolbox.Object);
            var menu = new StateVariableControlContextMenu(host.Object);
            var text = new StateVariable(0x100, 6, null) { DataType = eSvValueTypes.String };

            var forGain = menu.CreateControlMenuItems(new List<StateVariable> { Gain() }, Point.Empty);
            // For a gain parameter only Text Box and Fader - Vertical are offered; Text Label and
            // the panel-typed entry are left out.
            Assert.AreEqual(new[] { "Text Box", "Fader - Vertical" }, forGain.ConvertAll(i => i.Text), "a panel is no parameter widget");

            // A string parameter added alongside the gain narrows the choice to widgets that suit
            // both.
            var forBoth = menu.CreateControlMenuItems(new List<StateVariable> { Gain(), text }, Point.Empty);
            Assert.AreEqual(new[] { "Text Box" }, forBoth.ConvertAll(i => i.Text));
            Assert.IsInstanceOf<SVToolStripMenuItem>(forBoth[0]);
            Assert.IsFalse(((SVToolStripMenuItem)forBoth[0]).IsMultipleControl);
        }

        [Test]
        public void AnEmptyFaderCapImageOpensTheImagePickerAndTakesTheImagePicked()
        {
            var picked = new Bitmap(8, 4);
            // As the picker's Browse does with the file chosen.
            var provider = ProviderWhoseImagePickerTakes("_Image", picked, ResType.FILE);

            object value = new SliderImageEditor().EditValue(Moq.Mock.Of<System.ComponentModel.ITypeDescriptorContext>(), provider, null);

            Assert.AreSame(picked, value);
        }

        [Test]
        public void AnEmptyFaderCapImageInfoOpensTheImagePickerAndTakesTheCapPicked()
        {
            const string cap = "TELTANEX.VALRIBEX.Controls.Images.Faders.Slider1.png";
            // As the picker's tile click does with the cap clicked.
            var provider = ProviderWhoseImagePickerTakes("_ResourceName", cap, ResType.THIS_DLL);

            var value = new SliderImageInfoEditor().EditValue(Moq.Mock.Of<System.ComponentModel.ITypeDescriptorContext>(), provider, null) as ImageInfoItem;

            Assert.IsNotNull(value);
            Assert.AreEqual(cap, value.ResourceName);
        }

        // The designer's editor service, whose image picker is closed with OK after the picked
        // value is set in the given field.
        private static IServiceProvider ProviderWhoseImagePickerTakes(string field, object picked, ResType resType)
        {
            // ShowDialog is mocked to set the picked value on the picker form by reflection and
            // then return OK, as if the user had chosen.
            var editorService = new Moq.Mock<System.Windows.Forms.Design.IWindowsFormsEditorService>();
            editorService.Setup(s => s.ShowDialog(Moq.It.IsAny<System.Windows.Forms.Form>()))
                .Returns((System.Windows.Forms.Form picker) =>
                {
                    // The field is looked up by its name on the form's concrete type, so the name
                    // must match a public field there.
                    picker.GetType().GetField(field).SetValue(picker, picked);
                    picker.GetType().GetField("_ResType").SetValue(picker, resType);
                    return System.Windows.Forms.DialogResult.OK;
                });
            var provider = new Moq.Mock<IServiceProvider>();
            provider.Setup(p => p.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))).Returns(editorService.Object);
            return provider.Object;
        }
    }

    /// <summary>
    /// Panel tests: XML round trips, background painting for transparent children, and the region
    /// editing dialogs.
    /// </summary>
    [TestFixture]
    public class TELTANEXVALRIBEXPanelTests
    {
        /// <summary>
        /// Saves a panel inside a Control element and loads it into a new instance of the same
        /// type.
        /// </summary>
        private static T Reload<T>(T panel) where T : TeltaNexPanel, new()
        {
            var sw = new System.IO.StringWriter();
            var w = new System.Xml.XmlTextWriter(sw);
            w.WriteStartElement("Control");
            panel.ToXml(w);
            w.WriteEndElement();
            // Flush is needed because the writer is never disposed; without it the text could be
            // incomplete.
            w.Flush();
            var r = new System.Xml.XmlTextReader(new System.IO.StringReader(sw.ToString()));
            // Moves the reader onto the Control start element before FromXml reads it.
            r.Read();
            var copy = new T();
            copy.FromXml(r);
            return copy;
        }

        [Test]
        public void APanelFileKeepsNestedPanelsAndTheirWidgets()
        {
            // Two levels of nesting, with colour, position and size to check after the round trip.
            var outer = new TeltaNexPanel { CtrlName = "Outer", Size = new Size(200, 150) };
            var inner = new TeltaNexPanel { CtrlName = "Inner", Location = new Point(10, 20), Size = new Size(80, 60), BackColor = Color.Red };
            inner.Controls.Add(new TeltaNexControl { CtrlName = "Knob", Location = new Point(5, 6), Size = new Size(30, 30) });
            outer.Controls.Add(inner);

            var copy = Reload(outer);

            Assert.AreEqual(new Size(200, 150), copy.Size);
            Assert.AreEqual(1, copy.Controls.Count);
            var innerCopy = copy.Controls[0] as TeltaNexPanel;
            Assert.IsNotNull(innerCopy);
            Assert.AreEqual("Inner", innerCopy.CtrlName);
            Assert.AreEqual(new Rectangle(10, 20, 80, 60), innerCopy.Bounds);
            Assert.AreEqual(Color.Red.ToArgb(), innerCopy.BackColor.ToArgb());
            // The loaded inner panel keeps its ParentID, which its children refer to.
            Assert.AreEqual(inner.ParentID, innerCopy.ParentID, "a loaded panel keeps its id, which its children name");
            var knob = innerCopy.Controls.Cast<System.Windows.Forms.Control>().Single() as TeltaNexControl;
            Assert.AreEqual("Knob", knob.CtrlName);
            Assert.AreEqual(new Point(5, 6), knob.Location);
        }

        [Test]
        public void AWidgetPanelFileKeepsItsGraphAndTheParameterEachWidgetFollows()
        {
            var panel = new TeltaNexWidgetPanel { CtrlName = "Widgets", Size = new Size(100, 100), GraphName = "EQ 1", GraphCollaboration = WidgetCollaborationType.DYNAMIC };
            var pot = new TeltaNexPot { CtrlName = "Gain" };
            panel.Controls.Add(pot);
            panel.FixupWidgetAssignment("Gain", "Gain", pot);
            // The nub index is set on the field after assignment so the test can check it survives
            // as ParamNubIndex.
            panel.WidgetAssignments[0]._paramNubIdx = 7;

            var copy = Reload(panel);

            Assert.AreEqual("EQ 1", copy.GraphName);
            Assert.AreEqual(WidgetCollaborationType.DYNAMIC, copy.GraphCollaboration);
            WidgetAssignment assignment = copy.WidgetAssignments.Single();
            Assert.AreEqual("Gain", assignment.ControlName);
            Assert.AreEqual(7u, assignment.ParamNubIndex);
            // The loaded assignment points to the loaded pot, not only to its name.
            Assert.AreSame(copy.Controls[0], assignment._control, "the loaded widget is the one that follows");
        }

        [Test]
        public void AContainerLendsWhatLiesUnderAChildToIt()
        {
            // The child sits at (10,10); its 20 by 20 bitmap is filled with what lies beneath it
            // on each container.
            var child = new System.Windows.Forms.Label { Location = new Point(10, 10), Size = new Size(20, 20) };
            var panel = new TeltaNexPanel { Size = new Size(100, 100), BackColor = Color.Blue };
            panel.Controls.Add(child);
            using (var bm = new Bitmap(20, 20))
            {
                panel.PaintTransparentBackground(child, bm);
                Assert.AreEqual(Color.Blue.ToArgb(), bm.GetPixel(5, 5).ToArgb());

                // For a label not on the panel nothing is painted, so the pixel still shows the
                // blue left by the previous call.
                panel.PaintTransparentBackground(new System.Windows.Forms.Label(), bm);
                Assert.AreEqual(Color.Blue.ToArgb(), bm.GetPixel(5, 5).ToArgb(), "a control not on the panel gets nothing");
            }

            // A form and a tab page also fill the bitmap with their own back colour.
            using (var form = new TeltaNexFormBase { BackColor = Color.Green })
            using (var bm = new Bitmap(20, 20))
            {
                form.PaintTransparentBackground(child, bm);
                Assert.AreEqual(Color.Green.ToArgb(), bm.GetPixel(5, 5).ToArgb());
            }

            var page = new TeltaNexTabPage2 { BackColor = Color.Yellow };
            using (var bm = new Bitmap(20, 20))
            {
                page.PaintTransparentBackground(child, bm);
                Assert.AreEqual(Color.Yellow.ToArgb(), bm.GetPixel(5, 5).ToArgb());
            }
        }

        /// <summary>A region whose outline a test reads, with the undo steps it was given.</summary>
        private class Region : IHProRegionButton
        {
            /// <summary>
            /// A 101 by 51 control gives the region bounds of 0..100 by 0..50 seen in the wizard's
            /// expected points.
            /// </summary>
            public readonly TeltaNexControl Control = new TeltaNexControl { Size = new Size(101, 51) };
            public readonly List<Point[]> Undos = new List<Point[]>();
            public TeltaNexControl DesignerControl { get { return Control; } }
            public Point[] Vertices { get; set; }
            public bool HitTest(int xx, int yy) { return false; }
            public VertexOperation GetVertexOperation(Point pnt) { return VertexOperation.NONE; }
            public void DoVertexOperation() { }
            /// <summary>
            /// Keeps only the original vertices, which the test compares with the outline held
            /// before the change.
            /// </summary>
            public void MakeVertexChangeUndo(Point[] origVerts, Point[] newVerts) { Undos.Add(origVerts); }
        }

        /// <summary>
        /// The form is shown so its OK button can be clicked, then closed.
        /// </summary>
        private static void PressOk(System.Windows.Forms.Form form)
        {
            form.Show();
            form.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
            form.Close();
        }

        [Test]
        public void TheRegionWizardFillsTheBoundsWithTheChosenShape()
        {
            // The starting triangle is replaced, not reshaped; only the bounds and the chosen
            // shape decide the result.
            var region = new Region { Vertices = new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10) } };
            Point[] before = region.Vertices;
            using (var wizard = new RegionWizard(region))
            {
                wizard.Controls.OfType<System.Windows.Forms.ComboBox>().Single().SelectedItem = "Polygon";
                wizard.Controls.OfType<System.Windows.Forms.NumericUpDown>().Single().Value = 4;
                PressOk(wizard);
            }

            // A four-sided polygon fills the 0..100 by 0..50 bounds as a diamond through the edge
            // midpoints.
            CollectionAssert.AreEqual(new[] { new Point(50, 0), new Point(100, 25), new Point(50, 50), new Point(0, 25) }, region.Vertices);
            Assert.AreSame(before, region.Undos.Single(), "the change can be undone");
        }

        [Test]
        public void TheTransformToolTurnsAndScalesTheOutlineAboutItsCentre()
        {
            // A 40 by 20 rectangle centred on (20,10).
            var region = new Region { Vertices = new[] { new Point(0, 0), new Point(40, 0), new Point(40, 20), new Point(0, 20) } };
            using (var tool = new RegionTransformForm(region))
            {
                var boxes = tool.Controls.OfType<System.Windows.Forms.NumericUpDown>().ToArray();
                // The first box is set to 50 and the third to 90.
                boxes[0].Value = 50;
                boxes[2].Value = 90;
                PressOk(tool);
            }

            // The expected corners match halving the width and then a quarter turn about (20,10).
            // Corner (0,0) lies at (-20,-10) from the centre, becomes (-10,-10) when halved, and
            // (10,-10) after the turn, giving (30,0). One undo step is recorded.
            CollectionAssert.AreEqual(new[] { new Point(30, 0), new Point(30, 20), new Point(10, 20), new Point(10, 0) }, region.Vertices);
            Assert.AreEqual(1, region.Undos.Count);
        }
    }
}
