/*
 * Declares a circuit and the delegate of its CircuitChanged event, which hands listeners the
 * changed circuit. Circuits also raise PropertyChanged, are disposable, and give their saved form
 * as an XML element through ToXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void CircuitStateChangedDelegate(ICircuit circuit);

    /// <summary>
    /// A speaker or rack circuit: a numbered group of bandpasses that are associated as a whole.
    /// </summary>
    public interface ICircuit : INotifyPropertyChanged, IDisposable
    {
        event CircuitStateChangedDelegate CircuitChanged;

        int Id { get; set; }
        List<IBandpass> Bandpasses { get; }
        List<IBandpass> UnassociatedBandpasses { get; }
        int NumberOfBandpasses { get; }
        bool HasAssociatedBandpass { get; }
        bool HasUnassociatedBandpass { get; }
        bool IsSelected { get; set; }

        /// <summary>
        /// The three Associate overloads differ in what they return: the first two return an
        /// IBandpass, while the third takes both bandpasses of a pair and reports the result as a
        /// bool.
        /// </summary>
        IBandpass Associate(IBandpass bandpass);
        IBandpass Associate(int index, IBandpass bandpass);
        bool Associate(IBandpass bandpass, IBandpass assocBandpass);
        bool ContainsBandpass(IBandpass bandpass);
        IBandpass GetBandpass(int bandpassIndex);
        bool HasAssociation(IBandpass bandpass);
        void RemoveAllAssociations();
        void RemoveAssociation(int index);
        int IndexOf(IBandpass bandpass);
        void Select();
        void Unselect();
        XElement ToXml();
    }
}
