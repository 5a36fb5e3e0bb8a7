namespace PMComponents.Interfaces
{
    /// <summary>
    /// Describes the kind of change made to an element.
    /// </summary>
    public struct ElementChangedArgs
    {
        /// <summary>
        /// A public field on a struct, so copies each carry their own change type.
        /// </summary>
        public ElementChangeType ChangeType;

        public ElementChangedArgs(ElementChangeType type)
        {
            ChangeType = type;
        }
    }
}
