using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The stacking rules of a speaker array: within a family the big subwoofers are the
    /// heaviest, then the subwoofers, then the top boxes, then the downfill boxes; a speaker may
    /// hang below (or stand on) only the heavier speakers of its own family. The preset database
    /// keys an array by one top-box model and one subwoofer model.
    /// </summary>
    public static class StackableSpeakers
    {
        private static int WeightClass(SpeakerModel model)
        {
            if (model.IsBigSub) return 3;
            if (model.IsSub) return 2;
            if (model.IsDownfill) return 0;
            return 1;
        }

        /// <summary>
        /// The models of the speaker's family (with its powered input) that are lighter than it.
        /// </summary>
        public static IEnumerable<SpeakerModel> GetLighterModels(SpeakerModel model)
        {
            if (model == null || model.Model == Model.NONE)
            {
                return Enumerable.Empty<SpeakerModel>();
            }
            return Enum.GetValues(typeof(Model)).Cast<Model>().Distinct()
                .Where(m => m != Model.NONE)
                .Select(m => new SpeakerModel(m, model.PoweredInput))
                .Where(m => m.Family == model.Family && WeightClass(m) < WeightClass(model))
                .ToList();
        }

        /// <summary>
        /// True when neither speaker is lighter than the other, so either may come first.
        /// </summary>
        public static bool AmbiguousOrder(SpeakerModel first, SpeakerModel second)
        {
            return !GetLighterModels(first).Contains(second) && !GetLighterModels(second).Contains(first);
        }

        /// <summary>
        /// True when the speakers can be stacked in one column: all of one family.
        /// </summary>
        public static bool IsSpeakerCombinationBuildable(IEnumerable<SpeakerModel> models)
        {
            return models.Where(m => m != null && m.Model != Model.NONE).Select(m => m.Family).Distinct().Count() <= 1;
        }

        /// <summary>
        /// True when the subwoofers, listed from the top of the column, are all at the heavy end:
        /// the top of a suspended array, the bottom of a ground stack.
        /// </summary>
        public static bool CombinationFollowsSubRules(IEnumerable<SpeakerModel> models, bool invertYAxis)
        {
            var fromHeavyEnd = models.Where(m => m != null && m.Model != Model.NONE).ToList();
            if (invertYAxis)
            {
                fromHeavyEnd.Reverse();
            }
            return !fromHeavyEnd.SkipWhile(m => m.IsSub).Any(m => m.IsSub);
        }

        /// <summary>
        /// True when no preset fits the speakers: more than one top-box model or more than one
        /// subwoofer model.
        /// </summary>
        public static bool IsBadCombinationForPresets(IEnumerable<SpeakerModel> models)
        {
            var distinct = models.Where(m => m != null && m.Model != Model.NONE).Distinct().ToList();
            return distinct.Count(m => m.IsSub) > 1 || distinct.Count(m => !m.IsSub) > 1;
        }
    }
}
