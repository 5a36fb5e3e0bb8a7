/*
 * Supplies a non-generic enumerator over the children to check before a cut.
 */
using System.Collections.Generic;
using System.Collections;

namespace Foundation.Interfaces
{
    public interface IHaveChildrenThatNeedSafeCutCheck
    {
        IEnumerator GetCutEnumerator();
    }
}
