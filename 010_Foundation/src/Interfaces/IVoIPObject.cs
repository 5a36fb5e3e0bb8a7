namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface that "VoIP" objects can turn to when requesting to turn
    /// on or off listening of all Svs Changes to get faster updates.
    /// </summary>
    public interface IVoIPObject
    {
        /// <summary>
        /// Allows us to keep track of whether or not we allow the user to make changes to the
        /// <see cref="IDeviceStateVariable"/>s attached to a particular <see cref="IVoIPObject"/>.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Ask the implementing class to issue the proper hiqProcessCollect calls to make
        /// sure we are getting faster updates on its attached <see cref="IDeviceStateVariable"/>s.
        /// </summary>
        /// <param name="isSubscribe">true to turn fast polling on false to turn it off.</param>
        void ManageSubscriptionToAllSvChanges(bool isSubscribe);
    }
}
