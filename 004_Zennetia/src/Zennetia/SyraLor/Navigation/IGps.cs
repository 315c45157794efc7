using System;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An interface that is specified by the user of SyraLor. This interface represents a GPS
    /// module and all of that module's methods are called within HandleNavigationInstruction.
    ///
    /// This interface must be thread safe.
    /// </summary>
    public interface IGps
    {
        /// <summary>
        /// This method initializes the GPS module (allows navigation to be states to be entered from stop_nav).
        /// </summary>
        void PowerUp();

        /// <summary>
        ///  This method stops the GPS module from working. Can leave navigation.
        /// </summary>
        void PowerDown();

        /// <summary>
        /// This method determines if the gps is powered up similar to sleeping or
        /// awake state. Can navigation state return from true to false
        /// </summary>
        bool PoweredUp { get; }

        /// <summary>
        /// This method returns the latest copy of GPS information in a structure.
        /// </summary>
        /// <returns>A pointer to internal navigation copy of gps.</returns>
        Position Position { get; }

        /// <summary>
        /// Event raised when GPS has been updated from any source.
        /// </summary>
        event EventHandler Update;

        /// <summary>
        /// Event raised when an exception occurs in a GPS implementation (typically simulated GPS)
        /// </summary>
        event Action<Exception> GPSException;
    }
}
