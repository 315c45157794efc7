/*
 * Plays a PlayItem by splitting each of its file strings on whitespace and playing the lowercased
 * word plus ".wav" for each piece. Files are taken from the item's path, or from basePath when
 * that path is empty. Sounds play one after another, with begin and end events raised around each.
 * The player is chosen per instance: WinSoundPlayer off Mono, and on Mono a SoundPlayerProxy, or a
 * NullSoundPlayer if the proxy's type initialization fails. Volume passes straight through to that
 * player.
 */
namespace Zennetia.SyraLor.Navigation.Announcements {
    using Support;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using Zennetia.SyraLor.Exceptions;

    /// <summary>
    /// Plays out a render route by concatenating WAV files together.
    /// </summary>
    public abstract class WaveAnnouncer : Announcer {
        protected string basePath;
        abstract internal Instruction CreateInstruction();
        internal ISoundPlayer SoundPlayer = getPlayer();

        private Regex fileMatcher = new Regex(@"\S+");

        protected WaveAnnouncer(string path, string threadName, bool printFiles)
            : base(threadName, printFiles) {
            basePath = path;
        }

        public override ushort Volume {
            set { SoundPlayer.Volume = value; }
            get { return SoundPlayer.Volume; }
        }

        protected override void PlaySyncImpl(PlayItem item) {
            // Only an empty path selects basePath; any other value, including null, is used as
            // given.
            var path = item.path == string.Empty ? basePath : item.path;

            foreach (var playpart in item.files) {
                // Look for files and play.
                foreach (Match filenameMatch in fileMatcher.Matches(playpart)) {
                    // Invariant-culture lowercasing keeps file names the same under every current
                    // culture. For example, "Turn LEFT" plays turn.wav and then left.wav.
                    var filenametolower = filenameMatch.Value.ToLower(CultureInfo.InvariantCulture);
                    var filename = Path.Combine(path, filenametolower + ".wav");
                    RaiseBeginSound(item, filenametolower);
                    SoundPlayer.PlaySync(filename);
                    RaiseEndSound(item, filenametolower);
                }
            }
        }

        public PlayItem CreatePlayItem(string files) {
            return new PlayItem {files = new LazyString(files)};
        }

        public PlayItem CreatePlayItem(string path, string files) {
            var ret = new PlayItem {files = new LazyString(files)};
            ret.path = path;
            return ret;
        }

        [Obsolete("Use CreatePlayItem() instead.")]
        public void Play(PlayItem playItem, string fname) {
            // Locking the item makes the queued check and the append one step. An item already
            // queued is refused rather than changed.
            lock (playItem) {
                if (playItem.isQueued)
                    throw new TemporarilyUnableToComplyException("PlayItem objects may not be modified while they are queued.");

                playItem.files += fname;
            }
        }

        /// <summary>
        /// A TypeInitializationException from the proxy leaves a silent player, so announcing
        /// continues without sound.
        /// </summary>
        private static ISoundPlayer getPlayer() {
            if (PlatformFlags.runningOnMono)
                try { return new SoundPlayerProxy(); } catch (TypeInitializationException) { return new NullSoundPlayer(); }
            else
                return new WinSoundPlayer();
        }
    }
}
