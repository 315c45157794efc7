/*
 * Sets up an announcer whose instructions come from a TtsAnnouncementBuilder fed by the lang.xml
 * messages for the given culture under path, and throws InvalidOperationException during
 * construction when that builder reports no TTS support.
 */
using System;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    #region Using Directives

    using Zennetia.SyraLor.Internationalization;
    using Support;

    #endregion

    public abstract class TTSAnnouncer : Announcer
    {
        public TTSAnnouncer(string path, string cultureName, bool debugMode) : base("TTSAnnouncer (" + cultureName + ") Thread", debugMode)
        {
            InstructionFactory = new TtsAnnouncementBuilder() { Messages = new DirectoryMessagesBundle(path, "lang.xml", cultureName, debugMode) };
            if (!(InstructionFactory as TtsAnnouncementBuilder).IsTtsSupported)
            {
                throw new InvalidOperationException("TTS is not supported for this culture");
            }
        }
    }
}
