/*
 * Exercises the parametric EQ model, using fixed-size graphs with bands wired into a single
 * channel by the Channel helper. Three tests read computed gain, either summed over a channel or
 * from a single curve. The last two hit-test the centre nub at a pixel position and drag it. Every
 * test calls Channel before any gain, hit-test or drag call, so each band is linked to the graph
 * and channel that are then queried.
 */
using System;
using System.Drawing;
using EQGraphControl;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsEqTests
    {
        /// <summary>
        /// Numbers the bands by their position from 0 and links each one to both the graph and the
        /// channel. It then replaces the graph's channel list with this one channel, so any channel
        /// set earlier on that graph is dropped.
        /// </summary>
        private static EQChannel Channel(EQGraph graph, params ParametricEQCurve[] curves)
        {
            var channel = new EQChannel { ChannelLabel = "Ch. 1" };
            for (int i = 0; i < curves.Length; i++)
            {
                curves[i].BandNumber = i;
                curves[i].ParentGraph = graph;
                curves[i].ParentChannel = channel;
            }
            channel.Curves = curves;
            channel.ParentGraph = graph;
            graph.Channels = new[] { channel };
            return channel;
        }

        [Test]
        public void ABandsCurvePeaksAtItsCentreAndHalvesAtItsBandEdges()
        {
            var graph = new EQGraph { Size = new Size(570, 260) };
            var band = new ParametricEQCurve { CenterFreq = 1000, GainDB = 6, Q = 1.41 };
            var channel = Channel(graph, band);

            // Distance in octaves from the centre to each band edge for Q = 1.41, computed as
            // log2(1/(2Q) + sqrt(1/(4Q²) + 1)). That gives log2(0.3546 + 1.0610) ≈ 0.5014, so the
            // edges sit near 1415.6 Hz and 706.4 Hz, where 3 dB is expected.
            double halfBw = Math.Log(1 / (2 * 1.41) + Math.Sqrt(1 / (4 * 1.41 * 1.41) + 1)) / Math.Log(2);

            Assert.AreEqual(6.0, channel.CalcGain(1000), 1e-9);
            Assert.AreEqual(3.0, channel.CalcGain(1000 * Math.Pow(2, halfBw)), 1e-6);
            Assert.AreEqual(3.0, channel.CalcGain(1000 / Math.Pow(2, halfBw)), 1e-6);
            // 20 Hz lies several octaves below the centre, so the peak's residual gain there must
            // be under 0.05 dB.
            Assert.AreEqual(0.0, channel.CalcGain(20), 0.05);
        }

        [Test]
        public void AChannelSumsOnlyItsActiveBands()
        {
            var graph = new EQGraph { Size = new Size(570, 260) };
            var low = new ParametricEQCurve { CenterFreq = 100, GainDB = -4, Q = 2 };
            var high = new ParametricEQCurve { CenterFreq = 5000, GainDB = 5, Q = 2 };
            var channel = Channel(graph, low, high);

            // At 100 Hz the 5 kHz band adds less than 0.01 dB, so the low band's gain alone is
            // read.
            Assert.AreEqual(-4.0, channel.CalcGain(100), 0.01);
            high.Active = false;
            // With the high band off, 5 kHz is far from the low band, so the sum is near zero.
            Assert.AreEqual(0.0, channel.CalcGain(5000), 0.01);
            channel.Active = false;
            // A deactivated channel is compared with no tolerance, so it must give exactly 0.
            Assert.AreEqual(0.0, channel.CalcGain(100));
        }

        [Test]
        public void ShelvesLiftOneSideOfTheirCorner()
        {
            var graph = new EQGraph { Size = new Size(570, 260) };
            // The shelf kind is selected only by the short type label string, and these bands set
            // no Q.
            var lowShelf = new ParametricEQCurve { FilterTypeLabelShort = "LPSh2", CenterFreq = 200, GainDB = 6 };
            var highShelf = new ParametricEQCurve { FilterTypeLabelShort = "HPSh2", CenterFreq = 200, GainDB = 6 };
            Channel(graph, lowShelf, highShelf);

            Assert.AreEqual(6.0, lowShelf.ComputeGainDB(20), 0.05);
            Assert.AreEqual(0.0, lowShelf.ComputeGainDB(20000), 0.05);
            Assert.AreEqual(0.0, highShelf.ComputeGainDB(20), 0.05);
            Assert.AreEqual(6.0, highShelf.ComputeGainDB(20000), 0.05);
            // At its corner frequency the shelf must give exactly half its 6 dB gain.
            Assert.AreEqual(3.0, lowShelf.ComputeGainDB(200), 1e-9);
        }

        [Test]
        public void DraggingTheCentreNubMovesFrequencyAndGain()
        {
            var graph = new EQGraph { Size = new Size(570, 260) };
            var band = new ParametricEQCurve { CenterFreq = 1000, GainDB = 0, Q = 1 };
            Channel(graph, band);
            // The centre nub's pixel comes from the graph's own frequency and gain conversions,
            // rounded because hit-testing takes integers.
            int x = (int)Math.Round(graph.ConvertFreqToX(1000));
            int y = (int)Math.Round(graph.ConvertGainToY(0));

            Assert.IsTrue(band.PointOnNubs(x, y, true));
            Assert.AreEqual(ParametricEQCurve.SelectedNub.CENTER_NUB, band.OverNub);
            // Moves the pointer 40 px along x and 30 px toward lower y from the nub.
            band.Drag(x + 40, y - 30);

            // Frequency and gain must equal the inverse conversion of the new pixel, so nothing is
            // snapped or clamped at this position.
            Assert.AreEqual(graph.ConvertXToFreq(x + 40), band.CenterFreq, 1e-9);
            Assert.AreEqual(graph.ConvertYToGain(y - 30), band.GainDB, 1e-9);
        }

        [Test]
        public void AReadOnlyBandIgnoresDragging()
        {
            var graph = new EQGraph { Size = new Size(570, 260) };
            var band = new ParametricEQCurve { CenterFreq = 1000, GainDB = 0, IsWriteable = false };
            Channel(graph, band);
            int x = (int)Math.Round(graph.ConvertFreqToX(1000));
            int y = (int)Math.Round(graph.ConvertGainToY(0));

            // The hit test still runs first, so Drag has a nub to act on, and the asserts check
            // that neither value changed.
            band.PointOnNubs(x, y, true);
            band.Drag(x + 40, y - 30);

            Assert.AreEqual(1000, band.CenterFreq);
            Assert.AreEqual(0, band.GainDB);
        }
    }
}
