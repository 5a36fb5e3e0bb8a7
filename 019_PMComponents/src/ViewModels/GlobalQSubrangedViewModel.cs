using System;
using System.Collections.Generic;
using System.Linq;
using Components;
using Foundation.Interfaces;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// A subranged meter of a circuit container that the venue can reach all at once (for example
    /// to switch the display of every meter). Each instance registers itself; the list holds them
    /// weakly, so meters dropped with their container leave it.
    /// </summary>
    public class GlobalQSubrangedViewModel : QSubrangedViewModel
    {
        private static readonly List<WeakReference> _instances = new List<WeakReference>();

        public GlobalQSubrangedViewModel(IQSubrangedModel model)
            : base(model)
        {
            lock (_instances)
            {
                _instances.RemoveAll(reference => !reference.IsAlive);
                _instances.Add(new WeakReference(this));
            }
        }

        public static IEnumerable<GlobalQSubrangedViewModel> GlobalCollection
        {
            get
            {
                lock (_instances)
                {
                    return _instances.Select(reference => reference.Target as GlobalQSubrangedViewModel)
                        .Where(model => model != null).ToList();
                }
            }
        }
    }
}
