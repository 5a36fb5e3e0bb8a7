/*
 * Disposable builder that fills a recalls list, through an out parameter, from a node aggregator.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBuildRecalls : IDisposable
    {
        void BuildRecallsTable(INodeAggregator nodeAggregator, out List<RecallRow> recalls);
    }
}
