// Stand-in for JBLLAC.LAC, the line-array calculator (another program of the maker, which no
// package registry serves). A plain stand-in that lets the code run: its window shows no
// calculator; it keeps the array settings the program writes to it and hands them back.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace JBLLAC
{
    public class LAC : Form
    {
        public enum ClusterType
        {
            eColumn,
            eColumnHang,
            eRowBalance,
        }

        private const int MaxBoxes = 24;
        private const int MaxFilters = 7;

        private readonly BoxTypes[] _boxTypes = new BoxTypes[MaxBoxes];
        private readonly bool[] _orient = new bool[MaxBoxes];
        private readonly bool[] _polarity = new bool[MaxBoxes];
        private readonly string[] _boxAtt = new string[MaxBoxes];
        private readonly string[] _boxDel = new string[MaxBoxes];
        private readonly bool[,] _fEnable = new bool[MaxBoxes, MaxFilters];
        private readonly string[,] _fType = new string[MaxBoxes, MaxFilters];
        private readonly int[,] _fFreq = new int[MaxBoxes, MaxFilters];
        private readonly double[,] _fGain = new double[MaxBoxes, MaxFilters];
        private readonly double[,] _fQ = new double[MaxBoxes, MaxFilters];
        private readonly double[,] _fSlope = new double[MaxBoxes, MaxFilters];
        private Collection<Collection<int>> _groups = new Collection<Collection<int>>();
        private CrossoverModes[] _crossoverModes = new CrossoverModes[0];
        private int _crossoverIndex;
        private DSPmode _dspMode = DSPmode.Horzizontal;
        private ClusterType _clusterType = ClusterType.eColumn;
        private bool _mirror;
        private bool _calcEnabled;

        public LAC(string hostName)
        {
            Text = hostName;
            for (int n = 0; n < MaxBoxes; n++)
            {
                _orient[n] = true;
                _polarity[n] = true;
                _boxAtt[n] = "0";
                _boxDel[n] = "0";
            }
        }

        public event EventHandler LACInitComplete;
        public event EventHandler DataCopy;
        public event EventHandler NumBoxReset;
        public event EventHandler TypeBoxReset;
        public event EventHandler GroupsReset;
        public event EventHandler FiltersReset;

        public string TM_ArrayName { get; set; }
        public bool bSetData { get; set; }
        public bool bIsArrayValidInTM { get; set; }
        public bool bIsGroupValidInTM { get; set; }
        public bool bIsArrayConfigValid => bIsArrayValidInTM && bIsGroupValidInTM;
        public bool bIsPolarityFixedByPM { get; set; }
        public bool bIsInTorbevelMode { get; set; }
        public bool IsOrientationFixedByPM { get; set; }
        public bool IsClusterTypeFixedByTM { get; set; }
        public bool IsBoxCountFixed { get; set; }
        public bool IsBoxTypeFixed { get; set; }
        public bool IsGainFixed { get; set; }
        public bool IsDelayFixed { get; set; }
        public bool IsEQFixed { get; set; }
        public bool IsGroupingFixed { get; set; }
        public float MasterDel { get; private set; }
        public byte[] byteLACdata { get; private set; } = new byte[0];

        public int NumberOfBoxes
        {
            get => _numberOfBoxes;
            set
            {
                _numberOfBoxes = Math.Max(0, Math.Min(MaxBoxes, value));
                NumBoxReset?.Invoke(this, EventArgs.Empty);
            }
        }
        private int _numberOfBoxes;

        public bool LACinit()
        {
            return true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LACInitComplete?.Invoke(this, EventArgs.Empty);
        }

        // Closing the window hands the settings back, as the calculator's copy to the array does.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            DataCopy?.Invoke(this, EventArgs.Empty);
            base.OnFormClosed(e);
        }

        public void SetCalcEnable(bool enable) => _calcEnabled = enable;
        public void SetLACdata(byte[] data) => byteLACdata = (byte[])data.Clone();
        public void SetMasterDel(float delay) => MasterDel = delay;
        public bool GetOrient(int box) => _orient[box];
        public void SetOrient(int box, bool front) => _orient[box] = front;
        public void SetPolarity(int box, bool positive) => _polarity[box] = positive;
        public void GetPolarity(bool[] polarity) => Array.Copy(_polarity, polarity, Math.Min(polarity.Length, MaxBoxes));
        public string GetBoxAtt(int box) => _boxAtt[box];
        public void SetBoxAtt(int box, string att) => _boxAtt[box] = att;
        public string GetBoxDel(int box) => _boxDel[box];
        public void SetBoxDel(int box, string del) => _boxDel[box] = del;
        public BoxTypes GetBoxType(int box) => _boxTypes[box];
        public DSPmode GetDSP_Mode() => _dspMode;
        public void SetDSP_Mode(DSPmode mode) => _dspMode = mode;
        public Collection<Collection<int>> GetGroups() => _groups;

        public void SetBoxType(int box, BoxTypes type, bool notify)
        {
            _boxTypes[box] = type;
            if (notify)
            {
                TypeBoxReset?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetClustType(ClusterType clusterType, bool mirror)
        {
            _clusterType = clusterType;
            _mirror = mirror;
        }

        public void SetColGrups(Collection<Collection<int>> groups)
        {
            _groups = groups ?? new Collection<Collection<int>>();
            GroupsReset?.Invoke(this, EventArgs.Empty);
        }

        public void SetCrossoverMode(CrossoverModes[] modes, int index)
        {
            _crossoverModes = modes ?? new CrossoverModes[0];
            _crossoverIndex = index;
        }

        public CrossoverModes GetCrossoverMode()
        {
            return _crossoverIndex >= 0 && _crossoverIndex < _crossoverModes.Length ? _crossoverModes[_crossoverIndex] : CrossoverModes.None;
        }

        public void SetFilters(int box, bool[] enable, string[] type, int[] freq, double[] gain, double[] q, double[] slope)
        {
            for (int f = 0; f < Math.Min(MaxFilters, enable.Length); f++)
            {
                _fEnable[box, f] = enable[f];
                _fType[box, f] = type[f];
                _fFreq[box, f] = freq[f];
                _fGain[box, f] = gain[f];
                _fQ[box, f] = q[f];
                _fSlope[box, f] = slope[f];
            }
            FiltersReset?.Invoke(this, EventArgs.Empty);
        }

        public void GetFiltersN(int box, bool[] enable, string[] type, int[] freq, double[] gain, double[] q, double[] slope, out bool error)
        {
            error = box < 0 || box >= MaxBoxes;
            if (error)
            {
                return;
            }
            for (int f = 0; f < Math.Min(MaxFilters, enable.Length); f++)
            {
                enable[f] = _fEnable[box, f];
                type[f] = _fType[box, f];
                freq[f] = _fFreq[box, f];
                gain[f] = _fGain[box, f];
                q[f] = _fQ[box, f];
                slope[f] = _fSlope[box, f];
            }
        }

        // The calculator's frequency-response job; the stand-in has no response to work out.
        public void bgWorkerFR_DoWork(object sender, DoWorkEventArgs e)
        {
        }
    }
}
