/*
 * Tree node wrapping a CircuitBandpassGroup below a GroupTemplateViewModel; Bandpasses reads
 * through to the model's list on each access.
 */
using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public class CircuitBandpassGroupViewModel : GroupingItemViewModel
    {
        public CircuitBandpassGroupViewModel(CircuitBandpassGroup model, 
            GroupTemplateViewModel parent) : base(parent)
        {
            Model = model;
        }

        public List<IBandpass> Bandpasses { get { return Model.Bandpasses; } }
    }
}
