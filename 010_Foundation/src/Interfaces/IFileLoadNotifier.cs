namespace Foundation.Interfaces
{
    public interface IFileLoadNotifier
    {
        bool IsFileLoading { get; set; }

        /// <summary>
        /// The callback runs when a file has loaded; callbacks of a higher priority run later.
        /// </summary>
        void Subscribe(System.Action callback, int priority);

        void Unsubscribe(System.Action callback);
    }
}
