/*
 * Lets the user edit one speaker array in a separate LAC dialog and writes the result back into
 * the venue. Opening runs a fixed path: Show(mode) checks files, builds and initialises the LAC
 * window, and LAC's init-complete event then loads the array's saved byte data, box types, facing,
 * groups, crossover, throw, per-box EQ, attenuation, delay and polarity into it. When LAC raises
 * its data-copy event the flow runs the other way: the array's devices are rebuilt if the box list
 * or grouping changed, and LAC settings are stored per circuit on the array and on every aliased
 * array. Box types and product names are mapped by two lookup methods, and LAC groups number boxes
 * from 1 while array positions count from 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using static TELTANEX.VALRIBEX.Storage.LACDataHelper;
using JBLLAC;
using Utilities;
using IConfigByLAC = TELTANEX.VALRIBEX.Storage.Interfaces.IConfigByLAC;
using Point = System.Drawing.Point;

namespace PMComponents
{
	/// <summary>
	/// Owns at most one LAC window at a time, held in LACInstance and created on first use. Most
	/// public setters pass straight through to it, so they need that window to exist.
	/// </summary>
	public class LACWrapper
	{
		/// <summary>
		/// Private backing events behind the public ArrayErrorReset, ErrorReset and
		/// GroupErrorReset. The property setters below raise them directly.
		/// </summary>
		event EventHandler _ArrayErrorReset;
		event EventHandler _ErrorReset;
		event EventHandler _GroupErrorReset;

		enum StartLACMode
		{
			Config,
			Shade
		}

		/// <summary>
		/// Filter settings per box and per filter slot: 24 boxes by 7 slots. InitFilters seeds it
		/// with defaults, and GetFilters replaces the whole matrix with a fresh copy read from LAC.
		/// </summary>
		private LACFilter[,] filters = new LACFilter[24, 7];
		/// <summary>
		/// Local copy of each box type set through SetBoxType. SetClusterType may rewrite entries
		/// here without telling LAC.
		/// </summary>
		private readonly BoxTypes[] arrBoxType = new BoxTypes[24];
		public bool IsArrayValidInLAC = true;
		public bool BcbArrayValid = true;
		public bool BcbGroupValid = true;
		private readonly IDeleteContainer _deleteContainer;
		private readonly ProductInfoCollection _productInfoCollection;
		/// <summary>
		/// Per-box enable flags. GetLAC_Settings writes into this same array through a second
		/// reference, so its updates show up here.
		/// </summary>
		public bool[] IsEnableAll = new bool[24];
		/// <summary>
		/// Set just before the array is emptied and rebuilt, and passed to every AddDevices call
		/// during that rebuild. It is true only when the array held no devices beforehand.
		/// </summary>
		bool _addSpeakersToEmptyArray;
		/// <summary>
		/// Scratch buffers that SetFilters refills for each box before passing them to LAC. They
		/// are shared across boxes, so values left from an earlier box stay in any slot that is not
		/// copied.
		/// </summary>
		readonly bool[] fenable = new bool[7];
		readonly string[] ftype = new string[7];
		readonly int[] ffreq = new int[7];
		readonly double[] fgain = new double[7];
		readonly double[] fq = new double[7];
		readonly double[] fslope = new double[7];
		readonly IEventAggregator _events;
		private StartLACMode _launchMode;
		/// <summary>
		/// Devices in the venue's other columns. MixingPowerAndPassive compares them with the boxes
		/// in LAC; when this is null or empty, that rule always passes.
		/// </summary>
		private readonly List<SpeakerModel> _devicesInOtherCols;

		public LACWrapper(IConfigByLAC array, IPMVenueViewModel pmVenueViewModel, IDeleteContainer deleteContainer, ProductInfoCollection productInfoCollection, List<SpeakerModel> devicesInOtherCols, IEventAggregator events)
		{
			CurrentArray = array;
			Surface = pmVenueViewModel;
			_deleteContainer = deleteContainer;
			_productInfoCollection = productInfoCollection;
			_devicesInOtherCols = devicesInOtherCols;
			_events = events;
		}

		public event EventHandler ArrayErrorReset
		{
			add { _ArrayErrorReset += value; }
			remove { _ArrayErrorReset -= value; }
		}

		public event EventHandler ErrorReset
		{
			add { _ErrorReset += value; }
			remove { _ErrorReset -= value; }
		}

		public event EventHandler GroupErrorReset
		{
			add { _GroupErrorReset += value; }
			remove { _GroupErrorReset -= value; }
		}

		/// <summary>
		/// Write-only. Stores the flag on the LAC window and then raises ArrayErrorReset, so
		/// subscribers can read the new state.
		/// </summary>
		public bool IsArrayValidInTM
		{
			set
			{
				LACInstance.bIsArrayValidInTM = value;
				if (_ArrayErrorReset != null)
					_ArrayErrorReset(this, new EventArgs());
			}
		}


		/// <summary>
		/// Besides storing the flag, copies LAC's own array-config validity into BcbArrayValid,
		/// then raises ErrorReset and GroupErrorReset in that order.
		/// </summary>
		public bool IsGroupingValidInTM
		{
			set
			{
				LACInstance.bIsGroupValidInTM = value;
				BcbArrayValid = LACInstance.bIsArrayConfigValid;
				if (_ErrorReset != null)
					_ErrorReset(this, new EventArgs());
				if (_GroupErrorReset != null)
					_GroupErrorReset(this, new EventArgs());
			}
		}

		/// <summary>
		/// Setup runs under a wait cursor. The modal events are published only after setup has
		/// succeeded. If LACinit fails, a message is shown and the dialog is never opened.
		/// </summary>
		public void Show()
		{
			try
			{
				using (new WaitCursor())
				{
					// Creates the window only on the first call. Later calls reuse the same
					// instance and its single init-complete subscription.
					LACInit();

					LACInstance.TM_ArrayName = "";

					// LACinit is what leads to LAC's init-complete event, and that event's handler
					// fills the window from CurrentArray. The array name is cleared just before,
					// and the handler sets it again afterwards.
					if (!LACInstance.LACinit())
					{
						MessageBox.Show("Error: Cannot initialize LAC");
						return;
					}

					LACInstance.SetCalcEnable(false);
				}

				// ShowDialog is bracketed by ModalBegun and ModalEnded so the rest of the
				// application knows a modal window is up.
				_events.Publish(new SystemEvents(SystemAction.ModalBegun));
				LACInstance.ShowDialog();
				_events.Publish(new SystemEvents(SystemAction.ModalEnded));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Resets the filter matrix, then checks the startup folder for three DLLs. It shows a
		/// message for the first one that is missing and stops checking.
		/// </summary>
		private void LACPrep()
		{
			InitFilters();

			if (!System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\" + "JBLLACIIdll.dll"))
			{
				MessageBox.Show("Missing file: JBLLACIIdll.dll");
				return; //--bottom--
			}
			if (!System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\" + "EQGraphControl.dll"))
			{
				MessageBox.Show("Missing file: EQGraphControl.dll");
				return; //--bottom--
			}
			if (!System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\" + "LACprima.dll"))
			{
				MessageBox.Show("Missing file: LACprima.dll");
				return; //--bottom--
			}
		}

		/// <summary>
		/// Default for every box: disabled, 1000 frequency, 0 gain, Q 4, slope 6. Only the filter
		/// type depends on the slot.
		/// </summary>
		private void InitFilters()
		{
			for (int n0 = 0; n0 < 24; ++n0)
			{
				for (int fn = 0; fn < 7; ++fn)
				{
					filters[n0, fn].Enable = false;
					filters[n0, fn].Freq = 1000;
					filters[n0, fn].Gain = 0;
					filters[n0, fn].Q = 4;
					filters[n0, fn].Slope = 6;
					// Slot 0 gets LPSh2, slots 3 and 4 get HPSh2, and every other slot, including
					// 6, gets PEQ.
					switch (fn)
					{
						case 0:
							filters[n0, fn].Type = "LPSh2";
							break;
						case 3:
							filters[n0, fn].Type = "HPSh2";
							break;
						case 4:
							filters[n0, fn].Type = "HPSh2";
							break;
						default:
							filters[n0, fn].Type = "PEQ";
							break;
					}
				}
			}
		}

		/// <summary>
		/// Creates the LAC window once and hooks its init-complete event. The subscription is made
		/// only here, so it is never added twice.
		/// </summary>
		public void LACInit()
		{
			if (LACInstance == null)
			{
				LACInstance = new LAC("PM");
				LACInstance.LACInitComplete += LACInstance_InitializationComplete;
			}
		}

		public BoxOrientation GetBoxFacing(int boxIndex)
		{
			return LACInstance.GetOrient(boxIndex) ? BoxOrientation.Front : BoxOrientation.Rear;
		}

		/// <summary>
		/// LAC returns the polarity of all boxes at once, so a 24-entry buffer is filled and one
		/// entry is read. boxIndex must be between 0 and 23.
		/// </summary>
		public BoxPolarity GetBoxPolarity(int boxIndex)
		{
			var arr = new bool[24];
			LACInstance.GetPolarity(arr);
			return arr[boxIndex] ? BoxPolarity.Positive : BoxPolarity.Negative;
		}

		public void SetArrayDelay(float mastDel)
		{
			LACInstance.SetMasterDel(mastDel);
		}

		public void SetBoxFacing(int boxIndex, BoxOrientation fr)
		{
			LACInstance.SetOrient(boxIndex, fr == BoxOrientation.Front);
		}

		public void SetBoxGroups(Collection<Collection<int>> colGr)
		{
			LACInstance.SetColGrups(colGr);
		}

		public void SetBoxPolarity(int boxIndex, BoxPolarity polar)
		{
			LACInstance.SetPolarity(boxIndex, polar == BoxPolarity.Positive);
		}

		/// <summary>
		/// bSetData is raised only for the duration of the LAC call. The type is also cached in
		/// arrBoxType for SetClusterType to use.
		/// </summary>
		public void SetBoxType(int n, BoxTypes bt)
		{
			LACInstance.bSetData = true;
			LACInstance.SetBoxType(n, bt, true);
			LACInstance.bSetData = false;
			arrBoxType[n] = bt;
		}

		/// <summary>
		/// Sets the cluster type, then clears the orientation-fixed and polarity-fixed flags so
		/// both can be edited in LAC again.
		/// </summary>
		public void SetClusterType(LAC.ClusterType clusterType, bool doMirror)
		{
			LACInstance.SetClustType(clusterType, doMirror);
			LACInstance.IsOrientationFixedByPM = false;
			LACInstance.bIsPolarityFixedByPM = false;

			// For row-balance clusters, the cached type of any box in either listed enum range is
			// collapsed to one plain type. Only arrBoxType changes; LAC's own box types stay as
			// they are.
			if (clusterType == LAC.ClusterType.eRowBalance)
			{
				for (int n = 0; n < 24; ++n)
				{
					if ((arrBoxType[n] >= BoxTypes.VT4887ADP_AN && arrBoxType[n] <= BoxTypes.VT4889ADP_DA) ||
						(arrBoxType[n] >= BoxTypes.VT4886 && arrBoxType[n] <= BoxTypes.VT4889PLUS))
						arrBoxType[n] = BoxTypes.VT4880;
				}
			}
		}
		/// <summary>
		/// Forwards to the single-argument overload. The enable array plays no part in the result.
		/// </summary>
		public void SetFilters(LACFilter[,] fltrs, bool[] bBoxPEQEnable)
		{
			SetFilters(fltrs);
		}

		/// <summary>
		/// Sends one box at a time for the first NumberOfBoxes boxes. SetLACfilters sets bSetData
		/// on each call, and the flag is cleared once after all boxes are sent.
		/// </summary>
		public void SetFilters(LACFilter[,] fltrs)
		{
			for (int n = 0; n < LACInstance.NumberOfBoxes; ++n)
			{
				// Copies slots 0 to 5. Slot 6 in the scratch buffers is never filled here.
				for (int f = 0; f < 6; ++f)
				{
					fenable[f] = fltrs[n, f].Enable;
					ftype[f] = fltrs[n, f].Type;
					ffreq[f] = fltrs[n, f].Freq;
					fgain[f] = fltrs[n, f].Gain;
					fq[f] = fltrs[n, f].Q;
					fslope[f] = fltrs[n, f].Slope;
				}
				SetLACfilters(n, fenable, ftype, ffreq, fgain, fq, fslope);
			}
			LACInstance.bSetData = false;
		}

		public void SetFiltersEnabled(bool[] bBoxPEQEnable)
		{
			LACInstance.bSetData = false;
		}

		/// <summary>
		/// Raises bSetData and leaves it raised. The caller has to clear it, as both SetFilters and
		/// GetLAC_Settings do.
		/// </summary>
		public void SetLACfilters(int n, bool[] enable, string[] type, int[] freq, double[] gain, double[] q,
			double[] slope)
		{
			LACInstance.bSetData = true;
			LACInstance.SetFilters(n, enable, type, freq, gain, q, slope);
		}

		/// <summary>
		/// Setting TopMost and then clearing it after Focus brings the window to the front without
		/// keeping it above other windows. Any exception is swallowed, and nothing happens if LAC
		/// has not been created.
		/// </summary>
		public void BringToTop()
		{
            try
            {
                if (LACInstance == null) return;
                LACInstance.TopMost = true;
                LACInstance.Focus();
                LACInstance.TopMost = false;
            }
            catch (Exception)
            {
            }
        }

		public void ShowInConfigureMode()
		{
			Show(StartLACMode.Config);
		}

		public void ShowInArrayShadingMode()
		{
			Show(StartLACMode.Shade);
		}

		/// <summary>
		/// The mode is recorded first. Nothing opens when there is no array to configure.
		/// </summary>
		private void Show(StartLACMode mode)
		{
			_launchMode = mode;
			if(CurrentArray == null) return;
			LACPrep();
			Show();
		}

		/// <summary>
		/// Runs once LAC has finished initialising and moves the whole array state into it.
		/// Calculation is off during loading and switched on as the last step.
		/// </summary>
		private void LACInstance_InitializationComplete(object sender, EventArgs e)
		{
			LACInstance.SetCalcEnable(false);
			// Saved LAC bytes are loaded first, so the array-driven settings that follow are
			// applied on top of them.
			if (CurrentArray.LACData != null)
				LACInstance.SetLACdata(CurrentArray.LACData.ToArray( ));
			LACInstance.TM_ArrayName = CurrentArray.DisplayName;
			LACInstance.IsBoxCountFixed = false;
			LACInstance.IsBoxTypeFixed = false;
			LACInstance.IsGainFixed = false;
			LACInstance.IsDelayFixed = false;
			LACInstance.IsEQFixed = false;
			LACInstance.IsGroupingFixed = false;
			LACInstance.IsOrientationFixedByPM = false;
			LACInstance.bIsPolarityFixedByPM = false;
			LACInstance.bIsInTorbevelMode = TeltaNexApplication.InTorbevelMode;
			// These setters also raise the reset events, so listeners see a valid state before any
			// data is loaded.
			IsArrayValidInTM = true;
			IsGroupingValidInTM = true;
			// Box count, types, facing, crossover, throw, groups and per-circuit settings are
			// pushed before the cluster type is chosen.
			UpdateLACFromArray();
		    // Stacked-on-end arrays become row balance, otherwise an inverted Y axis gives a
		    // hanging column, and anything else is a plain column. Mirroring follows the array.
		    LAC.ClusterType clusterType = LAC.ClusterType.eColumn;
		    if (CurrentArray.IsStackedOnEnd) clusterType = LAC.ClusterType.eRowBalance;
		    else if (CurrentArray.InvertYAxis) clusterType = LAC.ClusterType.eColumnHang;
            SetClusterType(clusterType, CurrentArray.IsMirrored);

			// The edit callbacks are hooked only after the initial load has finished.
			LACInstance.DataCopy += LAC_DataCopy;
			LACInstance.NumBoxReset += LAC_NumBoxReset;
			LACInstance.TypeBoxReset += LAC_TypeBoxReset;
			LACInstance.GroupsReset += LAC_GroupsReset;
			LACInstance.FiltersReset += LAC_FiltersReset;

			LACInstance.IsClusterTypeFixedByTM = true;
			LACInstance.SetCalcEnable(true);
		}

		/// <summary>
		/// True once LACInit has created the window.
		/// </summary>
		public bool IsOpen { get { return LACInstance != null; } }
		private LAC LACInstance { get; set; }
		private IConfigByLAC CurrentArray { get; set; }
		private IPMVenueViewModel Surface { get; set; }

		/// <summary>
		/// Handles LAC's data-copy event: first writes LAC's settings into the venue array, then
		/// copies LAC's raw byte data onto the array and each alias.
		/// </summary>
		private void LAC_DataCopy(object sender, EventArgs e)
		{
			UpdateArrayFromLAC();
			// Each array gets its own new list built from LAC's bytes, so the lists are not shared
			// between arrays.
			CurrentArray.GetAliasedItemsAndSelf().ForEach(array => array.LACData = new List<byte>(LACInstance.byteLACdata));
		}

		/// <summary>
		/// After the box types change in LAC, validity is checked again and the crossover choices
		/// are rebuilt from the product names of the boxes now present.
		/// </summary>
		private void LAC_TypeBoxReset(object sender, EventArgs e)
		{
			LACInstance.bIsArrayValidInTM = IsLACArrayValidInTM();
			var tuningData = new SpeakerTuningData();
			for (int i = 0; i < LACInstance.NumberOfBoxes; i++)
			{
				var lacProductName = ProductNameFromBoxType(LACInstance.GetBoxType(i));
				if (!string.IsNullOrEmpty(lacProductName))
					tuningData.SpeakerAdded(lacProductName, true);
			}
			var lacCrossover = LACInstance.GetCrossoverMode();
			// LAC's current crossover is kept only if the new box mix still offers it; otherwise
			// the tuning data keeps its own default.
			var crossoverIntialValue = lacCrossover.ToParserCrossover();
			if(tuningData.CrossoverChoices.Contains(crossoverIntialValue))
				tuningData.Crossover = crossoverIntialValue;

			SetLACCrossover(tuningData);
		}

		private void LAC_NumBoxReset(object sender, EventArgs e)
		{
			LACInstance.bIsArrayValidInTM = IsLACArrayValidInTM();
		}

		/// <summary>
		/// Zero boxes count as valid. Otherwise every box is checked against the one above it, and
		/// then the whole list must pass three stack rules.
		/// </summary>
		private bool IsLACArrayValidInTM()
		{
			if (LACInstance.NumberOfBoxes == 0)
				return true;
			var modelsInLAC = new List<SpeakerModel>();
			var productInLAC = LACInstance.GetBoxType(0).ToString();
			var wrapper = new SpeakerModel(productInLAC);
			modelsInLAC.Add(wrapper);
			// For i = 0, Math.Max makes box 0 compare with itself, so a single box is still
			// checked for None and for whether it can be positioned. For i = 2 the pair is boxes 1
			// and 2.
			for (int i = 0; i < LACInstance.NumberOfBoxes; i++)
			{
				var a = LACInstance.GetBoxType(Math.Max(0, i - 1));
				var b = LACInstance.GetBoxType(i);
				wrapper = new SpeakerModel(b.ToString());
				modelsInLAC.Add(wrapper);
				// Any None box fails at once, before the position check is called.
				if (a == BoxTypes.None || b == BoxTypes.None) return false;
				if (CurrentArray.CanPositionSpeakers(ProductNameFromBoxType(a), ProductNameFromBoxType(b)) == false)
					return false;
			}
			// The list is built top-down from LAC. It is reversed for arrays with an inverted Y
			// axis, and that same flag is passed to the combination rule.
			if(CurrentArray.InvertYAxis)
				modelsInLAC.Reverse();
			var isCombinationRuleValid = StackableSpeakers.CombinationFollowsSubRules(modelsInLAC, CurrentArray.InvertYAxis);
			var isPresetRuleValid = !StackableSpeakers.IsBadCombinationForPresets(modelsInLAC);
			var isPowerAndPassiveRuleValid = !MixingPowerAndPassive(modelsInLAC);
			if(isCombinationRuleValid && isPresetRuleValid && isPowerAndPassiveRuleValid)
				return true;
			return false;
		}

		/// <summary>
		/// You can only mix power and passive amps outside JBL's array mode if there is no electronic crossover between them.
		/// </summary>
		/// <returns>True if the spot where you are is a spot where power and passive EQ do not get along.</returns>
		private bool MixingPowerAndPassive(IEnumerable<SpeakerModel> modelsInLAC)
		{
			// No devices in other columns means there is nothing to conflict with.
			if (_devicesInOtherCols == null || !_devicesInOtherCols.Any(mm => true))
				return false;
			// If any other-column device is powered, any passive box in LAC is a conflict. If none
			// are powered, any powered box in LAC is a conflict.
			if (_devicesInOtherCols.Any(mm => mm.IsPowered))
			{
				if (modelsInLAC.Any(mm => !mm.IsPowered))
					return true;
			}
			else if (modelsInLAC.Any(mm => mm.IsPowered))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pushes the array into LAC in a fixed order: box count, then per-position type and
		/// facing, crossover, throw, groups, and finally each circuit's stored data.
		/// </summary>
		private void UpdateLACFromArray()
		{
			LACInstance.NumberOfBoxes = CurrentArray.Count;
			foreach (var position in CurrentArray.AllVenueDevices)
			{
				var boxType = BoxTypeFromProductName(position.ProductInfo.ProductName);
				// The device's index in the array picks the LAC box slot, so the order in which
				// devices are visited does not matter.
				var site = CurrentArray.GetIndexOf(position);
				SetBoxType(site, boxType);
				SetBoxFacing(site, CurrentArray.DeviceIsRearFiring(site) ? BoxOrientation.Rear : BoxOrientation.Front);
			}

			// Passing null makes SetLACCrossover take its choices from the array's LAC helper.
			SetLACCrossover(null);
			SetLACThrow();
			SendCircuitDataToLAC();
			// Circuit data is pulled into the helpers first, so GetLAC_Settings reads current
			// values when it sends EQ, attenuation, delay and polarity.
			PullLACSettingsFromArray();
			GetLAC_Settings(true);
		}

		/// <summary>
		/// Sends LAC the list of allowed crossovers and the index of the current one. Choices come
		/// from the given tuning data, or from the array when it is null.
		/// </summary>
		private void SetLACCrossover(SpeakerTuningData tuningData)
		{
			Crossover xover;
			Crossover[] crossoverChoices;
			if (tuningData != null)
			{
				crossoverChoices = tuningData.CrossoverChoices.ToArray();
				xover = tuningData.Crossover;
			}
			else
			{
				CurrentArray.LACHelper.GetCrossover(out crossoverChoices, out xover);
			}
			// With no choices, three defaults are used. For example, if the current crossover is
			// System, lacIndex becomes 1; if it is not in the list at all, lacIndex stays 0.
			if (crossoverChoices.Count() == 0) // no configuration yet, we should go ahead and use some defaults
				crossoverChoices = new[] { Crossover.Bypass, Crossover.System, Crossover.Mode12dB };
			var crossoverChoicesJBL = new CrossoverModes[crossoverChoices.Length];
			int lacIndex = 0;
			// If a crossover appears more than once, the last match sets the index.
			for (int i = 0; i < crossoverChoices.Length; i++)
			{
				crossoverChoicesJBL[i] = crossoverChoices[i].ToJBLCrossover();
				if (crossoverChoices[i] == xover) lacIndex = i;
			}
			LACInstance.SetCrossoverMode(crossoverChoicesJBL, lacIndex);
		}

		/// <summary>
		/// Wide and ShortThrow map to horizontal; Fixed, Tiltable, Tight and Custom map to
		/// vertical; Subwoofer maps to subwoofer. Any other value keeps the horizontal default.
		/// </summary>
		private void SetLACThrow()
		{
			var xthrow = CurrentArray.LACHelper.GetThrow();
			var dspMode = DSPmode.Horzizontal;
			switch (xthrow)
			{
				case Throw.Wide:
				case Throw.ShortThrow:
					dspMode = DSPmode.Horzizontal;
					break;
				case Throw.Fixed:
				case Throw.Tiltable:
				case Throw.Tight:
				case Throw.Custom:
					dspMode = DSPmode.Vertical;
					break;
				case Throw.Subwoofer:
					dspMode = DSPmode.Subwoofer;
					break;
			}
			LACInstance.SetDSP_Mode(dspMode);
		}

		/// <summary>
		/// Writes LAC's state back into the venue array. It stops before storing anything if any
		/// box is still None.
		/// </summary>
		private void UpdateArrayFromLAC()
		{
			TelnetLog.Assert(IsLACArrayValidInTM());

			for (int i = 0; i < LACInstance.NumberOfBoxes; ++i)
				if (LACInstance.GetBoxType(i) == BoxTypes.None)
				{
					TelnetLog.Assert(false, "BoxType.None is invalid.");
					return; //--bottom--
				}

			// Devices are removed and re-added only when the box list or grouping has changed.
			// Otherwise the existing devices are kept and only their settings are updated.
			if (CurrentArrayNeedsUpdating())
			{
				using (var waitCursor = new DisablingWindowWaitCursor(_events))
				{
					// Must be read before EmptyCurrentArray runs, because emptying always leaves
					// the count at zero.
					_addSpeakersToEmptyArray = CurrentArray.AllVenueDevices.Count <= 0;

					EmptyCurrentArray();
					BuildArrayFromLACData();
				}
			}
			// Facing is synced only for box types that IsSubModel accepts, and only where LAC and
			// the array disagree. The device at column 0, row i is updated through its view model.
			for (int i = 0; i < LACInstance.NumberOfBoxes; i++)
			{
				var olCabinetIsRearFiring = SpeakerModel.IsSubModel(ProductNameFromBoxType(LACInstance.GetBoxType(i)));
				bool isRearFiring = GetBoxFacing(i) == BoxOrientation.Rear;
				if (olCabinetIsRearFiring && isRearFiring != CurrentArray.DeviceIsRearFiring(i))
				{
					var position = new Point(0, i);
					var device = Surface.FindDevice(CurrentArray.GetDeviceAtPosition(position).Key) as IPMDeviceBaseViewModel;
					if (device != null) device.IsRearFiring = isRearFiring;
				}
			}
			// Settings are stored per circuit first, then pushed into the array, then crossover
			// and throw are read back, and dirty state is updated last.
			StoreLAC_Settings(true);
			PushLACSettingToArray();
			GetCrossoverFromLAC();
			GetThrowFromLAC();
			UpdateDirtyOnStore();
		}

		/// <summary>
		/// Writes LAC's current crossover onto CurrentArray and each non-null alias.
		/// </summary>
		private void GetCrossoverFromLAC()
		{
			var jblCrossover = LACInstance.GetCrossoverMode();
			var crossover = jblCrossover.ToParserCrossover();
			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
				if(array != null)
					array.LACHelper.SetCrossover(crossover);
		}

		/// <summary>
		/// Maps LAC's DSP mode back to a throw. This is not a full round trip: ShortThrow goes to
		/// LAC as horizontal and comes back as Wide.
		/// </summary>
		private void GetThrowFromLAC()
		{
			var throww = Throw.Wide;
			var lacDspMode = LACInstance.GetDSP_Mode();
			if (lacDspMode == DSPmode.Horzizontal || lacDspMode == DSPmode.Mono)
			{
				throww = Throw.Wide;
			}
			else if (lacDspMode == DSPmode.Vertical)
			{
				// Vertical mode keeps the array's Fixed, Tiltable or Tight throw. Any other array
				// throw becomes Custom.
				var arrayThrow = CurrentArray.LACHelper.GetThrow();
				if (arrayThrow == Throw.Fixed || arrayThrow == Throw.Tiltable || arrayThrow == Throw.Tight)
					throww = arrayThrow;
				else
					throww = Throw.Custom;
			}
			else if (lacDspMode == DSPmode.Subwoofer)
			{
				throww = Throw.Subwoofer;
			}
			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
				if(array != null)
					 array.LACHelper.SetThrow(throww);
		}

		/// <summary>
		/// Returns true when the array's devices no longer match LAC: a different count, a
		/// different product at any row, missing groups on either side, or a multi-position circuit
		/// with no exactly matching LAC group.
		/// </summary>
		private bool CurrentArrayNeedsUpdating()
		{
			if(CurrentArray.AllVenueDevices.Count != LACInstance.NumberOfBoxes)
				return true; 
			for (var n = 0; n < LACInstance.NumberOfBoxes; n++)
			{
				// The device at column 0 of row n is compared by name with the product name of LAC
				// box n.
				if (ProductNameFromBoxType(LACInstance.GetBoxType(n)) != CurrentArray.GetDeviceAtPosition(new Point(0, n)).Name)
					return true;
			}
			var circuits = LACInstance.GetGroups(); //Collection<Collection<int>>
			// Missing or empty groups on either side count as a change.
			if (circuits == null || circuits.Count == 0) return true;
			var arrayCircuits = CurrentArray.GetCircuits();
			if (arrayCircuits == null || arrayCircuits.Count == 0) return true;

			foreach (var arrayCircuit in arrayCircuits)
			{
				var arrayPositions = CurrentArray.GetPositionsInCircuit(arrayCircuit.Id);
				// Single-position circuits are skipped.
				if (arrayPositions.Count == 1) continue;
				// LAC groups are 1-based. A circuit at rows 2 and 3 looks for the LAC group
				// containing 3, and that group must be exactly {3, 4}.
				var findMe = arrayPositions[0].Y + 1;
				var matchGroup = circuits.FirstOrDefault(list => list.Contains(findMe));
				if (matchGroup == null) return true;
				if (matchGroup.Count != arrayPositions.Count) return true;
				bool valid = arrayPositions.TrueForAll(pos => matchGroup.Contains(pos.Y + 1));
				if (!valid) return true;
			}

			return false;
        }

		/// <summary>
		/// For each array and alias, pairs the i-th circuit with the i-th group from CurrentArray
		/// and passes that group's first 0-based position to the helper.
		/// </summary>
		private void PushLACSettingToArray()
		{
			// Groups are built once from CurrentArray and reused for every alias, so the pairing
			// relies on aliases listing their circuits in the same order.
			var lacGroups = BuildCircuitListSet();
			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
			{
				if(array == null) continue;
				var i = 0;
				foreach (var arrayCircuit in array.GetCircuits())
				{
					if(arrayCircuit == null) break;
					var positionsInCircuit = lacGroups[i++];
					var pos = positionsInCircuit[0];
					array.LACHelper.PushAssociatedLACDataToArray(arrayCircuit, pos);
				}
			}
		}

		/// <summary>
		/// Updates the dirty state of CurrentArray's LAC helper and of each non-null alias.
		/// </summary>
		private void UpdateDirtyOnStore()
		{
			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
			{
				if (array == null) 
					continue;
				array.LACHelper.UpdateDirty();
			}
		}

		/// <summary>
		/// Reads back the current filters from LAC, then for each circuit stores the settings of
		/// that circuit's first box.
		/// </summary>
		private void StoreLAC_Settings(bool includeEQ)
		{
			// Refreshing here means the stored EQ is LAC's current state, not whatever was held
			// before.
			filters = GetFilters();
			var lacGroups = BuildCircuitListSet();

			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
			{
				if(array == null) continue;
				var i = 0;
				// Each aliased array's own circuits drive this loop, and each circuit is paired by
				// order with a group from BuildCircuitListSet.
				foreach (var arrayCircuit in array.GetCircuits())
				{
					if(arrayCircuit == null) break;
					var lacFilterData = new List<LACFilterData>();
					var wetdrygain = 0d;

					var positionsInCircuit = lacGroups[i++];
					var pos = positionsInCircuit[0];

					if (includeEQ)
					{
						// Only the first five filter slots are stored.
						for (int iFilter = 0; iFilter < 5; ++iFilter)
						{
							var filterData = filters[pos, iFilter].ToStorageFilter();
							lacFilterData.Add(filterData);
						}
						// LAC returns attenuation as a string, and double.Parse reads it with the
						// current culture.
						wetdrygain = double.Parse(LACInstance.GetBoxAtt(pos));
					}
					// LAC's box delay is divided by 1000 before storing. For example, "2500" is
					// stored as 2.5; GetLAC_Settings multiplies it back.
					var delay = double.Parse(LACInstance.GetBoxDel(pos)) / 1000.0;
					// The stored polarity flag is true when the box is Negative.
					var polarity = GetBoxPolarity(pos) == BoxPolarity.Negative;
					array.LACHelper.AddLACFilterData(arrayCircuit, lacFilterData, wetdrygain, includeEQ, delay, polarity);
				}
				// The master delay uses the same scale of one thousand as the box delays.
				array.LACHelper.LACCoarseDelay = LACInstance.MasterDel / 1000.0; 
			}
		}


		/// <summary>
		/// For each non-null array, loads the stored LAC data of each circuit into its helper,
		/// stopping at the first null circuit.
		/// </summary>
		private void PullLACSettingsFromArray()
		{
			foreach(var container in CurrentArray.GetAliasedItemsAndSelf())
			{
				if(container == null) continue;
				foreach(var circuit in container.GetCircuits().TakeWhile(circ => circ != null))
					container.LACHelper.PullAssociatedLACDataFromArray(circuit);
			}
		}

		/// <summary>
		/// The counterpart of StoreLAC_Settings: for every box in every circuit it applies that
		/// circuit's stored EQ, attenuation, enable flag, polarity and delay to LAC.
		/// </summary>
		private void GetLAC_Settings(bool includeEQ)
		{
			filters = GetFilters();
			// This variable refers to the same array as IsEnableAll, so the writes below change
			// that field.
			var finalStateAllEnable = IsEnableAll;

			List<ICircuit> arrayCircuits = CurrentArray.GetCircuits();
			if (arrayCircuits != null && arrayCircuits.Count > 0)
			{
				var circuits4Lac = BuildCircuitListSet();
				var defaultData = new LACFilterData();
				// Groups from BuildCircuitListSet are 0-based box indexes, and c picks the circuit
				// with the same index in arrayCircuits.
				for (var c = 0; c < circuits4Lac.Count; c++)
				{
					var lacGroup = circuits4Lac[c];
					foreach (var pos in lacGroup)
					{
						if (includeEQ)
						{
							List<LACFilterData> filterData;
							double wetDry;
							bool isEnabled;
							if(CurrentArray.LACHelper.GetLACFilterDataFromCircuit(arrayCircuits[c], out filterData, out wetDry, out isEnabled) && filterData !=null && filterData.Count > 0)
							{
								for (int iFilter = 0; iFilter < 5; ++iFilter)
								{
									// Only stored entries that differ from a default LACFilterData
									// replace what LAC currently has in slots 0 to 4.
									if(filterData[iFilter] != defaultData)
										filters[pos, iFilter] = filterData[iFilter].ToLACFilter();
								}
							}
							// Attenuation and the enable flag are set even when no filter data was
							// found.
							LACInstance.SetBoxAtt(pos, wetDry.ToString());
							finalStateAllEnable[pos] = isEnabled;
						}
						GetLAC_Polarity(arrayCircuits[c], pos);
						var delays = CurrentArray.LACHelper.GetLACDelayFromCircuit(arrayCircuits[c]);
						// The stored delay is multiplied by 1000 for LAC. For example, 2.5 is sent
						// as "2500".
						LACInstance.SetBoxDel(pos, (delays * 1000.0).ToString());
					}
				}
				// Sends the whole merged matrix back to LAC and then clears bSetData, which
				// SetLACfilters leaves raised.
				SetFilters(filters);
				LACInstance.bSetData = false;
			}
			else
				for (int i = 0; i < CurrentArray.Count; i++)
					GetLAC_Polarity(null, i);


			// The coarse delay is scaled by 1000 in the same way as the box delays.
			var lacCoarseDelay = (float)CurrentArray.LACHelper.GetLACCoarseDelay() * 1000f;
			SetArrayDelay(lacCoarseDelay);
		}


		/// <summary>
		/// Reads all 24 boxes from LAC into a new matrix, whatever NumberOfBoxes is. These local
		/// buffers hide the fields of the same names.
		/// </summary>
		private LACFilter[,] GetFilters()
		{
			var fenable = new bool[7];
			var ftype = new string[7];
			var ffreq = new int[7];
			var fgain = new double[7];
			var fq = new double[7];
			var fslope = new double[7];
			var fltrs = new LACFilter[24, 7];

			for (int n = 0; n < 24; ++n)
			{
				bool berror;
				LACInstance.GetFiltersN(n, fenable, ftype, ffreq, fgain, fq, fslope, out berror);
				// Only slots 0 to 5 are copied, so slot 6 of every box holds the default struct
				// value.
				for (int f = 0; f < 6; ++f)
				{
					fltrs[n, f].Enable = fenable[f];
					fltrs[n, f].Type = ftype[f];
					fltrs[n, f].Freq = ffreq[f];
					fltrs[n, f].Gain = fgain[f];
					fltrs[n, f].Q = fq[f];
					fltrs[n, f].Slope = fslope[f];
				}
			}

			return fltrs;
		}

		//if we are getting box polar data from the circuit, take it and use it
		//when we get the crossover data, we will use it to compute the front box polarity
		private void GetLAC_Polarity(ICircuit circuit, int boxIndex)
		{
			// A polarity stored on the circuit always wins.
			bool polar;
			if (circuit != null && CurrentArray.LACHelper.GetLACPolarityFromCircuit(circuit, out polar))
			{
				var boxPolarity = polar ? BoxPolarity.Positive : BoxPolarity.Negative;
				SetBoxPolarity(boxIndex, boxPolarity);
				return; //--bottom
			}
			
			// Otherwise the polarity comes from the crossover: a front-facing box gets the front
			// polarity, and a rear-facing box gets the opposite.
			var crossover = CurrentArray.LACHelper.GetCrossover();
			var frontPolarity = GetPolarityForFront(crossover);
			var rearPolarity = frontPolarity == BoxPolarity.Positive ? BoxPolarity.Negative : BoxPolarity.Positive;
			var productName = ProductNameFromBoxType(LACInstance.GetBoxType(boxIndex));
			// Box types that IsSubModel rejects are left with whatever polarity LAC already has.
			if (!SpeakerModel.IsSubModel(productName)) 
				return;
			
			var orientation = GetBoxFacing(boxIndex);
			var polarity = orientation == BoxOrientation.Front ? frontPolarity : rearPolarity;
			SetBoxPolarity(boxIndex, polarity);
		}

		/// <summary>
		/// Bypass gives Negative. Every other crossover, whether listed or not, gives Positive.
		/// </summary>
		private BoxPolarity GetPolarityForFront(Crossover crossover)
		{
			var polarity = BoxPolarity.Positive;
			switch (crossover)
			{
				case Crossover.Bypass:
					polarity = BoxPolarity.Negative;
					break;
				case Crossover.System:
				case Crossover.Mode12dB:
					polarity = BoxPolarity.Positive;
					break;
				case Crossover.Mode48dB:
				case Crossover.Mode24dB:
				case Crossover.Mode12dB_ZeroDegree:
				case Crossover.Mode12dB_Delta:
				case Crossover.Mode24dB_AdjLinear:
				case Crossover.Mode24dB_Butterworth:
					polarity = BoxPolarity.Positive;
					break;
			}
			return polarity;
		}

		/// <summary>
		/// Adds one device per LAC box at the array's column, in LAC order, then rebuilds the
		/// circuits on CurrentArray and each alias from LAC's groups.
		/// </summary>
		private void BuildArrayFromLACData()
		{
			using (new SuspendAction(SuspendAction.SuspendActionType.SuspendFocusChange))
			{
				for (var i = 0; i < LACInstance.NumberOfBoxes; i++)
				{
					var productName = ProductNameFromBoxType(LACInstance.GetBoxType(i));
					var position = new System.Windows.Point(CurrentArray.ColumnNumber, i);
					AddDeviceToArray(productName, position, true);
				}
			}

			// When box 0 is powered, LAC's groups are dropped, and every array falls back to
			// SetupAllCircuits() with no arguments.
			var boxGroups = LACInstance.GetGroups();
			var productLac = ProductNameFromBoxType(LACInstance.GetBoxType(0));
			var wrapper = new SpeakerModel(productLac);
			if (wrapper.IsPowered)
				boxGroups = new Collection<Collection<int>>();

			foreach (var array in CurrentArray.GetAliasedItemsAndSelf())
			{
				if(array == null) continue;
				// Each circuit is named after the type of its group's first box. Group numbers are
				// 1-based, so boxGroup[0] - 1 is a box index.
				if (boxGroups != null && boxGroups.Count != 0)
				{
					var found = new bool[LACInstance.NumberOfBoxes];
					var circuits = new List<Tuple<SpeakerModel, List<int>>>();
					foreach (var boxGroup in boxGroups)
					{
						var groupBoxTypeString = ProductNameFromBoxType(LACInstance.GetBoxType( boxGroup[0] - 1));
						var group = new SpeakerModel(groupBoxTypeString);
						var data = new Tuple<SpeakerModel, List<int>>(group, boxGroup.ToList());
						circuits.Add(data);
						foreach (var index in boxGroup)
							found[index-1] = true;
					}
					// Every box that is in no group gets a circuit of its own. With 4 boxes and
					// groups {{1,2}}, the circuits are [1,2], [3] and [4].
					for (int index = 0; index < found.Length; ++index)
						if (found[index] == false)
						{
							var individualBoxType = ProductNameFromBoxType(LACInstance.GetBoxType(index));
							var individual = new SpeakerModel(individualBoxType);
							var list = new List<int> { index + 1 };
							var data = new Tuple<SpeakerModel, List<int>>(individual, list);
							circuits.Add(data);
						}
					array.SetupAllCircuits(circuits);
				}
				else
					array.SetupAllCircuits();
			}
		}

		/// <summary>
		/// Removes devices one by one from position (0, 0) until the array is empty, with focus
		/// changes suspended.
		/// </summary>
		private void EmptyCurrentArray()
		{
			using (new SuspendAction(SuspendAction.SuspendActionType.SuspendFocusChange))
			{
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				// The loop ends only when each removal lowers Count, so the stopwatch is a limit.
				// After 120000 ms it logs a failure and stops.
				while (CurrentArray.Count > 0)
				{
					var element = CurrentArray.GetDeviceAtPosition(new Point(0, 0));
					TelnetLog.Assert(element != null);
					RemoveDeviceFromVenue(element);
					if (stopwatch.Elapsed.TotalMilliseconds > 120000)
					{
						TelnetLog.Fail("Failed to remove all the elements in the array.");
						break;
					}
				}
			}
		}

		private void LAC_FiltersReset(object sender, EventArgs e)
		{
		}

		private void LAC_GroupsReset(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Sends the array's circuits to LAC as 1-based groups. Nothing is sent when the array has
		/// no circuits.
		/// </summary>
		private void SendCircuitDataToLAC()
		{
			var circuits = BuildCircuitListSet(1);

			if (circuits.Count > 0)
			{
				SetBoxGroups(circuits);
			}
        }

		/// <summary>
		/// Lists the row of each position in each circuit, plus offset, stopping at the first null
		/// circuit. For rows 0 and 1, offset 0 gives {0,1} and offset 1 gives {1,2}, which matches
		/// LAC's numbering.
		/// </summary>
		private Collection<Collection<int>> BuildCircuitListSet(int offset = 0)
		{
			var containers = new List<List<int>>();

			foreach (var circuit in CurrentArray.GetCircuits())
			{
				if(circuit == null) break;
				var circuitList = new List<int>();
				var deviceCircuitsInArray = CurrentArray.GetPositionsInCircuit(circuit.Id);
				deviceCircuitsInArray.ForEach(pt => circuitList.Add(pt.Y + offset));

				containers.Add(circuitList);
			}
			{
				var output = new Collection<Collection<int>>();
				for (var index = 0; index < containers.Count(); index++)
					output.Add(new Collection<int>(containers[index]));
				return output;
			}
		}

		/// <summary>
		/// Adds one device of the named product at the given position on CurrentArray's path. It
		/// passes _addSpeakersToEmptyArray, which was set before the array was emptied.
		/// </summary>
		private void AddDeviceToArray(string productName, System.Windows.Point position, bool suppressReAdrressing)
		{
			IProductInfo info = _productInfoCollection.GetProdInfoFromClassName(productName);
			var quantityItem = new QuantityItem<IProductInfo>(info) { Quantity = 1 };
			IDeviceCreationSettings settings = null;

			Surface.AddDevices(info, new List<IVenueObject>(), position, null, CurrentArray.Path, quantityItem, ref settings, suppressReAdrressing, _addSpeakersToEmptyArray);
		}

		/// <summary>
		/// Does nothing when the device is no longer found on the surface.
		/// </summary>
		private void RemoveDeviceFromVenue(IVenueDevice device)
		{
			var item = Surface.Find(device.Key);
			if (item == null) return;
			_deleteContainer.RemoveElements(new List<IVenueObject> { item }, false, true);
		}

		/// <summary>
		/// Maps a LAC box type to the product name used in the venue. A type not listed here, None
		/// included, gives an empty name.
		/// </summary>
		private string ProductNameFromBoxType(BoxTypes boxType)
		{
			var name = string.Empty;
			switch (boxType)
			{
				case BoxTypes.VT4880ADP_AN:
					name = "VT4880ADP-AN";
					break;
				case BoxTypes.VT4880ADP_CN:
					name = "VT4880ADP-CN";
					break;
				case BoxTypes.VT4880ADP_DA:
					name = "VT4880ADP-DA";
					break;
				case BoxTypes.VT4880:
					name = "VT4880";
					break;
				case BoxTypes.VT4880A:
					name = "VT4880A";
					break;
				case BoxTypes.VT4881ADP_AN:
					name = "VT4881ADP-AN";
					break;
				case BoxTypes.VT4881ADP_CN:
					name = "VT4881ADP-CN";
					break;
				case BoxTypes.VT4881ADP_DA:
					name = "VT4881ADP-DA";
					break;
				case BoxTypes.VT4881A:
					name = "VT4881A";
					break;
				case BoxTypes.VT4882DP_AN:
					name = "VT4882DP-AN";
					break;
				case BoxTypes.VT4882DP_CN:
					name = "VT4882DP-CN";
					break;
				case BoxTypes.VT4882DP_DA:
					name = "VT4882DP-DA";
					break;
				case BoxTypes.VT4882:
					name = "VT4882";
					break;
				case BoxTypes.VT4883:
					name = "VT4883";
					break;
				case BoxTypes.VT4886:
					name = "VT4886";
					break;
				case BoxTypes.VT4887ADP_AN:
					name = "VT4887ADP-AN";
					break;
				case BoxTypes.VT4887ADP_CN:
					name = "VT4887ADP-CN";
					break;
				case BoxTypes.VT4887ADP_DA:
					name = "VT4887ADP-DA";
					break;
				case BoxTypes.VT4887:
					name = "VT4887";
					break;
				case BoxTypes.VT4887A:
					name = "VT4887A";
					break;
				case BoxTypes.VT4888DP_AN:
					name = "VT4888DP-AN";
					break;
				case BoxTypes.VT4888DP_CN:
					name = "VT4888DP-CN";
					break;
				case BoxTypes.VT4888DP_DA:
					name = "VT4888DP-DA";
					break;
				case BoxTypes.VT4888:
					name = "VT4888";
					break;
				case BoxTypes.VT4889ADP_AN:
					name = "VT4889ADP-AN";
					break;
				case BoxTypes.VT4889ADP_CN:
					name = "VT4889ADP-CN";
					break;
				case BoxTypes.VT4889ADP_DA:
					name = "VT4889ADP-DA";
					break;
				case BoxTypes.VT4889:
					name = "VT4889";
					break;
				case BoxTypes.VT4889PLUS:
					name = "VT4889-1";
					break;
				case BoxTypes.VT4889M4:
					name = "VT4889-M4";
					break;
                case BoxTypes.VTXV20AN:
                    name = "VTX_V20";
                    break;
				case BoxTypes.VTXV25:
					name = "VTX_V25";
					break;
                case BoxTypes.VTXV25CS:
                    name = "VTX_V25_CS";
                    break;
                case BoxTypes.VTXV25II:
                    name = "VTX_V25_II";
                    break;
                case BoxTypes.VTXV25IICS:
                    name = "VTX_V25_II_CS";
                    break;
				case BoxTypes.VTXS28AN:
					name = "VTX_S28";
					break;
				case BoxTypes.VTXG28AN:
					name = "VTX_G28";
					break;
				case BoxTypes.VTXS25AN:
					name = "VTX_S25";
					break;
			}
			// Any name missing from the product list is logged as an error and returned as empty.
			// Callers treat an empty name as "no product".
			if (!NodeCollectionManager.Instance.Products.Contains(name))
			{
				EventLog.TeltaNexLog.Log(0, EventLog.logType.Error,
					EventLog.logCategory.Memory, EventLog.logPriority.Normal, System.DateTime.Now,
					"Missing LAC Device Type", "The LAC product " + name + " was not found in " + TeltaNexStrings.APP_NAME + ".");
				name = string.Empty;
			}
			return name;
		}

		/// <summary>
		/// The reverse of ProductNameFromBoxType. Any name not listed gives BoxTypes.None, which
		/// IsLACArrayValidInTM and UpdateArrayFromLAC both reject.
		/// </summary>
		private BoxTypes BoxTypeFromProductName(string productName)
		{
			var boxType = BoxTypes.None;
			if (productName == "VT4880ADP-AN")  boxType = BoxTypes.VT4880ADP_AN;
		    else if (productName == "VT4880ADP-CN")  boxType = BoxTypes.VT4880ADP_CN;
		    else if (productName == "VT4880ADP-DA")  boxType = BoxTypes.VT4880ADP_DA;
		    else if (productName == "VT4880")  boxType = BoxTypes.VT4880;
		    else if (productName == "VT4880A")  boxType = BoxTypes.VT4880A;
		    else if (productName == "VT4881ADP-AN")  boxType = BoxTypes.VT4881ADP_AN;
		    else if (productName == "VT4881ADP-CN")  boxType = BoxTypes.VT4881ADP_CN;
		    else if (productName == "VT4881ADP-DA")  boxType = BoxTypes.VT4881ADP_DA;
		    else if (productName == "VT4881A")  boxType = BoxTypes.VT4881A;
		    else if (productName == "VT4882DP-AN")  boxType = BoxTypes.VT4882DP_AN;
		    else if (productName == "VT4882DP-CN")  boxType = BoxTypes.VT4882DP_CN;
		    else if (productName == "VT4882DP-DA")  boxType = BoxTypes.VT4882DP_DA;
		    else if (productName == "VT4882")  boxType = BoxTypes.VT4882;
		    else if (productName == "VT4883")  boxType = BoxTypes.VT4883;
		    else if (productName == "VT4886")  boxType = BoxTypes.VT4886;
		    else if (productName == "VT4887ADP-AN")  boxType = BoxTypes.VT4887ADP_AN;
		    else if (productName == "VT4887ADP-CN")  boxType = BoxTypes.VT4887ADP_CN;
		    else if (productName == "VT4887ADP-DA")  boxType = BoxTypes.VT4887ADP_DA;
		    else if (productName == "VT4887")  boxType = BoxTypes.VT4887;
		    else if (productName == "VT4887A")  boxType = BoxTypes.VT4887A;
		    else if (productName == "VT4888DP-AN")  boxType = BoxTypes.VT4888DP_AN;
		    else if (productName == "VT4888DP-CN")  boxType = BoxTypes.VT4888DP_CN;
		    else if (productName == "VT4888DP-DA")  boxType = BoxTypes.VT4888DP_DA;
		    else if (productName == "VT4888")  boxType = BoxTypes.VT4888;
		    else if (productName == "VT4889ADP-AN")  boxType = BoxTypes.VT4889ADP_AN;
		    else if (productName == "VT4889ADP-CN")  boxType = BoxTypes.VT4889ADP_CN;
		    else if (productName == "VT4889ADP-DA")  boxType = BoxTypes.VT4889ADP_DA;
		    else if (productName == "VT4889")  boxType = BoxTypes.VT4889;
		    else if (productName == "VT4889-M4")  boxType = BoxTypes.VT4889M4;
		    else if (productName == "VT4889-1")  boxType = BoxTypes.VT4889PLUS;
		    else if (productName == "VTX_V25")  boxType = BoxTypes.VTXV25;
		    else if (productName == "VTX_V25_CS")  boxType = BoxTypes.VTXV25CS;
		    else if (productName == "VTX_V25_II")  boxType = BoxTypes.VTXV25II;
		    else if (productName == "VTX_V25_II_CS")  boxType = BoxTypes.VTXV25IICS;
		    else if (productName == "VTX_G28")  boxType = BoxTypes.VTXG28AN;
		    else if (productName == "VTX_S28")  boxType = BoxTypes.VTXS28AN;
		    else if (productName == "VTX_V20")  boxType = BoxTypes.VTXV20AN;
            else if (productName == "VTX_S25") boxType = BoxTypes.VTXS25AN;
            return boxType;
		}
	}
}
