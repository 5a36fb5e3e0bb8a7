/*
 * Hands out behavior objects by type, creating each one on its first request and caching it so
 * later requests for the same type return the same instance. The overloads that take narrower enum
 * types convert their value to BehaviorType, go through the same cache, and cast the result to the
 * interface the caller expects. The node aggregator and key factory passed at construction are
 * handed only to the two Crown preset label behaviors.
 */
using System;
using System.Collections.Generic;
using Utilities.Behaviors;
using Foundation.Interfaces;
using Foundation;

namespace Utilities
{
    public class BehaviorStore : IBehaviorStore
    {
        #region Constructors

        public BehaviorStore(
                            INodeAggregator ncm, 
                            IVenueElementKeyFactory venueElementKeyFactory)
        {
            // Both dependencies are required even though most behaviors ignore them; a null for
            // either one throws ArgumentException.
            if (ncm == null ||
                venueElementKeyFactory == null)
            {
                throw new ArgumentException("ExplorerBehaviorStore constructor");
            }

            _ncm = ncm;
            _venueElementKeyFactory = venueElementKeyFactory;
            _behaviorStore = new Dictionary<BehaviorType, IBehavior>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gets a behavior from the store, creating and storing it on first request.
        /// </summary>
        /// <param name="behaviorType"></param>
        /// <returns></returns>
        public IBehavior GetBehaviorFromStore(BehaviorType behaviorType)
        {
            // MakeBehavior adds the new instance to the dictionary itself, so this check is what
            // keeps Dictionary.Add from seeing a duplicate key.
            if (_behaviorStore.ContainsKey(behaviorType))
            {
                return _behaviorStore[behaviorType];
            }
            
            IBehavior newBehavior = MakeBehavior(behaviorType);
            
            return newBehavior;
        }

        private IBehavior MakeBehavior(BehaviorType behaviorType)
        {
            IBehavior retVal = null;

            switch (behaviorType)
            {
                case BehaviorType.FilterSelfOrAnyChild:
                    retVal = new SelfOrAnyChildMatchesFilterBehavior();
                    break;

                case BehaviorType.IDCreationNewGuid:
                    retVal = new NewGuidAsIDBehavior();
                    break;
                case BehaviorType.DisplayNodeAddress:
                    retVal = new DisplayNodeAddressBehavior();
                    break;
                case BehaviorType.IDCreationIQNetDeviceAddress:
                    retVal = new IQNetAddressAsIDBehavior();
                    break;
                case BehaviorType.DisplayModelName:
                    retVal = new DisplayModelNameBehavior();
                    break;
                case BehaviorType.IDCreationSVAddress:
                    retVal = new SVAddressAsIDBehavior();
                    break;
                case BehaviorType.FilterSelf:
                    retVal = new SelfMatchesFilterBehavior();
                    break;
                case BehaviorType.FilterAtLeastOneChild:
                    retVal = new AtLeastOneChildMatchesFilterBehavior();
                    break;
                case BehaviorType.FSVPath:
                    retVal = new DefaultSVPathLabelBehavior();
                    break;
                case BehaviorType.FSVPathSoundwebLondonPresetGroup:
                    retVal = new SoundwebLondonPresetGroupSVPathLabelBehavior();
                    break;
                case BehaviorType.FSVPathSoundwebLondonPresetColumn:
                    retVal = new SoundwebLondonPresetColumnSVPathLabelBehavior();
                    break;
                case BehaviorType.FSVPathCrownPresetGroup:
                    retVal = new CrownPresetGroupSVPathLabelBehavior(_ncm, _venueElementKeyFactory);
                    break;
                case BehaviorType.FSVPathCrownPreset:
                    retVal = new CrownPresetSVPathLabelBehavior(_ncm, _venueElementKeyFactory);
                    break;
                case BehaviorType.IDCreationKey:
                    retVal = new KeyAsIDBehavior();
                    break;
                // An unknown type is reported through TelnetLog.Fail. If that call returns, null
                // is cached for the type, so later requests for it return that null straight from
                // the dictionary.
                default:
                    TelnetLog.Fail("Non-existent behavior specified!");
                    break;
            }
            _behaviorStore.Add(behaviorType, retVal);
            return retVal;
        }

        public IExplorerDisplayNameBehavior GetBehaviorFromStore(ExplorerDisplayNameBehaviorType behaviorType)
        {
            // The typed enums hold BehaviorType's values. If the stored behavior does not
            // implement the requested interface, the as-cast gives null.
            BehaviorType t = (BehaviorType)behaviorType;
            var ret = GetBehaviorFromStore(t) as IExplorerDisplayNameBehavior;
            return ret;
        }
        /// <summary>
        /// Example: a path-label type whose value equals BehaviorType.FSVPathCrownPreset returns
        /// the cached CrownPresetSVPathLabelBehavior, built with this store's aggregator and key
        /// factory.
        /// </summary>
        public IFSVPathLabelBehavior GetBehaviorFromStore(FSVPathLabelBehaviorType behaviorType)
        {
            BehaviorType t = (BehaviorType)behaviorType;
            var ret = GetBehaviorFromStore(t) as IFSVPathLabelBehavior;
            return ret;
        }
        public IFilterBehavior GetBehaviorFromStore(FilterBehaviorType behaviorType)
        {
            BehaviorType t = (BehaviorType)behaviorType;
            var ret = GetBehaviorFromStore(t) as IFilterBehavior;
            return ret;
        }
        /// <summary>
        /// K must match the key type the stored behavior was built for; a behavior that implements
        /// the interface for another key type also yields null.
        /// </summary>
        public IUniqueIdCreationBehavior<K> GetBehaviorFromStore<K>(IDCreationBehaviorType behaviorType)
        {
            BehaviorType t = (BehaviorType)behaviorType;
            var ret = GetBehaviorFromStore(t) as IUniqueIdCreationBehavior<K>;
            return ret;
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Shared by all the overloads, with one entry for each BehaviorType ever requested, which
        /// may hold null.
        /// </summary>
        Dictionary<BehaviorType, IBehavior> _behaviorStore;
        INodeAggregator _ncm;
        IVenueElementKeyFactory _venueElementKeyFactory;

        #endregion
    }
}
