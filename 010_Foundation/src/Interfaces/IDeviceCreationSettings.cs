namespace Foundation.Interfaces
{
    public interface IDeviceCreationSettings : INameable
    {
        /// <summary>
        /// Stays false until every setting is valid.
        /// </summary>
        bool Successful { get; }// stuff has to be valid
        bool LaunchDevice { get; set; }
    }
}
