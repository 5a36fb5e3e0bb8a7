using System;
using System.Linq;
using System.Windows;
using PMComponents.Interfaces;
using PMComponents.Views;
using Foundation;
using Foundation.Interfaces;
using Caliburn.Micro;
using Controls;
using TELTANEX.VALRIBEX.Storage;
using Foundation.Events;
using Components;
using Infragistics.Windows.DockManager;
using ControlPanels;
using Utilities;

namespace PMComponents
{
    /// <summary>
    /// Singleton class use for holding shared state for all meter controls. When switching between the MeterPlots and Meters tabs
    /// we want the state of the meters to be preserved.
    /// </summary>
    public class MeterControlsCreationHelper : NotificationBase, IDisposable
    {
        /// <summary>
        /// Created lazily and not thread-safe; meant for use from the UI thread only.
        /// </summary>
        private static MeterControlsCreationHelper _instance = null;
        private MeterTypes _meterType;
        private MeterAttributes _meterAttribute;

        private MeterControlsCreationHelper()
        {
        }

        public static MeterControlsCreationHelper Instance
        {
            // After Dispose clears the instance, the next read makes a new one with default
            // settings, not the previous ones.
            get { return _instance ?? (_instance = new MeterControlsCreationHelper()); }
        }

        /// <summary>
        /// If IsRMS is false, then IsPeak is true.
        /// </summary>
        public bool IsRMS
        {
            // Because RMS is tested for directly, any other attribute, such as delay or gain
            // reduction, also reads as not RMS.
            get { return this.MeterAttribute == MeterAttributes.RMS; }
        }

        /// <summary>
        /// Sets/returns true, if MeterType.Input.
        /// </summary>
        public bool IsInputMeter
        {
            get { return this.MeterType == MeterTypes.Input; }
        }

        /// <summary>
        /// Sets/returns the MeterType (input or output).
        /// </summary>
        public MeterTypes MeterType
        {
            get { return _meterType; }
            set
            {
                if (_meterType != value)
                {
                    _meterType = value;
                    // The type change is announced before the attribute is adjusted, so listeners
                    // may briefly see Input together with GainReduction.
                    this.OnPropertyChanged(o => o.MeterType);

                    //Change MeterAttribute from GainReduction in case we switched to the input meter tab.
                    //Since gain reduction is not applicable to input meters, and the Select_GainReduction 
                    //radio button is hidden.

                    if (_meterType == MeterTypes.Input && this.MeterAttribute == MeterAttributes.GainReduction)
                    {
                        // Goes through the property setter so bound radio buttons get a change
                        // notice.
                        this.MeterAttribute = MeterAttributes.Peak;
                    }
                }
            }
        }

        /// <summary>
        /// Sets/returns which meter attribute (peak, rms, delay or gain reduction, which only applies to output meters).
        /// </summary>
        public MeterAttributes MeterAttribute
        {
            get { return _meterAttribute; }
            set
            {
                if (_meterAttribute != value)
                {
                    _meterAttribute = value;
                    this.OnPropertyChanged(o => o.MeterAttribute);
                }
            }
        }


        public void Dispose()
        {
            // Only the static reference is cleared; anything still holding the old instance keeps
            // using it.
            _instance = null;
        }
    }
}
