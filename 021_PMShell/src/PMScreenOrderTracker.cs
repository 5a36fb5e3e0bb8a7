/*
 * Gives screens sort ranks so that a list of screens can be reordered. Putting a screen at the
 * beginning gives it the next rising positive rank, and putting it at the end gives it the next
 * falling negative rank. Screens with no rank sort between the two groups. Sorting uses descending
 * rank, so the screen most recently put at the beginning comes first and the one most recently put
 * at the end comes last.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace PMShell
{
    class PMScreenOrderTracker
    {
        /// <summary>
        /// Rank 0 is never handed out, so the sign alone tells whether a screen is in the front
        /// group or the back group.
        /// </summary>
        private Dictionary<IScreen, long> _screenRanks = null;
        private long _forwardCounter = 0;
        private long _backwardCounter = 0;



        public PMScreenOrderTracker()
        {
            _screenRanks = new Dictionary<IScreen, long>();
            _forwardCounter = 1;
            _backwardCounter = -1;
        }

        public void PutAtBeginningOfList(IScreen screen)
        {
            if (_screenRanks.ContainsKey(screen))
                _screenRanks[screen] = _forwardCounter;
            else
                _screenRanks.Add(screen, _forwardCounter);
            _forwardCounter++;
        }

        public void RemoveThisScreen(IScreen screen)
        {
            if (_screenRanks.ContainsKey(screen))
                _screenRanks.Remove(screen);
        }
    
        public List<IScreen> GetSortedList(IList<IScreen> unsortedList)
        {
            // The input is copied, so the caller's list is left unchanged.
            List<IScreen> tSortedList = new List<IScreen>(unsortedList);
            tSortedList.Sort(CompareScreens);
            return tSortedList;
        }

        private int CompareScreens(IScreen x, IScreen y)
        {
            if (_screenRanks.ContainsKey(x))
            {
                if (_screenRanks.ContainsKey(y))
                {
                    // Descending rank. For example, A with rank 3 and B with rank 1 gives 1 - 3 =
                    // -2, so A comes first. For back ranks, C at -1 and D at -2 give 1, so D, the
                    // later one put at the end, comes after C.
                    return (int)(_screenRanks[y] - _screenRanks[x]);
                }
                else
                {
                    // A front-ranked screen sorts before an unranked one and a back-ranked screen
                    // after it.
                    return _screenRanks[x] > 0 ? -1 : 1;
                }
            }
            else
            {
                if (_screenRanks.ContainsKey(y))
                {
                    return _screenRanks[y] > 0 ? 1 : -1;
                }
                else
                {
                    // Two unranked screens compare equal. List.Sort is not a stable sort, so their
                    // input order is not guaranteed to be kept.
                    return 0;
                }
            }
        }

        public void Clear()
        {
            _screenRanks.Clear();
            // The counters go back to their starting values of 1 and -1, matching the constructor.
            _forwardCounter = 1;
            _backwardCounter = -1;
        }

        public void PutAtEndOfList(IScreen screen)
        {
            if (_screenRanks.ContainsKey(screen))
                _screenRanks[screen] = _backwardCounter;
            else
                _screenRanks.Add(screen, _backwardCounter);
            _backwardCounter--;
        }
    }
}
