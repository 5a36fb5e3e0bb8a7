using Caliburn.Micro;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Utilities;

namespace PMComponents
{
    /// <summary>
    /// Passed in as the parameter of a CircuitControl
    /// </summary>
    public class CircuitControlParameters :  NotificationBase, ISimpleSelectable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="circuits"></param>
        public CircuitControlParameters(List<ICircuit> circuits)
        {
            // The list is kept as given, not copied, so later changes to it by the caller are seen
            // here and by Dispose.
            Circuits = circuits;
            foreach (var c in Circuits)
            {
                // Null entries are allowed in the list and are skipped when subscribing; Dispose
                // skips the same entries.
                if (c != null)
                {
                    // Each subscription made here must be undone in Dispose, or the circuits keep
                    // this object alive through their events.
                    c.CircuitChanged += Circuit_CircuitChanged;

                    foreach (var bp in c.Bandpasses)
                    {
                        bp.BandpassSelectionChanged += Bandpass_SelectionChanged;
                    }
                }
            }
        }
        
        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            foreach (var c in Circuits)
            {
                if (c != null)
                {
                    c.CircuitChanged -= Circuit_CircuitChanged;

                    // This walks the bandpasses the circuit has now; one added or removed after
                    // construction would not match what was subscribed.
                    foreach (var bp in c.Bandpasses)
                    {
                        bp.BandpassSelectionChanged -= Bandpass_SelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// List of circuits associated with the control.
        /// </summary>
        public List<ICircuit> Circuits { get; set; }

        /// <summary>
        /// List of bandpasses in the control.
        /// </summary>
        public List<IBandpass> BandpassLabels
        {
            //Could return empty List<IBandpass> in case Circuits[0] is null, but value would be null in such circumstances anyway.
            get { return (Circuits.Count == 0 || (Circuits[0] == null)) ? null : Circuits[0].Bandpasses; }
        }

        /// <summary>
        /// Number of bandpasses to show.
        /// </summary>
        public int NumberOfBandpasses
        {
            // Returns 0 for an empty list or a null first circuit, so a view can bind to it before
            // any circuit is set.
            get { return (Circuits.Count==0||(Circuits[0] == null)) ? 0 : Circuits[0].NumberOfBandpasses; }
        }

        /// <summary>
        /// Number of devices in the device stack.
        /// </summary>
        public int NumberOfDevices { get; set; }

        /// <summary>
        /// IsSelected.
        /// </summary>
        public bool IsSelected
        {
            // Only the first circuit's state counts as the control's selection; the other circuits
            // are never read here.
            get { return (Circuits.Count != 0) && (Circuits[0] != null) && Circuits[0].IsSelected; }
            set
            {
                // The same checks as NumberOfBandpasses, plus a no-change test, so setting the
                // current value raises no events.
                if ((Circuits.Count != 0) && (Circuits[0] != null) && (Circuits[0].IsSelected != value))
                {
                    this.SetCircuitButtonSelection(value);
                    foreach (var bandpass in Circuits[0].Bandpasses)
                    {
                        if (value)
                        {
                            // The NoEvent variants keep Bandpass_SelectionChanged from firing once
                            // per bandpass while the circuit's own state is being set.
                            bandpass.SelectNoEvent();
                        }
                        else
                        {
                            bandpass.UnselectNoEvent();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Top, left of the CircuitControl in the Canvas.
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Width of the CircuitControl.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height of the CircuitControl.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Space between adjacent CircuitControls in the Canvas.
        /// </summary>
        public double Indent { get; set; }

        /// <summary>
        /// Command to select the associated circuit.
        /// </summary>
        public ICommand SelectCircuitCommand { get; set; }

        /// <summary>
        /// True, if the CircuitControl is for a top-level device stack in a SPINNER.
        /// </summary>
        public bool IsTopLevelSpinner { get; set; }

        /// <summary>
        /// True, if the circuit is for a device stack driving a substack in a SPINNER (or for an input device
        /// stack whose output is driving a substack) or if the circuit is for a distributed fill device
        /// stack output.
        /// </summary>
        //(We use overloads of some ICircuit and IBandpass functions based on whether or not the 
        //CircuitControl is for such a circuit).
        public bool IsSubStackOrDistFill { get; set; }

        /// <summary>
        /// True, if the parameters should be used to create a DspOutStackControl.
        /// </summary>
        public bool ShowEnableButton { get; set; }
        
        /// <summary>
        /// Select this, if Utilities.ISimpleSelectable was used to implement this class.
        /// </summary>
        public void Select()
        {
            // Unselect is empty, so only selecting goes through the ISimpleSelectable path;
            // deselecting needs the IsSelected setter.
            this.IsSelected = true;
        }

        private void SetCircuitButtonSelection(bool select)
        {
            // Raises a change only on a real transition, which stops a loop between bandpass
            // events and circuit selection.
            if (Circuits[0].IsSelected != select)
            {
                Circuits[0].IsSelected = select;
                this.OnPropertyChanged(o => o.IsSelected);
            }
        }

        /// <summary>
        /// Unselect this, if Utilities.ISimpleSelectable was used to implement this class.
        /// </summary>
        public void Unselect()
        {
            
        }

        void Bandpass_SelectionChanged(IBandpass bandpass)
        {
            // The circuit counts as selected only while every one of its bandpasses is; clearing
            // any one of them clears the circuit.
            SetCircuitButtonSelection(Circuits[0].Bandpasses.All(b => b.IsSelected));
        }
        void Circuit_CircuitChanged(ICircuit circuit)
        {
            // Any circuit change is passed on as an IsSelected change, because IsSelected reads
            // straight from the circuit.
            this.OnPropertyChanged(o => o.IsSelected);
        }
    }
}
