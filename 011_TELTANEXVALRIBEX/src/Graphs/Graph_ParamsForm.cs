/*
 * Dialog that edits the channel and curve layout of a TeltaNexEQGraph and assigns address
 * parameters to its channels and curves. The Graph setter must run before the form loads, because
 * Load and every handler read _graph; the setter also snapshots the graph into a CancelInfo. Load
 * fills the channel combo, and selecting a channel sets _channel and _curves and rebuilds the
 * curve combo. Channel Setup applies count changes through AddRemoveChannels or AddRemoveCurves
 * and then refreshes the combos. OK validates the assignments and records an undo command, while
 * Cancel writes the snapshot back into the graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Foundation;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using DialogResult = System.Windows.Forms.DialogResult;

namespace TELTANEX.VALRIBEX.Graphs
{
  public class Graph_ParamsForm : Form
  {
    /// <summary>
    /// Threshold on the total curve count (channels times curves per channel) above which OK asks
    /// for confirmation. For example, 4 channels with 16 curves each give 64 and pass silently,
    /// while 5 channels with 16 curves each give 80 and prompt.
    /// </summary>
    private const int CURVE_BOUNDARY = 64;
    private System.ComponentModel.IContainer components;
    private Button okButton;
    private Button setupButton;
    private ComboBox channelCombo;
    private Label label1;
    private Button setupChannelButton;
    private Button Cancel_Button;
    private Button resetGraphButton;
    private Button helpButton;
    private Label label3;
    private ComboBox curveCombo;
    private Button setupCurveButton;
    private TeltaNexBackground teltaNexBackground1;
    private GroupBox groupBox1;
    private TeltaNexEQGraph _graph;
    /// <summary>
    /// Built once in the Graph setter and used only by Cancel_Button_Click to restore the graph.
    /// </summary>
    private CancelInfo _cancelInfo;
    /// <summary>
    /// Currently selected channel and its curve array, set by channelCombo_SelectedIndexChanged and
    /// AddRemoveCurves; both are null when nothing is selected. curveCombo items are added in
    /// _curves order, so a combo index is also an index into _curves.
    /// </summary>
    private EQChannel _channel;
    private TeltaNexEQCurve[] _curves;
    private int _numChannels;
    /// <summary>
    /// Per-channel curve counts shown in and read back from SpawnGraphForm. FillInChannelCombo
    /// recounts them from the graph, and the values from the last channel that has curves win.
    /// </summary>
    private int _numParametricCurvesPerChannel;
    private int _numCrossoverCurvesPerChannel;
    private int _numDeEsserCurvesPerChannel;
    private int _numFIRCurvesPerChannel;
    private bool _bandpassInSelector = false;
    private CurveColorScheme _curveColorScheme;

    /// <summary>
    /// Plain holder for the graph state that Cancel restores: the channel list plus the color
    /// scheme and the four per-channel counts.
    /// </summary>
    internal class CancelInfo
    {
      private int _numParametricCurvesPerChannel;
      private int _numCrossoverCurvesPerChannel;
      private int _numDeEsserCurvesPerChannel;
      private int _numFIRCurvesPerChannel;
      private CurveColorScheme _curveColorScheme;
      private List<EQChannel> _origChannels;

      /// <summary>
      /// Stores the list reference as given; the Graph setter passes a list of new EQChannel
      /// objects built from the graph's channels.
      /// </summary>
      public CancelInfo(List<EQChannel> channels, CurveColorScheme scheme, int parameteric, int crossover, int desser, int fir)
      {
        _origChannels = channels;
        _curveColorScheme = scheme;
        _numParametricCurvesPerChannel = parameteric;
        _numCrossoverCurvesPerChannel = crossover;
        _numDeEsserCurvesPerChannel = desser;
        _numFIRCurvesPerChannel = fir;
      }

      public List<EQChannel> OrigChannels
      {
        get { return _origChannels; }
        set { _origChannels = value; }
      }

      public CurveColorScheme ColorScheme
      {
        get { return _curveColorScheme; }
        set { _curveColorScheme = value; }
      }

      public int NumParametricCurvesPerChannel
      {
        get { return _numParametricCurvesPerChannel; }
        set { _numParametricCurvesPerChannel = value; }
      }

      public int NumCrossoverCurvesPerChannel
      {
        get { return _numCrossoverCurvesPerChannel; }
        set { _numCrossoverCurvesPerChannel = value; }
      }

      public int NumDeEsserCurvesPerChannel
      {
        get { return _numDeEsserCurvesPerChannel; }
        set { _numDeEsserCurvesPerChannel = value; }
      }

      public int NumFIRCurvesPerChannel
      {
        get { return _numFIRCurvesPerChannel; }
        set { _numFIRCurvesPerChannel = value; }
      }
    }

    public Graph_ParamsForm()
    {
      InitializeComponent();
    }

    public TeltaNexEQGraph Graph
    {
      get { return _graph; }
      // Takes the graph and builds the Cancel snapshot from it: each channel is passed to the
      // EQChannel constructor, and the results, the color scheme and the four counts go into a new
      // CancelInfo. The snapshot is replaced every time the property is set.
      set
      {
        _graph = value;
        _numChannels = _graph.Channels.Length;

        List<EQChannel> channels = new List<EQChannel>();
        if (_graph.Channels != null)
        {
          EQChannel eqChannel;
          foreach (EQChannel chan in _graph.Channels)
          {
            eqChannel = new EQChannel(chan);
            channels.Add(eqChannel);
          }
        }

        _cancelInfo = new CancelInfo(channels, _graph.ColorScheme, _graph.NumParametricCurvesPerChannel,
          _graph.NumCrossoverCurvesPerChannel,  _graph.NumDeEsserCurvesPerChannel, _graph.NumFIRCurvesPerChannel);
      }
    }

    public int NumChannels
    {
      get { return _numChannels; }
      // Accepts only 1 to 16; any other value, such as 0 or 17, is ignored and leaves the previous
      // count in place.
      set
      {
        if ((value > 0) && (value <= 16))
        {
          _numChannels = value;
        }
      }
    }

    /// <summary>
    /// These properties let a caller seed the values shown by Channel Setup. On load,
    /// FillInChannelCombo overwrites the curve counts whenever the graph has a channel with curves.
    /// </summary>
    public int NumParametricCurvesPerChannel
    {
      get { return _numParametricCurvesPerChannel; }
      set { _numParametricCurvesPerChannel = value; }
    }

    public int NumCrossoverCurvesPerChannel
    {
      get { return _numCrossoverCurvesPerChannel; }
      set { _numCrossoverCurvesPerChannel = value; }
    }

    public int NumDeEsserCurvesPerChannel
    {
      get { return _numDeEsserCurvesPerChannel; }
      set { _numDeEsserCurvesPerChannel = value; }
    }

    public int NumFIRCurvesPerChannel
    {
      get { return _numFIRCurvesPerChannel; }
      set { _numFIRCurvesPerChannel = value; }
    }

    public bool BandpassInSelector
    {
      get { return _bandpassInSelector; }
      set { _bandpassInSelector = value; }
    }

    public CurveColorScheme CurveColorScheme
    {
      get { return _curveColorScheme; }
      set { _curveColorScheme = value; }
    }

    /// <summary>
    /// Clears curves first, then fills channels; selecting channel 0 there triggers the curve combo
    /// rebuild.
    /// </summary>
    private void Graph_ParamsForm_Load(object sender, EventArgs e)
    {
      curveCombo.Items.Clear();
      curveCombo.Enabled = true;
      FillInChannelCombo();
    }

    /// <summary>
    /// Rebuilds the channel list from _graph.Channels. An empty or null array clears the selection
    /// and disables every channel and curve control, while a non-empty one enables them and adds
    /// one entry per channel.
    /// </summary>
    private void FillInChannelCombo()
    {
      channelCombo.Items.Clear();

      if ((_graph.Channels == null) || (_graph.Channels.Length == 0))
      {
        _channel = null;
        _curves = null;
        ResetControlsState();
        channelCombo.Enabled = false;
        curveCombo.Enabled = false;
        setupChannelButton.Enabled = false;
        setupCurveButton.Enabled = false;
      }
      else
      {
        channelCombo.Enabled = true;
        curveCombo.Enabled = true;
        setupChannelButton.Enabled = true;

        foreach (EQChannel chan in _graph.Channels)
        {
          if (chan.ChannelLabel != null)
          {
            channelCombo.Items.Add(chan.ChannelLabel);
          }
          else
          {
            // Channels without a label are shown one-based, so ChannelNumber 0 appears as "1".
            channelCombo.Items.Add((chan.ChannelNumber + 1).ToString());
          }

          if ((chan.Curves != null) && (chan.Curves.Length > 0))
          {
            // Counts each curve type in this channel; later channels with curves overwrite earlier
            // results.
            _numCrossoverCurvesPerChannel = chan.Curves.Count(curve => curve is TeltaNexCrossoverCurve);
            _numDeEsserCurvesPerChannel = chan.Curves.Count(curve => curve is TeltaNexDeEsserCurve);
            _numFIRCurvesPerChannel = chan.Curves.Count(curve => curve is TeltaNexFIRCurve);
            _numParametricCurvesPerChannel = chan.Curves.Count(curve => curve is TeltaNexParametricEQCurve);
          }
        }

        // Selecting an item in the freshly cleared combo raises SelectedIndexChanged, which sets
        // _channel and _curves and refills curveCombo. The check that follows then selects the
        // first curve.
        channelCombo.SelectedIndex = 0;
        if (curveCombo.Items.Count > 0)
          curveCombo.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Opens SpawnGraphForm with the current counts and applies any changes to the graph. The
    /// channel count is passed as at least 1, so the dialog never starts at zero channels. The
    /// combos are rebuilt even when the dialog is cancelled.
    /// </summary>
    private void setupButton_Click(object sender, EventArgs e)
    {
      SpawnGraphForm spawnForm = new SpawnGraphForm();
      spawnForm.StartPosition = FormStartPosition.CenterParent;
      spawnForm.ChannelCount = _numChannels == 0 ? 1 : _numChannels;
      spawnForm.ParametricCount = _numParametricCurvesPerChannel;
      spawnForm.CrossoverCount = _numCrossoverCurvesPerChannel;
      spawnForm.DeEsserCount = _numDeEsserCurvesPerChannel;
      spawnForm.FIRCount = _numFIRCurvesPerChannel;
      spawnForm.BandpassInSelector = _bandpassInSelector;
      spawnForm.CurveColorScheme = _curveColorScheme;
      if (spawnForm.ShowDialog() == DialogResult.OK)
      {
        // Deltas must be taken before the fields are overwritten below. For example, going from 2
        // to 4 channels gives deltaChannels = 2.
        int deltaChannels = spawnForm.ChannelCount - _numChannels;
        int deltaParametrics = spawnForm.ParametricCount - _numParametricCurvesPerChannel;
        int deltaCrossovers = spawnForm.CrossoverCount - _numCrossoverCurvesPerChannel;
        int deltaDeEssers = spawnForm.DeEsserCount - _numDeEsserCurvesPerChannel;
        int deltaFIRs = spawnForm.FIRCount - _numFIRCurvesPerChannel;

        _numChannels = spawnForm.ChannelCount;
        _numParametricCurvesPerChannel = spawnForm.ParametricCount;
        _numCrossoverCurvesPerChannel = spawnForm.CrossoverCount;
        _numDeEsserCurvesPerChannel = spawnForm.DeEsserCount;
        _numFIRCurvesPerChannel = spawnForm.FIRCount;
        _bandpassInSelector = spawnForm.BandpassInSelector;
        _curveColorScheme = spawnForm.CurveColorScheme;
        // The graph's per-channel counts are updated before any channels or curves are added or
        // removed.
        _graph.SetNumCrossoverCurvesPerChannel(_numCrossoverCurvesPerChannel);
        _graph.SetNumDeEsserCurvesPerChannel(_numDeEsserCurvesPerChannel);
        _graph.SetNumParametricCurvesPerChannel(_numParametricCurvesPerChannel);
        _graph.SetNumFIRCurvesPerChannel(_numFIRCurvesPerChannel);

        // A channel change goes through AddRemoveChannels only, and the curve deltas are not
        // passed on. Curve deltas are applied only when the channel count is unchanged.
        if (deltaChannels != 0)
        {
          AddRemoveChannels(deltaChannels);
        }
        else if (deltaChannels == 0)
        {
          if (deltaParametrics != 0 || deltaCrossovers != 0 || deltaDeEssers != 0 || deltaFIRs != 0)
          {
            AddRemoveCurves(deltaParametrics, deltaCrossovers, deltaDeEssers, deltaFIRs);
          }
        }

        _graph.BandpassInSelector = _bandpassInSelector;
        _graph.ColorScheme = _curveColorScheme;
        _graph.AssessControlAttachMode();
        // Resets the graph's curve selection after the layout change.
        _graph.SetSelectedCurve(0,0,null);
      }
      FillInChannelCombo();
    }

    /// <summary>
    /// Positive values add channels one at a time, each raising the graph's channel count by one
    /// before AddNewChannel. Negative values remove channels from the end. Zero on an empty graph
    /// builds the curve hierarchy and creates one channel.
    /// </summary>
    private void AddRemoveChannels(int newChannels)
    {
      if (newChannels > 0)
      {
        for (int i = 0; i < newChannels; i++)
        {
          _graph.SetChannelCount(_graph.ChannelCount + 1);
          _graph.AddNewChannel(false);
        }
      }
      else if (newChannels < 0)
      {
        // Walks down from the last channel index to the first one being removed. For example, with
        // ChannelCount 4 and newChannels -1, the loop runs only for i = 3 (it stops once i > 2
        // fails).
        for (int i = _graph.Channels.Length - 1; i > (_graph.ChannelCount + newChannels) - 1; i--)
        {
          _graph.Channels[i].Detach();
          for (int x = 0; x < _graph.Controls.Count; x++)
          {
            // The cast assumes every child control of the graph is a TeltaNexEQCurve.
            TeltaNexEQCurve control = (TeltaNexEQCurve)_graph.Controls[x];
            if (control.ChannelNumber == i)
            {
              control.Detach();
              _graph.Controls.Remove(_graph.Controls[x]);
              // Removing a control shifts the next one into slot x, so the index steps back to
              // avoid skipping it.
              x--;
            }
          }
        }
        // After removal, the cached counts are reread from the graph, so the form matches what the
        // graph actually holds.
        _graph.RemoveChannels(Math.Abs(newChannels));
        _numChannels = _graph.Channels.Length;
        _numParametricCurvesPerChannel = _graph.NumParametricCurvesPerChannel;
        _numCrossoverCurvesPerChannel = _graph.NumCrossoverCurvesPerChannel;
        _numDeEsserCurvesPerChannel = _graph.NumDeEsserCurvesPerChannel;
        _numFIRCurvesPerChannel = _graph.NumFIRCurvesPerChannel;
      }
      else if ((newChannels == 0) && (_graph.Channels.Length == 0))
      {
        _graph.SpawnGraphCurveHierarchy();
        _graph.SetChannelCount(1);
        _graph.AddNewChannel(false);
      }
    }

    /// <summary>
    /// The counts array only decides whether any delta is negative or positive. Removal and
    /// addition each run at most once, with all four deltas passed whole to the graph, and their
    /// order follows the first signed value met. For example, (2, -1, 0, 0) first adds to every
    /// channel at i = 0, then removes at i = 1.
    /// </summary>
    private void AddRemoveCurves(int parametrics, int crossOvers, int deEssers, int fIRs)
    {
      // convert these to array for easier looping
      int[] counts = {parametrics, crossOvers, deEssers, fIRs};

      bool removeDone = false;
      bool addDone = false;

      for (int i = 0; i < counts.Length; i++)
      {
        if ((counts[i] < 0) && (removeDone == false))
        {
          foreach (EQChannel chan in _graph.Channels)
          {
            _graph.RemoveCurves(parametrics, crossOvers, deEssers, fIRs, chan);
          }
          removeDone = true;
        }
        else if (counts[i] > 0 && (addDone == false))
        {
          // With no channels, an increase creates a single channel instead of adding curves.
          if (_graph.Channels.Length == 0)
          {
            _graph.SetChannelCount(1);
            _graph.AddNewChannel(false);
          }
          else
          {
            foreach (EQChannel chan in _graph.Channels)
            {
              _graph.AddNewCurves(parametrics, crossOvers, deEssers, fIRs, chan, false);
            }
          }
          addDone = true;
        }
      }

      // Relabels the curves of channel 0 only, numbering them one-based; three curves become "1",
      // "2" and "3".
      if ((_graph != null) && (_graph.Channels.Length > 0))
      {
        _channel = _graph.Channels[0];
        _curves = _channel.Curves;

        for (int i = 1; i <= _channel.Curves.Length; i++)
        {
          _curves[i-1].CurveLabel = i.ToString();
        }
      }

      FillInChannelCombo();
    }

    /// <summary>
    /// An index of -1, as from a cleared combo, or an index outside the channel array clears the
    /// selection before the curve controls are reset.
    /// </summary>
    private void channelCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      int index = channelCombo.SelectedIndex;
      if (index >= 0 && index < _graph.Channels.Length)
      {
        _channel = _graph.Channels[index];
        _curves = _channel.Curves;
      }
      else
      {
        _channel = null;
        _curves = null;
      }

      ResetControlsState();
    }

    /// <summary>
    /// Rebuilds curveCombo from _curves as "label: type" entries. For example, a crossover curve
    /// labelled "2" shows as "2: X". When _curves is null, the old items stay and only the curve
    /// Address button is disabled; resetGraphButton_Click clears the items itself afterwards.
    /// Suspend and ResumeLayout wrap the rebuild.
    /// </summary>
    private void ResetControlsState()
    {
      SuspendLayout();

      setupCurveButton.Enabled = false;
      if (_curves != null)
      {
        curveCombo.Items.Clear();
        foreach (TeltaNexEQCurve curve in _curves)
        {
          string info;

          if (curve is TeltaNexParametricEQCurve)
            info = "PEQ";
          else if (curve is TeltaNexCrossoverCurve)
            info = "X";
          else if (curve is TeltaNexDeEsserCurve)
            info = "DE";
          else if (curve is TeltaNexFIRCurve)
            info = "FIR";
          else info = "<err>";
          curveCombo.Items.Add(String.Format("{0}: {1}", curve.CurveLabel, info));
        }

        if (curveCombo.Items.Count > 0)
          curveCombo.SelectedIndex = 0;

        setupCurveButton.Enabled = true;
      }

      ResumeLayout();
    }

    /// <summary>
    /// Edits the selected channel's state variable items in an AddressForm. If a curve is selected,
    /// its type is mapped and passed to the form. On OK, the items are written back, the attach
    /// mode is reassessed, and storage is marked dirty unless running under CodeDom. The form is
    /// disposed either way.
    /// </summary>
    private void chActiveButton_Click(object sender, EventArgs e)
    {
      if (_channel != null)
      {
        AddressForm addrForm = new AddressForm();
        addrForm.ControlType = eControlCompatibility.Numeric;
        addrForm.AddressMode = AddressMode.CHANNEL_ACTIVE_ADDRESS;
        TeltaNexEQCurve curve = null;
        if ((_curves != null) && (curveCombo.SelectedIndex > -1) && (curveCombo.SelectedIndex < _curves.Length))
          curve = _curves[curveCombo.SelectedIndex];
        if (curve != null)
        {
          addrForm.CurveType = CurveMapper.EQCurveTypeToBuddyType(curve.CurveType);
        }
        addrForm.StateVariableItems = _channel.StateVariableItems;
        if (addrForm.ShowDialog() == DialogResult.OK)
        {
          _channel.StateVariableItems = addrForm.StateVariableItems;
          if (_graph != null)
          {
            _graph.AssessControlAttachMode();
          }

          if (!TeltaNexApplication.InCodeDom)
            TeltaNexStorage.IsDirty = true;
        }
        addrForm.Dispose();
      }
    }

    /// <summary>
    /// Keeps the form open when the graph has channels but no state variable items, or when any
    /// curve has null Parameters; each case builds an error Dialog and returns. It also returns if
    /// the user declines the large-graph prompt. Otherwise it records an UndoPeqGraph with the
    /// Caretaker, rebuilds the channel selector and closes with OK.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {

      if (_graph.GetSVIList().Count == 0 && _graph.Channels.Length != 0)
      {
        StringBuilder sb = new StringBuilder("You have configured a graph, but have not made any parameter assignments.");
        sb.Append(" Press the \"Address\" buttons next to \"Current Channel\" and \"Current Curve\" fields to assign parameters to the graph.");
        sb.Append(" You may also press the \"Cancel\" button to exit without making an assingment.");
        Dialog<Answer> dialog = new Dialog<Answer>(DialogType.ERROR, "Graph Configuration Error", sb.ToString(), new[] { Answer.OK });
        return;
      }
      else
      {
        foreach (EQChannel channel in _graph.Channels)
        {
          // Enumerating an EQChannel yields its curves.
          foreach (TeltaNexEQCurve curve in channel)
          {
            if (curve.Parameters == null)
            {
              StringBuilder sb = new StringBuilder("Your graph has curves that have not been assigned any paramenters.");
              sb.Append(" Press the \"Address\" buttons next to the \"Current Curve\" field to assign parameters to the curves.");
              sb.Append(" You may also press the \"Cancel\" button to exit without making an assingment.");
              Dialog<Answer> dialog = new Dialog<Answer>(DialogType.ERROR, "Graph Configuration Error", sb.ToString(), new[] { Answer.OK });
              return;
            }
          }
        }
      }

      StringBuilder askUser = new StringBuilder("The selected graph setup has a very large number of curves. ");
      askUser.Append("This could take several minutes to generate. Would you like to continue?");
      // Uses the form's cached counts, not a recount of the graph. For example, 2 channels times
      // (4 + 1 + 1 + 2) curves gives 16 elements, well under CURVE_BOUNDARY.
      int elements = _numChannels * (_numCrossoverCurvesPerChannel + _numDeEsserCurvesPerChannel + _numParametricCurvesPerChannel + _numFIRCurvesPerChannel);
      if (elements > CURVE_BOUNDARY && new Dialog<Answer>(DialogType.ERROR, "Graph Parameters Warning", askUser.ToString(), new[] { Answer.YES, Answer.NO }).GivenResponse == Answer.NO)
      {
        return;
      }
      else
      {
        UndoPeqGraph command = new UndoPeqGraph(null, _graph);
        Caretaker.Instance.Add(command);

        _graph.RedoChannelSelector();
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    /// <summary>
    /// Dispatches to the parametric, crossover or de-esser editor by curve type; FIR curves are not
    /// handled in this method.
    /// </summary>
    private void ShowForm(TeltaNexEQCurve curve)
    {
      if (curve is TeltaNexParametricEQCurve)
        ShowParametricForm((TeltaNexParametricEQCurve)curve);
      else if (curve is TeltaNexCrossoverCurve)
        ShowBandpassForm((TeltaNexCrossoverCurve)curve);
      else if (curve is TeltaNexDeEsserCurve)
        ShowDeEsserForm((TeltaNexDeEsserCurve) curve);
    }

    /// <summary>
    /// Each Show*Form method follows the same pattern: it loads the curve's Parameters into a
    /// GraphAPSForm set for that curve type. Only on OK are the parameters written back and the
    /// graph's attach mode reassessed, and the form is disposed either way.
    /// </summary>
    private void ShowParametricForm(TeltaNexParametricEQCurve peq)
    {
      GraphAPSForm graphAttachForm = new GraphAPSForm();
      graphAttachForm.CurveType = CurveMapper.EQCurveTypeToBuddyType(TeltaNexCurveType.PARAMETRIC_EQ);
      graphAttachForm.Params = peq.Parameters;
      if (graphAttachForm.ShowDialog() == DialogResult.OK)
      {
        peq.Parameters = graphAttachForm.Params;
        if (_graph != null)
        {
          _graph.AssessControlAttachMode();
        }
      }
      graphAttachForm.Dispose();
    }

    /// <summary>
    /// Same flow as ShowParametricForm, for crossover curves.
    /// </summary>
    private void ShowBandpassForm(TeltaNexCrossoverCurve xover)
    {
      GraphAPSForm graphAttachForm = new GraphAPSForm();
      graphAttachForm.CurveType = CurveMapper.EQCurveTypeToBuddyType(TeltaNexCurveType.CROSSOVER);
      graphAttachForm.Params = xover.Parameters;
      if (graphAttachForm.ShowDialog() == DialogResult.OK)
      {
        xover.Parameters = graphAttachForm.Params;
        if (_graph != null)
        {
          _graph.AssessControlAttachMode();
        }
      }
      graphAttachForm.Dispose();
    }

    /// <summary>
    /// Same flow as ShowParametricForm, for de-esser curves.
    /// </summary>
    private void ShowDeEsserForm(TeltaNexDeEsserCurve curve)
    {
      GraphAPSForm graphAttachForm = new GraphAPSForm();
      graphAttachForm.CurveType = CurveMapper.EQCurveTypeToBuddyType(TeltaNexCurveType.DEESSER);
      graphAttachForm.Params = curve.Parameters;
      if (graphAttachForm.ShowDialog() == DialogResult.OK)
      {
        curve.Parameters = graphAttachForm.Params;
        if (_graph != null)
        {
          _graph.AssessControlAttachMode();
        }
      }
      graphAttachForm.Dispose();
    }

    /// <summary>
    /// Same flow as ShowParametricForm, for FIR curves.
    /// </summary>
    private void ShowFirForm(TeltaNexFIRCurve teltaNexFIRCurve)
    {
      GraphAPSForm graphAttachForm = new GraphAPSForm();
      graphAttachForm.CurveType = CurveMapper.EQCurveTypeToBuddyType(TeltaNexCurveType.FIR);
      graphAttachForm.Params = teltaNexFIRCurve.Parameters;
      if (graphAttachForm.ShowDialog() == DialogResult.OK)
      {
        teltaNexFIRCurve.Parameters = graphAttachForm.Params;
        if (_graph != null)
        {
          _graph.AssessControlAttachMode();
        }
      }
      graphAttachForm.Dispose();
    }

    /// <summary>
    /// Picks the editor for the curve at curveIndex, covering all four curve types. The index comes
    /// from curveCombo, whose items match _curves order; an index past the end of _curves would
    /// throw.
    /// </summary>
    private void showCurveForm(int curveIndex)
    {
      if ((_curves != null) && (_curves[curveIndex] != null))
      {
        TeltaNexEQCurve curve = _curves[curveIndex];
        if (curve is TeltaNexParametricEQCurve)
          ShowParametricForm((TeltaNexParametricEQCurve)curve);
        else if (curve is TeltaNexCrossoverCurve)
          ShowBandpassForm((TeltaNexCrossoverCurve)curve);
        else if (curve is TeltaNexDeEsserCurve)
          ShowDeEsserForm((TeltaNexDeEsserCurve)curve);
        else if (curve is TeltaNexFIRCurve)
          ShowFirForm((TeltaNexFIRCurve) curve);
      }
    }

    private void setupCurveButton_Click(object sender, EventArgs e)
    {
      // A -1 index would otherwise reach _curves[-1].
      if (curveCombo.SelectedIndex == -1) return;     // paranoia

      showCurveForm(curveCombo.SelectedIndex);
    }

    /// <summary>
    /// Restores the snapshot taken in the Graph setter: the channel array, color scheme and the
    /// four counts. It then resets colors, re-selects the first curve of the selected channel,
    /// repaints and reassesses attach mode before closing.
    /// </summary>
    private void Cancel_Button_Click(object sender, EventArgs e)
    {
      if (_graph != null)
      {
        _graph.Channels = _cancelInfo.OrigChannels.ToArray();
        _graph.ColorScheme = _cancelInfo.ColorScheme;
        _graph.SetNumParametricCurvesPerChannel(_cancelInfo.NumParametricCurvesPerChannel);
        _graph.SetNumCrossoverCurvesPerChannel(_cancelInfo.NumCrossoverCurvesPerChannel);
        _graph.SetNumDeEsserCurvesPerChannel(_cancelInfo.NumDeEsserCurvesPerChannel);
        _graph.SetNumFIRCurvesPerChannel(_cancelInfo.NumFIRCurvesPerChannel);
        _graph.ResetCurveColors();
        _graph.SetSelectedCurve(0, _graph.SelectedChannelNumber, null);
        _graph.InvalidateEx();
        _graph.AssessControlAttachMode();
      }
      Close();
    }

    /// <summary>
    /// Removes every channel through AddRemoveChannels, then zeroes the cached and graph counts.
    /// FillInChannelCombo then sees an empty graph and disables the channel and curve controls. A
    /// wait cursor is shown while this runs.
    /// </summary>
    private void resetGraphButton_Click(object sender, EventArgs e)
    {
      if (_graph.Channels.Length > 0)
      {
        Cursor = Cursors.WaitCursor;
        AddRemoveChannels(-_graph.Channels.Length);
        _graph.SetChannelCount(0);
        _channel = null;
        _curves = null;
        _numChannels = 0;
        _numParametricCurvesPerChannel = 0;
        _numCrossoverCurvesPerChannel = 0;
        _numDeEsserCurvesPerChannel = 0;
        _numFIRCurvesPerChannel = 0;
        FillInChannelCombo();
        ResetControlsState();
        // ResetControlsState leaves the curve items in place when _curves is null, so they are
        // cleared here.
        curveCombo.Items.Clear();
        _graph.SetNumParametricCurvesPerChannel(0);
        _graph.SetNumCrossoverCurvesPerChannel(0);
        _graph.SetNumDeEsserCurvesPerChannel(0);
        _graph.SetNumFIRCurvesPerChannel(0);
        if (_graph != null)
        {
          _graph.AssessControlAttachMode();
          _graph.SetSelectedCurve(0, 0, null);
          _graph.InvalidateEx();
        }
        Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// The Help button and F1 open the same help topic.
    /// </summary>
    private void HelpButton_Click(object sender, EventArgs e)
    {
      Help.ShowHelp(this, TeltaNexApplication.HelpNameSpace, "/Graph_-_Frequency.htm");
    }

    private void Graph_ParamsForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      Help.ShowHelp(this, TeltaNexApplication.HelpNameSpace, "/Graph_-_Frequency.htm");
    }

    /// <summary>
    /// Lays out the controls and wires the handlers. curveCombo has no selection handler, so
    /// choosing a curve does nothing until its Address button is pressed.
    /// </summary>
    private void InitializeComponent()
    {
      this.okButton = new System.Windows.Forms.Button();
      this.setupButton = new System.Windows.Forms.Button();
      this.channelCombo = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.setupChannelButton = new System.Windows.Forms.Button();
      this.Cancel_Button = new System.Windows.Forms.Button();
      this.resetGraphButton = new System.Windows.Forms.Button();
      this.helpButton = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.curveCombo = new System.Windows.Forms.ComboBox();
      this.setupCurveButton = new System.Windows.Forms.Button();
      this.teltaNexBackground1 = new global::Utilities.TeltaNexBackground();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.teltaNexBackground1.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // okButton
      // 
      this.okButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.okButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.okButton.Location = new System.Drawing.Point(146, 197);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(64, 23);
      this.okButton.TabIndex = 28;
      this.okButton.Text = "OK";
      this.okButton.UseVisualStyleBackColor = false;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // setupButton
      // 
      this.setupButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.setupButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.setupButton.Location = new System.Drawing.Point(37, 12);
      this.setupButton.Name = "setupButton";
      this.setupButton.Size = new System.Drawing.Size(138, 26);
      this.setupButton.TabIndex = 1;
      this.setupButton.Text = "Channel Setup";
      this.setupButton.UseVisualStyleBackColor = false;
      this.setupButton.Click += new System.EventHandler(this.setupButton_Click);
      // 
      // channelCombo
      // 
      this.channelCombo.BackColor = System.Drawing.Color.WhiteSmoke;
      this.channelCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.channelCombo.FormattingEnabled = true;
      this.channelCombo.Location = new System.Drawing.Point(108, 28);
      this.channelCombo.Name = "channelCombo";
      this.channelCombo.Size = new System.Drawing.Size(99, 24);
      this.channelCombo.TabIndex = 4;
      this.channelCombo.SelectedIndexChanged += new System.EventHandler(this.channelCombo_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.label1.Location = new System.Drawing.Point(16, 33);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(86, 13);
      this.label1.TabIndex = 3;
      this.label1.Text = "Current Channel:";
      // 
      // setupChannelButton
      // 
      this.setupChannelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.setupChannelButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.setupChannelButton.Location = new System.Drawing.Point(213, 28);
      this.setupChannelButton.Name = "setupChannelButton";
      this.setupChannelButton.Size = new System.Drawing.Size(99, 23);
      this.setupChannelButton.TabIndex = 6;
      this.setupChannelButton.Text = "Address ...";
      this.setupChannelButton.UseVisualStyleBackColor = false;
      this.setupChannelButton.Click += new System.EventHandler(this.chActiveButton_Click);
      // 
      // Cancel_Button
      // 
      this.Cancel_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.Cancel_Button.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.Cancel_Button.Location = new System.Drawing.Point(216, 197);
      this.Cancel_Button.Name = "Cancel_Button";
      this.Cancel_Button.Size = new System.Drawing.Size(64, 23);
      this.Cancel_Button.TabIndex = 29;
      this.Cancel_Button.Text = "Cancel";
      this.Cancel_Button.UseVisualStyleBackColor = false;
      this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
      // 
      // resetGraphButton
      // 
      this.resetGraphButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.resetGraphButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.resetGraphButton.Location = new System.Drawing.Point(181, 12);
      this.resetGraphButton.Name = "resetGraphButton";
      this.resetGraphButton.Size = new System.Drawing.Size(138, 26);
      this.resetGraphButton.TabIndex = 30;
      this.resetGraphButton.Text = "Reset Graph";
      this.resetGraphButton.UseVisualStyleBackColor = false;
      this.resetGraphButton.Click += new System.EventHandler(this.resetGraphButton_Click);
      // 
      // helpButton
      // 
      this.helpButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.helpButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.helpButton.Location = new System.Drawing.Point(76, 197);
      this.helpButton.Name = "helpButton";
      this.helpButton.Size = new System.Drawing.Size(64, 23);
      this.helpButton.TabIndex = 31;
      this.helpButton.Text = "Help";
      this.helpButton.UseVisualStyleBackColor = false;
      this.helpButton.Click += new System.EventHandler(this.HelpButton_Click);
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.label3.Location = new System.Drawing.Point(27, 74);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(75, 13);
      this.label3.TabIndex = 33;
      this.label3.Text = "Current Curve:";
      // 
      // curveCombo
      // 
      this.curveCombo.BackColor = System.Drawing.Color.WhiteSmoke;
      this.curveCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.curveCombo.FormattingEnabled = true;
      this.curveCombo.Location = new System.Drawing.Point(108, 69);
      this.curveCombo.Name = "curveCombo";
      this.curveCombo.Size = new System.Drawing.Size(99, 24);
      this.curveCombo.TabIndex = 34;
      // 
      // setupCurveButton
      // 
      this.setupCurveButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      this.setupCurveButton.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.setupCurveButton.Location = new System.Drawing.Point(213, 69);
      this.setupCurveButton.Name = "setupCurveButton";
      this.setupCurveButton.Size = new System.Drawing.Size(99, 23);
      this.setupCurveButton.TabIndex = 35;
      this.setupCurveButton.Text = "Address ...";
      this.setupCurveButton.UseVisualStyleBackColor = false;
      this.setupCurveButton.Click += new System.EventHandler(this.setupCurveButton_Click);
      // 
      // teltaNexBackground1
      // 
      this.teltaNexBackground1.BackColor = System.Drawing.Color.Gainsboro;
      this.teltaNexBackground1.Controls.Add(this.groupBox1);
      this.teltaNexBackground1.Controls.Add(this.setupButton);
      this.teltaNexBackground1.Controls.Add(this.okButton);
      this.teltaNexBackground1.Controls.Add(this.helpButton);
      this.teltaNexBackground1.Controls.Add(this.resetGraphButton);
      this.teltaNexBackground1.Controls.Add(this.Cancel_Button);
      this.teltaNexBackground1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.teltaNexBackground1.Location = new System.Drawing.Point(0, 0);
      this.teltaNexBackground1.Name = "teltaNexBackground1";
      this.teltaNexBackground1.Size = new System.Drawing.Size(361, 261);
      this.teltaNexBackground1.TabIndex = 37;
      // 
      // groupBox1
      // 
      this.groupBox1.BackColor = System.Drawing.Color.Transparent;
      this.groupBox1.Controls.Add(this.setupCurveButton);
      this.groupBox1.Controls.Add(this.setupChannelButton);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.channelCombo);
      this.groupBox1.Controls.Add(this.curveCombo);
      this.groupBox1.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.groupBox1.Location = new System.Drawing.Point(12, 54);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(328, 120);
      this.groupBox1.TabIndex = 36;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Parameter Setup";
      // 
      // Graph_ParamsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoSize = true;
      this.ClientSize = new System.Drawing.Size(361, 261);
      this.ControlBox = false;
      this.Controls.Add(this.teltaNexBackground1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(367, 293);
      this.MinimumSize = new System.Drawing.Size(363, 263);
      this.Name = "Graph_ParamsForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "Graph Parameters";
      this.Load += new System.EventHandler(this.Graph_ParamsForm_Load);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Graph_ParamsForm_HelpRequested);
      this.teltaNexBackground1.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Disposes the components container when present, then the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private StringBuilder sb = new StringBuilder(128);
  }
}
