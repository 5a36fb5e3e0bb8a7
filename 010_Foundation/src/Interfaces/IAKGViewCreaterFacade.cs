/*
 * Builds the list of views to show for a given screen mode.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IAKGViewCreaterFacade
    {
        IList<IViewAware> CreateViews(ScreenMode mode);
    }
}
