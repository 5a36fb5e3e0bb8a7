using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage.PhysicsCircuiting
{
    /// <summary>
    /// Splits the boxes of an array into amplifier circuits.
    /// </summary>
    public class PhysicsCircuiting
    {
        /// <summary>
        /// The number of boxes on each circuit, from the top: as few circuits as the limit per
        /// circuit allows, the boxes spread as evenly as they go, the fuller circuits first
        /// (7 boxes, 3 a circuit: 3, 2, 2).
        /// </summary>
        public List<int> FindCircuiting(int speakersPerCircuit, int speakerCount)
        {
            var result = new List<int>();
            if (speakersPerCircuit <= 0 || speakerCount <= 0) return result;
            int circuits = (speakerCount + speakersPerCircuit - 1) / speakersPerCircuit;
            for (int i = 0; i < circuits; i++)
            {
                result.Add(speakerCount / circuits + (i < speakerCount % circuits ? 1 : 0));
            }
            return result;
        }
    }
}
