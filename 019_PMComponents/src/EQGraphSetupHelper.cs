/*
 * Configures an EQ graph control with fixed colors, fonts, axis limits and grid spacing, then
 * gives it one channel that holds the requested number of parametric curves, each also added to
 * the graph's child controls. The array-shading variant runs that same setup and then recolors the
 * first five curves one by one, leaving any further curves gray. The band-data helpers walk
 * bandpasses, and for each one associated with channel data they look up that channel's bands and
 * store them under a key built from the channel data. The first entry is kept when a key repeats,
 * and an optional callback receives each such associated bandpass.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using Storage.Band;

namespace PMComponents
{
  public static class EQGraphSetupHelper
  {
    /// <summary>
    /// Call this before anything reads eqGraph.Channels, because it replaces Channels with a
    /// single-element array; a negative numberOfCurves makes the array allocation in CreateEQCurves
    /// throw.
    /// </summary>
    public static void SetupEqGraph(TeltaNexEQGraph eqGraph, int numberOfCurves)
    {
      eqGraph.IsContainedInFormsHost = true;
      eqGraph.ShowGrid = true;
      eqGraph.ForeColor = Color.FromArgb(172, 172, 220);
      eqGraph.BackColor = Color.FromArgb(9, 9, 42);
      eqGraph.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular);
      eqGraph.MarginWidth = 20;
      eqGraph.MarginHeight = 15;
      eqGraph.GridColor = Color.FromArgb(34, 61, 111);
      eqGraph.TickColor = Color.FromArgb(221, 221, 255);
      eqGraph.CenterlineColor = Color.FromArgb(169, 169, 200);
      eqGraph.ColorScheme = CurveColorScheme.Monochrome;
      eqGraph.NubDiameterEx = 12F;
      eqGraph.NubDiameter = 10F;
      // The frequency axis spans 20 to 20000 and the gain axis spans -24 to +24, in the graph's
      // own units.
      eqGraph.MinFreq = 20;
      eqGraph.MaxFreq = 20000;
      eqGraph.MinGain = -24;
      eqGraph.MaxGain = 24;
      eqGraph.VertGridsPerPow = 10;
      eqGraph.VertTicksPerPow = 4;
      eqGraph.HorizGridEachDb = 3;
      eqGraph.HorizTickEachDb = 6;
      // This is the one default curve color; CreateEQCurves also assigns the same ARGB value to
      // each curve directly.
      eqGraph.CurveColors = new[]
      {
        Color.FromArgb(200, 86, 86, 255)
      };
      eqGraph.PeqFillStyle = CurveFillStyle.UPPER;
      eqGraph.PeqLabelCurves = true;
      eqGraph.BpLabelCurves = false;
      eqGraph.CurveFont = new Font("Estrangelo Edessa", 9.75F, FontStyle.Regular);
      eqGraph.ShowBlocks = true;
      eqGraph.BlockWidth = 50;
      eqGraph.BlockHeight = 50;
      eqGraph.BlockFont = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular);
      eqGraph.ShowCompositeCurve = false;
      eqGraph.ShowSumCurves = true;
      eqGraph.SumCurveColor = Color.FromArgb(200, 200, 255);
      eqGraph.SumCurveThickness = 2;
      eqGraph.NubThickness = 2;
      eqGraph.FrequecnyBlockDragRestrictInPixels = 50;

      // The single channel is numbered 0, so every curve created below takes ChannelNumber 0.
      var eqChan = new EQChannel
      {
        Active = true,
        BandpassGain = 0D,
        ChannelLabel = "Ch. 1",
        ChannelNumber = 0,
        ConvertToCustomAction = ControlConvertCustom.ControlNoActionTaken,
      };
      // Curves are built only after the channel exists, because each curve stores the channel as
      // its parent.
      eqChan.Curves = CreateEQCurves(eqGraph, eqChan, numberOfCurves);
      eqChan.ParentGraph = eqGraph;
      eqChan.SumCurveColor = Color.FromArgb(200, 200, 255);
      eqChan.SumCurveStale = true;
      eqChan.SumCurveThickness = 2;

      eqGraph.Channels = new[]
      {
        eqChan
      };
    }

    /// <summary>
    /// Relies on SetupEqGraph having filled Channels[0]; with numberOfCurves of 7, curves 0 to 4
    /// get the five distinct colors and curves 5 and 6 get the gray default.
    /// </summary>
    public static void SetupEqGraphForArrayShading(TeltaNexEQGraph eqGraph, int numberOfCurves)
    {
      SetupEqGraph(eqGraph, numberOfCurves);

      for (int idx = 0; idx < eqGraph.Channels[0].CurveCount; idx++)
      {
        switch (idx)
        {
          case 0:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 63, 63, 171);
            break;
          case 1:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 63, 177, 63);
            break;
          case 2:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 189, 189, 5);
            break;
          case 3:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 197, 129, 63);
            break;
          case 4:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 171, 63, 63);
            break;
          default:
            eqGraph.Channels[0].Curves[idx].Color = Color.FromArgb(200, 170, 170, 170);
            break;
        }
      }
    }

    /// <summary>
    /// Index idx gives BandNumber and CurveIndex idx plus a one-based label and name, so idx 2
    /// yields label "3" and name parametricEQCurve3; because each curve is added to
    /// eqGraph.Controls, calling this twice on one graph adds a second set of child controls.
    /// </summary>
    private static TeltaNexEQCurve[] CreateEQCurves(TeltaNexEQGraph eqGraph, EQChannel eqChan, int numberOfCurves)
    {
      var curves = new TeltaNexEQCurve[numberOfCurves];

      for (int idx = 0; idx < curves.Length; idx++)
      {
        var newCurve = new TeltaNexParametricEQCurve
        {
          BandNumber = idx,
          ChannelNumber = eqChan.ChannelNumber,
          Color = Color.FromArgb(200, 86, 86, 255),
          ConvertToCustomAction = ControlConvertCustom.ControlNoActionTaken,
          CurveIndex = idx,
          CurveLabel = (idx + 1).ToString(),
          Name = $"parametricEQCurve{idx + 1}",
          ParentChannel = eqChan,
          ParentGraph = eqGraph
        };
        curves[idx] = newCurve;
        eqGraph.Controls.Add(newCurve);
      }

      return curves;
    }

    /// <summary>
    /// The callback receives the associated bandpass, not the outer one passed to CollectBandData.
    /// </summary>
    public delegate void AddBandpassMonitoringDataDelegate(IBandpass bp);

    /// <summary>
    /// Results accumulate in the caller's dictionary, so entries from earlier calls stay and are
    /// never overwritten.
    /// </summary>
    public static void PopulateEQBandData(IEnumerable<IBandpass> bandpasses, Dictionary<BandGroupIndex, BandGroup> eqBandData, AddBandpassMonitoringDataDelegate addBandpassMonitorData = null)
    {
      foreach (IBandpass bp in bandpasses)
      {
        CollectBandData(bp, eqBandData, addBandpassMonitorData);
      }
    }

    public static void CollectBandData(IBandpass bandpass, Dictionary<BandGroupIndex, BandGroup> eqBandData, AddBandpassMonitoringDataDelegate addBandpassMonitorData = null)
    {
      // Bandpasses whose associated object is not channel data are skipped entirely, and the
      // callback does not run for them.
      var ChannelData = bandpass.AssociatedBandpass as IChannelData;

      if (ChannelData != null)
      {
        var eqBand = PMAmplifierSVTable.GetBandsForChannel(ChannelData.DeviceKey, ChannelData.ChannelNumber);
        // An empty band list is not stored, but the callback below still runs for this bandpass.
        if (eqBand.Count > 0)
        {
          var bandgourpindex = new BandGroupIndex(ChannelData);
          // The first band group stored for a key wins; whether a later bandpass maps to the same
          // key depends on BandGroupIndex equality.
          if (!eqBandData.ContainsKey(bandgourpindex))
          {
            eqBandData.Add(bandgourpindex, eqBand);
          }
        }
    
        if (addBandpassMonitorData !=null)
        {
          addBandpassMonitorData(bandpass.AssociatedBandpass);
        }
      }
    }

  }
}
