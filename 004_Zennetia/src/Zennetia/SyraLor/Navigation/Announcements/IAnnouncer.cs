/*
 * Contract for navigation cues: movement announcements built from a pair of navigation events,
 * with an overload that can force one, arrival announcements, bell and click sounds, volume and
 * units, and whether an announcement is already scheduled.
 */
using System;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    public interface IAnnouncer : IDisposable
    {
        UnitSystem Units { get; set; }
        void SayMovement(NavigationEvent firstEvent, NavigationEvent secondEvent);
        void SayMovement(NavigationEvent firstEvent, NavigationEvent secondEvent, bool force);
        void SayArrival(NavigationEvent arrivalEvent);
        void Bell();
        bool BellEnabled { get; set; }
        void Click();
        ushort Volume { get; set; }
        bool IsAnnouncementScheduled { get; }
    }
}
