/*
 * Plays wave-based announcements whose phrases come from a lang.xml message bundle under a sounds
 * path. The public constructors all funnel into the path, culture name and debug constructor. That
 * constructor loads the bundle, takes its directory as the base path and builds a
 * StandardAnnouncementBuilder over it. Instructions then resolve their phrases from the bundle's
 * Announcements section, and static helpers list or pick cultures from the same lang.xml files.
 */
using System.Collections.Generic;
using System.Globalization;
using Support;
using Zennetia.SyraLor.Internationalization;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    public class XmlWaveAnnouncer : WaveAnnouncer
    {
        /// <summary>
        /// Message source shared by instructions, play items and the file listing.
        /// </summary>
        private MessagesBundle bundle;

        // The announcement builder of this announcer, which also builds its movement announcements.
        internal StandardAnnouncementBuilder AnnouncementBuilder { get { return (StandardAnnouncementBuilder)InstructionFactory; } set { InstructionFactory = value; } }

        /// <summary>
        /// Uses the configured sounds path and the current culture.
        /// </summary>
        public XmlWaveAnnouncer()
            : this(Settings.GetSoundsPath(), CultureInfo.CurrentCulture)
        {
        }

        public XmlWaveAnnouncer(string path)
            : this(path, CultureInfo.CurrentCulture)
        {
        }

        public XmlWaveAnnouncer(string path, CultureInfo culture)
            : this(path, culture, false)
        {
        }

        /// <summary>
        /// The culture name also labels the base class's thread.
        /// </summary>
        public XmlWaveAnnouncer(string path, string cultureName, bool debugMode)
            : base(path, "WaveAnnouncer (" + cultureName + ") Thread", debugMode)
        {
            bundle = new DirectoryMessagesBundle(path,
                                                                 "lang.xml",
                                                                 cultureName, debugMode);

            // The cast holds because bundle was just created as a DirectoryMessagesBundle.
            basePath = ((DirectoryMessagesBundle) bundle).Directory;

            AnnouncementBuilder = new StandardAnnouncementBuilder()
                                                    {
                                                        Messages = bundle
                                                    };
        }

        public XmlWaveAnnouncer(string path, CultureInfo culture, bool debugMode)
            : this(path, culture.Name, debugMode)
        {
        }

        /// <summary>
        /// Takes a ready bundle but builds no StandardAnnouncementBuilder, so AnnouncementBuilder
        /// must be set before Bell or Click run.
        /// </summary>
        internal XmlWaveAnnouncer(string path, MessagesBundle messages) 
            : base(path, "WaveAnnouncer Thread", false)
        { 
            bundle = messages;
        }

        /// <summary>
        /// Cultures and the default culture are read from the lang.xml files under a path, by
        /// default the configured sounds path.
        /// </summary>
        public static Dictionary<string, string> GetAvailableCultures()
        {
            return GetAvailableCultures(Settings.GetSoundsPath());
        }

        public static Dictionary<string, string> GetAvailableCultures(string path)
        {
            return DirectoryMessagesBundle.GetAvailableCultures(path,
                                                                "lang.xml");
        }

        public static string GetDefaultCulture()
        {
            return GetDefaultCulture(Settings.GetSoundsPath());
        }

        public static string GetDefaultCulture(string path)
        {
            return DirectoryMessagesBundle.GetDefaultCulture(path, "lang.xml");
        }

        public override void Bell()
        {
            // A cue is dropped, not queued, while an announcement is scheduled.
            if (IsAnnouncementScheduled)
            {
                return;
            }

            LazyString cue = AnnouncementBuilder.BellCue();
            Play(new PlayItem() {tts = cue});
        }

        public override void Click()
        {
            if (IsAnnouncementScheduled)
            {
                return;
            }

            LazyString cue = AnnouncementBuilder.ClickCue();
            Play(new PlayItem() { tts = cue});
        }

        internal override Instruction CreateInstruction()
        {
            // Each instruction's formatter looks up its phrases through GetMessage.
            XmlInstruction instruction =
                new XmlInstruction(new PhraseFormatter(GetMessage));
            return instruction;
        }

        /// <summary>
        /// Resolves the phrase with its argument from the bundle's Announcements section.
        /// </summary>
        private LazyString GetMessage(string phrase, object arg)
        {
            return bundle.ResolvePhrase("Announcements", phrase, arg);
        }

        /// <summary>
        /// Looks up the string in the given section and wraps it in a play item.
        /// </summary>
        public PlayItem CreatePlayItem(string type, string phrase, object obj)
        {
            return CreatePlayItem(bundle.GetString(type, phrase, obj));
        }

        internal List<string> ListAnnouncementFiles()
        {
            return bundle.ListAllFiles();
        }
    }
}
