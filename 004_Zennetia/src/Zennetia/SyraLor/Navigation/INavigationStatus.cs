using System;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An interface to enable control the display of navigation-related information to the user.
    /// </summary>
    public interface INavigationStatus : IMapRenderer, IMapMouseHandler
    {
        /// <summary>
        /// Set the address of the user's current address.
        /// Usually the nearest address or the next street they are about to turn onto.
        /// </summary>
        /// <param name="address">The address of the current user's position.</param>
        /// <param name="displayNameMode">Whether the address should be simplified not show the prefix and suffix.</param>
        void SetAddress(Address address, DisplayNameMode displayNameMode);

        /// <summary>
        /// Set the speed limit on the street the user is currently traveling on.
        /// </summary>
        /// <param name="speedLimit">The speed limit (will show unknown if zero)</param>
        /// <param name="limitIsPosted">True if the speed limit is posted.</param>
        /// <param name="vehicleSpeed">The speed the user is currently traveling at.</param>
        /// <param name="units">The units to show the speed in.</param>
        void SetSpeed(int speedLimit, bool limitIsPosted, int vehicleSpeed, SpeedUnit units);

        /// <summary>
        /// Update the UI with newly received navigation instructions.
        /// </summary>
        /// <param name="distance">The distance the instructions are to be hidden/performed.</param>
        /// <param name="instruction">The actual instruction.</param>
        void SetInstruction(string distance, string instruction);

        /// <summary>
        /// Set information related to the quality of the GPS.
        /// </summary>
        /// <param name="info">GPS quality; one of Excellent, Good, Average, Bad, Unknown.</param>
        void SetGpsInfo(string info);

        /// <summary>
        /// Forces the UI to display a different ETA duration.
        /// </summary>
        /// <param name="eta">The ETA.</param>
        /// <param name="distRemaining">The string representation of how far the user has to travel until reaching their destination.</param>
        void SetEta(TimeSpan eta, string distRemaining);

        /// <summary>
        /// Display information about the next instruction (such as distance to turn and name of street).
        /// </summary>
        /// <param name="navigationEvent">The event to display information about.</param>
        void SetUpcomingTurn(NavigationEvent navigationEvent);

        /// <summary>
        /// Set a major and minor status message to inform the user of best-effort warnings.
        /// </summary>
        /// <param name="major">A message explaining a major concern. For example, no GPS signal.</param>
        /// <param name="minor">A message for minor informational details. For example, we will lose GPS in 10, 9, 8 seconds.</param>
        void SetStatusMessage(string major, string minor);

        /// <summary>
        /// Do not display any navigation instructions until they are needed.
        /// </summary>
        void HideInstructions();

        /// <summary>
        /// Do not display ETA until needed.
        /// </summary>
        void HideEta();

        /// <summary>
        /// Do not display information about upcoming instructions until needed.
        /// </summary>
        void HideUpcomingTurn();

        /// <summary>
        /// Hide speed and turn information indicating navigation is not currently running, but allowing a future session to use different data types.
        /// </summary>
        void SetNavigationOff();

        /// <summary>
        /// Raised when the user taps on the ETA bar.
        /// The application using the UI should raise a directions window.
        /// </summary>
        event EventHandler RequestDirections;
    }
}
