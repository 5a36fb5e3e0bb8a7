using Foundation.Interfaces;

namespace Utilities.Behaviors
{
    /// <summary>
    /// Path label behaviors a function state variable is made with; the FSVPathLabelBehaviorType
    /// stored with the variable names which one.
    /// </summary>
    public class DefaultSVPathLabelBehavior : IFSVPathLabelBehavior, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FSVPath; }
        }
    }

    public class SoundwebLondonPresetGroupSVPathLabelBehavior : IFSVPathLabelBehavior, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FSVPathSoundwebLondonPresetGroup; }
        }
    }

    public class SoundwebLondonPresetColumnSVPathLabelBehavior : IFSVPathLabelBehavior, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FSVPathSoundwebLondonPresetColumn; }
        }
    }

    /// <summary>
    /// The Crown preset behaviors hold the node aggregator and the key factory the store makes
    /// them with.
    /// </summary>
    public class CrownPresetGroupSVPathLabelBehavior : IFSVPathLabelBehavior, IBehavior
    {
        protected readonly INodeAggregator _ncm;
        protected readonly IVenueElementKeyFactory _keyFactory;

        public CrownPresetGroupSVPathLabelBehavior(INodeAggregator ncm, IVenueElementKeyFactory keyFactory)
        {
            _ncm = ncm;
            _keyFactory = keyFactory;
        }

        public virtual BehaviorType BehaviorType
        {
            get { return BehaviorType.FSVPathCrownPresetGroup; }
        }
    }

    public class CrownPresetSVPathLabelBehavior : CrownPresetGroupSVPathLabelBehavior
    {
        public CrownPresetSVPathLabelBehavior(INodeAggregator ncm, IVenueElementKeyFactory keyFactory)
            : base(ncm, keyFactory)
        {
        }

        public override BehaviorType BehaviorType
        {
            get { return BehaviorType.FSVPathCrownPreset; }
        }
    }
}
