using System;
namespace Foundation.Interfaces
{
    public interface INodeOperations
    {
        void Mute();
        void UnMute();

        /// <summary>
        /// Locates device based on MEC:UIApplication:AutoLocateOn
        /// </summary>
        void LocateIfAutoLocateIsOn(bool on);

        /// <summary>
        /// Locates only if the device is online
        /// Calls HiQnet's core function
        /// </summary>
        void Locate(bool on);

        /// <summary>
        /// True while the device is online.
        /// </summary>
        Boolean Online { get; set; }
        bool IsLocateOn { get; set; }
    }
}
