/*
 * Wraps a single TransformOperations value, fixed at construction and read through Type.
 */
namespace Foundation.Enumerations
{
    public class VenueTransformMessage
    {
        public TransformOperations Type { get; private set; }

        public VenueTransformMessage(TransformOperations type)
        {
            Type = type;
        }
    }

}
