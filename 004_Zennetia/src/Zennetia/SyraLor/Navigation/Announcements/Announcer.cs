using System;
using System.Threading;
using System.Diagnostics;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    /// <summary>
    /// Abstract base class used as an interface to various text-to-speech engines.
    /// </summary>
	public abstract class Announcer : IAnnouncer, IDisposable
	{
		/// <summary>
		/// Enqueue this object to the PlayQueue on an Announcer object. The object will eventually be played.
		/// </summary>
		public class PlayItem
		{
			internal LazyString text;
			internal PlayItem next;
			internal bool isQueued;

			internal string label = String.Empty;

			// Sound files a wave announcer plays (from path, or the announcer's base path when empty).
			internal LazyString files = new LazyString();
			internal string path = String.Empty;

			// A built announcement or cue: its text is both the transcript and, for wave announcers, the files.
			internal LazyString tts { get { return text; } set { text = value; files = value; } }

            internal PlayItem()
            {
                this.text = new LazyString();
                this.isQueued = false;
            }

            /// <returns>
            /// The string representation of the PlayItem
            /// </returns>
			public override string ToString()
			{
				return this.text.ToString();
			}
		}

		/// <summary>
		/// Handles a phrase of speech.
		/// </summary>
		public delegate void PhraseDelegate(PlayItem item);

		/// <summary>
		/// Handles an audio file of a phrase.
		/// </summary>
		public delegate void SoundDelegate(PlayItem item, string sound);

		internal global::Support.AnnouncementBuilderBase InstructionFactory;

		// Thread sync
		object syncObj = new object();
		AutoResetEvent syncEvent = new AutoResetEvent(false);
		bool disposing = false;

		protected Announcer(string threadName, bool printFiles)
		{
			this.Units = UnitSystem.Metric;

			if (printFiles == true)
			{
				// Both handlers run on the worker thread; sound names gather across one phrase and
				// are printed and reset when it ends.
				string fileList = String.Empty;
				BeginSound += delegate(Announcer.PlayItem itm, string sndName)
				{
					Console.Write(sndName + " ");
					fileList += sndName + " ";
				};
				EndPhrase += delegate(Announcer.PlayItem itm)
				{
					Console.WriteLine();
					Console.WriteLine("Scheduled for play: " + fileList);
					fileList = String.Empty;
				};
			}

			// The thread starts before any subclass constructor runs, but it blocks on syncEvent,
			// so PlaySyncImpl is not called until something is queued.
			Thread backgroundThread = GBThread.CreateThread(
				new ThreadStart(BackgroundThreadFunc),
				Zennetia.SyraLor.Repositories.Repository.ThreadRepositoryValue,
				threadName,
				ThreadPriority.Normal);
			backgroundThread.Start();
		}

		/// <summary>
        /// Occurs when the Announcer begins playing a segment of speech. Providing an event handler allows creation of a debugging transcript.
        /// </summary>
		public event PhraseDelegate BeginPhrase;

        /// <summary>
        /// Occurs when the Announcer has finished playing an item of speech. Providing an event handler allows creation of a debugging transcript.
        /// </summary>
		public event PhraseDelegate EndPhrase;

        /// <summary>
        /// Occurs when the Announcer begins playing an audio file
        /// </summary>
		public event SoundDelegate BeginSound;

        /// <summary>
        /// Occurs when the Announcer has finished playing an audio file
        /// </summary>
		public event SoundDelegate EndSound;



		private void BackgroundThreadFunc()
		{
			while (true)
			{
				// AutoResetEvent merges several Set calls into one wake-up; the inner loop drains
				// the whole list, so no queued item is skipped.
				syncEvent.WaitOne();
				// Dispose(true) sets the event after raising the flag, which is what lets this
				// loop exit.
				if (disposing == true) break;

				bool spoke = false;
				while (true)
				{
					PlayItem item;
                    lock (syncObj)
                        item = toPlay;
                    if (item == null)
                        break;
                    lock (item)
                    {
                        RaiseTranscript(item);
                        if (String.IsNullOrEmpty(item.text.ToString()) == false)
                            spoke = true;

                        // Clearing the flag after playing lets the same item be queued again.
                        item.isQueued = false;
                    }

					lock (syncObj)
					{
						// The next link is read only after the item is played, so items appended
						// by Play while it was speaking are still reached in this pass.
						if (toPlay == item)
							toPlay = item.next;
						item.next = null;
						if (toPlay == null)
						{
							lastToPlay = null;
                            // TimeLastSoundFinished moves only if at least one item in this pass
                            // had non-empty text.
                            if (spoke)
                                TimeLastSoundFinished = DateTime.Now;
							break;
						}
					}
				}
				
			}
		}

		void RaiseTranscript(PlayItem item)
		{
			RaisePhraseEvent(BeginPhrase, item);
			PlaySyncImpl(item);
			RaisePhraseEvent(EndPhrase, item);
		}

		/// <summary>
		/// Subclasses should implement this method to play the passed item.
		/// </summary>
		/// <param name="item">The item to speak</param>
		protected abstract void PlaySyncImpl(PlayItem item);
		
		protected void RaiseBeginSound(PlayItem item, string soundName)
		{
			// Copying to a local keeps a handler removed on another thread from leaving a null
			// delegate between the check and the call.
			var dlg = BeginSound;
			if (dlg != null)
				dlg(item, soundName);
		}

		protected void RaiseEndSound(PlayItem item, string soundName)
		{
			var dlg = EndSound;
			if (dlg != null)
				dlg(item, soundName);
		}

		void RaisePhraseEvent(PhraseDelegate dlg, PlayItem item)
		{
			if (dlg != null)
				dlg(item);
		}


        /// <summary>
        /// Sound and silence are both defined in units of time, and are independent of the user's current playback volume setting.
        /// </summary>
        /// <returns>A bell_tone (200ms). This should be used when the device is close to the intersection where it expects the driver to make a change.</returns>
        public abstract void Bell();
        /// <summary>
        /// Click is a sound defined in units of time (200ms) and is independent of the user's current playback volume setting.
        /// </summary>
        /// <returns>A click sound (200ms). This should be used to draw the user's attention to a change, for example, when text is updated.</returns>
        public abstract void Click();
		public abstract ushort Volume { get; set;}

		/// <summary>
		/// The units of measurement used to process and present route/directions information.
		/// </summary>
		public UnitSystem Units { get; set;}

		/// <summary>
		/// Stored in meters; the getters and setters convert.
		/// </summary>
		protected int maxAnnouncementDistance = 3000;
		/// <summary>
        /// Deprecated in favor of GetMaxAnnouncementDistance and SetMaxAnnouncementDistance
		/// </summary>
        [Obsolete("Use GetMaxAnnouncementDistance() or SetMaxAnnouncementDistance() instead")]
		public int LongWay
		{
			get { return maxAnnouncementDistance; }
			set { maxAnnouncementDistance = value; }
		}

        /// <summary>
        /// Returns the maximum distance in the specified units where the announcer will suggest a change of direction.
        /// </summary>
        /// <param name="units">The measurement units to return the result in</param>
        /// <returns>The maximum distance (in specified units) where the announcer will suggest a change of direction</returns>
        public int GetMaxAnnouncementDistance(DistanceUnit units)
        {
            // The int cast truncates, so the default 3000 m read back in miles gives 1.
            return (int)MathUtil.ConvertUnits(maxAnnouncementDistance, DistanceUnit.METERS, units);
        }

        /// <summary>
        /// Sets the maximum distance in the specified units where the announcer will suggest a change of direction.
        /// </summary>
        /// <param name="dist">The maximum distance</param>
        /// <param name="units">The units that dist is specified in</param>
        public void SetMaxAnnouncementDistance(int dist, DistanceUnit units)
        {
            maxAnnouncementDistance = (int)MathUtil.ConvertUnits(Convert.ToDouble(dist), units, DistanceUnit.METERS);
        }

        /// <param name="mvmt">A navigation event which should be announced</param>
        /// <param name="mvmt2">A related navigation event that should be announced in the same phrase, or null.</param>
		public void SayMovement(NavigationEvent mvmt, NavigationEvent mvmt2)
        {
            SayMovement(mvmt, mvmt2, false);
        }

        /// <param name="mvmt">A navigation event which should be announced</param>
        /// <param name="mvmt2">A related navigation event that should be announced in the same phrase, or null.</param>
        /// <param name="force">True to force the event to be announced, even if it shouldn't be based on the normal queueing rules.</param>
        public void SayMovement(NavigationEvent mvmt, NavigationEvent mvmt2, bool force)
        {
            // Nothing new is queued while anything is still waiting, and a destination under 60 m
            // is never announced here.
            if ((this.IsAnnouncementScheduled == true) ||
                ((mvmt.DirectionType == DirectionType.Destination) && (mvmt.GetDistance(DistanceUnit.METERS) < 60)))
                return;
            // This bell check runs even when force is true.
            if ((this.BellEnabled == true) && (mvmt == lastAnnounced) && (mvmt.Time < TimeSpan.FromSeconds(3)))
            {
                this.Bell();
                return;
            }

            // Play runs in the finally block, so an item is queued on every path past this point,
            // including the early return and an exception from BuildPlayItem; in those cases it is
            // the empty item created here, which the worker does not count as speech.
            PlayItem item = new PlayItem();
            
            try
            {
                bool play = force;

                if (!force)
                {
                    // Is the announcement worth queueing?
                    if ((mvmt != lastAnnounced) && (mvmt != lastFollowing))
                        play = true;
                    else
                        if (DateTime.Now - TimeLastSoundFinished > MinTimeBetweenDirections)
                            // enough time between the next movement and the last direction announcement?
                            play = true;
                        else
                            if ((DateTime.Now - TimeLastSoundFinished > MinTimeBetweenCloseDirections) && (mvmt.GetDistance(DistanceUnit.METERS) < 200) && (mvmt != lastAnnounced))
                                play = true;

                }
                if (play == false)
                    return; // nothing to do.

                mvmt.IsAnnounced = true;
                // Pushing the finish time 5 s ahead keeps the repeat checks from passing until the
                // worker stores the real finish time once the queue drains after speech.
                TimeLastSoundFinished = DateTime.Now.AddSeconds(5);

                lastAnnounced = mvmt;
                lastFollowing = null;

                // If the event following mvmt is close
                if ((mvmt.GetDistance(DistanceUnit.METERS) < 300) && (mvmt2 != null) &&
                    (mvmt2.GetDistance(DistanceUnit.METERS) < 500) && (mvmt2.Number <= 1) && (this.IsTurnAfterFreewayChange(mvmt, mvmt2) == false))
                {
                    item = InstructionFactory.BuildPlayItem(mvmt, true, mvmt2, false, this.GetMaxAnnouncementDistance(DistanceUnit.METERS), this.Units);
                    // Remembering the combined event lets the repeat rules above hold it back
                    // instead of announcing it again right away.
                    lastFollowing = mvmt2;
                }
                else
                {
                    item = InstructionFactory.BuildPlayItem(mvmt, true, this.GetMaxAnnouncementDistance(DistanceUnit.METERS), this.Units);
                }
            }
            finally
            {
                Play(item);
            }
        }

        private bool IsTurnAfterFreewayChange (NavigationEvent mvmt, NavigationEvent mvmt2)
        {
            // True only for a freeway exit or change that has a turn direction, followed by a
            // turn, bear or sharp manoeuvre.
            if (((mvmt.DirectionType == DirectionType.FwExit) || (mvmt.DirectionType == DirectionType.FwChange)) && (mvmt.TurnDirection != TurnDirection.None))
                return (mvmt2.DirectionType == DirectionType.Turn || mvmt2.DirectionType == DirectionType.Bear || mvmt2.DirectionType == DirectionType.Sharp);
            else
                return false;
        }

        /// <summary>
        /// Enqueue a PlayItem object to the play queue.
        /// </summary>
        /// <param name="p"></param>
        public virtual void Play(PlayItem p)
        {
            lock (this.syncObj)
            {
                // Locks are always taken syncObj first, then the item; the worker never holds
                // both, so the two cannot deadlock.
                lock (p)
                {
                    // An item still in the list cannot be appended again, because that would
                    // overwrite its next link.
                    if (p.isQueued == true)
                        throw new TemporarilyUnableToComplyException("PlayItem objects may not be queued twice.");
                    p.isQueued = true;
                }

                if (this.lastToPlay == null)
                    this.toPlay = this.lastToPlay = p;
                else
                {
                    this.lastToPlay.next = p;
                    this.lastToPlay = p;
                }
            }
            if (p == null)
                Debugger.Break();
            this.syncEvent.Set();
        }

        /// <summary>
        /// Immediately abort the speaking process and discard unspoken items.
        /// </summary>
        public void AbortPlay()
        {
            lock (this.syncObj)
            {
                for (PlayItem p = this.toPlay; p != null; )
                {
                    PlayItem n = p.next;
                    p.next = null;
                    p.isQueued = false;
                    p = n;
                }
                this.toPlay = this.lastToPlay = null;
            }
        }

        public void SayArrival(NavigationEvent mvmt)
        {
            Instruction itm = this.InstructionFactory.CreateInstruction();
            itm.type = global::Support.TurnType.SlightLeft;
            itm.Event = mvmt;
            
            PlayItem p = new PlayItem();
            p.text = itm.InstructionString;
            this.Play(p);
        }

		public bool IsAnnouncementScheduled
		{
			get
			{
                bool output;
                lock (syncObj)
                    output = (null != toPlay);
				return output;
			}
        }

        bool m_bBellEnabled = true;
        /// <summary>
        /// Gets or sets whether bells and clicks are enabled.
        /// </summary>
        public bool BellEnabled
        {
            get { return m_bBellEnabled; }
            set { m_bBellEnabled = value; }
        }

        /// <summary>
        /// The time that the voice last stopped playing.
        /// </summary>
        public DateTime TimeLastSoundFinished;
        /// <summary>
        /// The nav event that was last announced. This is used to decide whether to queue an event.
        /// </summary>
        private NavigationEvent lastAnnounced, lastFollowing;
        /// <summary>
        /// The minimum interval between announcements.
        /// </summary>
        public TimeSpan MinTimeBetweenCloseDirections = TimeSpan.FromSeconds(3);
        /// <summary>
        /// The minimum interval between announcements. All announcements have this minimum imposed.
        /// </summary>
        public TimeSpan MinTimeBetweenDirections = TimeSpan.FromSeconds(10);

        protected PlayItem toPlay;
        PlayItem lastToPlay;

        protected virtual void Dispose(bool disposing)
        {
            // The flag is set before the event so the worker sees it as soon as it wakes.
            this.disposing = true;
            if (disposing == true)
                this.syncEvent.Set();
        }

        ~Announcer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
