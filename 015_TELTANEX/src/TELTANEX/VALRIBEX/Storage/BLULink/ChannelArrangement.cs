using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TELTANEX.VALRIBEX.Storage.BLULink
{
    /// <summary>
    /// You have a number of channels and available tx/rx connectors available.
    /// The Busmanager does the mapping, but this class gives you help in arranging how they are shown to the user.
    /// It organizes them into groups that can be expanded.  The outer level will be a rolllup for the last level down
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ChannelArrangement : IDisposable
    {
        #region Private members

        /// <summary>
        /// List length for lowest menu level
        /// </summary>
        private const int LastLevelMenuNumber= 8;

        /// <summary>
        /// List of channel arrangements
        /// </summary>
        private IList<ChannelArrangement> _listOfChannels;

        /// <summary>
        /// Occupied flag
        /// </summary>
        private bool _inUse;

        /// <summary>
        /// Menu items atfirst level
        /// </summary>
        private int _firstLevelDivideBy = LastLevelMenuNumber;

        #endregion

        #region Public members

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelArrangement"/> class.
        /// </summary>
        /// <param name="startChannel">The start channel</param>
        /// <param name="endchannel">The end channel.</param>
        public ChannelArrangement(int startChannel, int endchannel)
        {
            // Builds a menu tree for a channel range. Ranges of exactly 8 become single-channel
            // leaves; larger ranges are split into equal groups.
            _listOfChannels = new List<ChannelArrangement>();

            CreateChannelList(startChannel, endchannel, _firstLevelDivideBy);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelArrangement"/> class.
        /// </summary>
        public ChannelArrangement()
        {
            _listOfChannels = new List<ChannelArrangement>();
        }

        /// <summary>
        /// Gets or sets the parent bus.
        /// </summary>
        internal BLULinkBus ParentBus { get; set; }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets the talker node.
        /// </summary>
        public Node TalkerNode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is in use].
        /// </summary>
        /// <value><c>true</c> if [is in use]; otherwise, <c>false</c>.</value>
        public bool InUse
        {
            get 
            { 
                return _inUse; 
            }
            
            set
            {
                _inUse = value; 
                if(ParentBus != null)
                {
                    int startNum;
                    // The parse result is never used; setting InUse only changes the flag.
                    int.TryParse(Header, out startNum);
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of channels.
        /// </summary>
        /// <value>The list of channels.</value>
        public IList<ChannelArrangement> ListOfChannels
        {
            get { return _listOfChannels; }
            set { _listOfChannels = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can expand.
        /// </summary>
        public bool CanExpand
        {
            get
            {
                // A leaf has no children, so it cannot expand. A node with one child also does not
                // expand.
                return ListOfChannels.Count > 1;
            }
        }

        /// <summary>
        /// Gets or sets Occupied flag.
        /// </summary>
        /// <value><c>true</c> if occupied; otherwise, <c>false</c>.</value>
        public bool Occupied { get; set; }

        #endregion Public members

        #region Private methods

        /// <summary>
        /// Modifies the menu item level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="numChannels">The num channels.</param>
        /// <returns>The menu Item level</returns>
        private int ModifyMenuItemLevel(int level, int numChannels)
        {
            ////change the divideby for 32 and 16 channel bus
            if (numChannels == 32)
            {
                // A 32 channel bus gives 8 / 2 = 4 groups of 8, and a 16 channel bus gives 8 / 4 =
                // 2 groups of 8. Other sizes keep 8 groups.
                level = level/2;                
            }
            else if (numChannels == 16)
            {
                level = level/4;
            }

            return level;
        }

        /// <summary>
        /// Creates the channel list.
        /// </summary>
        /// <param name="startChannel">The start channel.</param>
        /// <param name="endChannel">The end channel.</param>
        /// <param name="firstLeveldivideby">The first leveldivideby.</param>
        private void CreateChannelList(int startChannel, int endChannel, int firstLeveldivideby)
        {
            int numChannels = endChannel - startChannel + 1;

            firstLeveldivideby = ModifyMenuItemLevel(firstLeveldivideby, numChannels);

            // Channels per group. For 64 channels this is 64 / 8 = 8; integer division drops any
            // remainder channels.
            int divider = numChannels / firstLeveldivideby;

            if (divider < 1)
            {
                return;
            }

            // Leaf headers carry a leading space, for example " 5".
            if(numChannels == LastLevelMenuNumber)
            {
                int startRange = startChannel;               
                for (int i = 0; i < numChannels; i++)
                {
                    var arrangement = new ChannelArrangement();
                    arrangement.Header = " " + startRange;
                    _listOfChannels.Add(arrangement);
                    startRange++;
                }
                return;
            }

            int startindex = startChannel;
            int end = startChannel + divider;           

            // With fewer than 2 groups nothing is added, so ranges not matched above end up with
            // an empty list.
            if(firstLeveldivideby >= 2 )
            {
                for (int i = 0; i < firstLeveldivideby; i++)
				{
                    // Each group recurses. For 1-32 this makes headers "1--8", "9--16" and so on,
                    // each with 8 leaves.
                    ChannelArrangement arrangement = new ChannelArrangement(startindex, startindex + divider - 1);
                    arrangement.Header = startindex + "--" + (end-1);
                    _listOfChannels.Add(arrangement);
                    startindex = startindex + divider;
                    end = end+ divider; 
                }
            }
        }


        #endregion Private methods

        #region IDisposable Members

        /// <summary>
        /// Dispose the class
        /// </summary>
        public void Dispose()
        {
            _listOfChannels.Clear();
        }
        #endregion
    }
}
