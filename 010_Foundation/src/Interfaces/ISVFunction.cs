namespace Foundation.Interfaces
{
    public interface ISVFunction
    {
        /// <summary>
        /// Does what the function stands for (recalls its preset); a function state variable runs
        /// it when its value selects it.
        /// </summary>
        void Execute();
    }
}
