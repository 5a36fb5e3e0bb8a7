namespace Storage
{
    /// <summary>
    /// Two whole numbers kept together.
    /// </summary>
    public struct IntPair
    {
        public IntPair(int value1, int value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        public int Value1 { get; private set; }
        public int Value2 { get; private set; }
    }
}
