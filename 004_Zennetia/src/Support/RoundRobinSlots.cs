namespace Support
{
    using System;

    using Zennetia.SyraLor.GeoStream.Authentication;

    /// <summary>
    /// Used to create key used for authentication.
    /// </summary>
    internal class RoundRobinSlots : IGeoDataSource
    {
        private RepositoryDescriptor[] allAuths;
        private uint nextEntryIdx;
        private object nextEntryIdxLock = new object();
        /// <summary>
        /// Create the server authenticator.
        /// </summary>
        public RoundRobinSlots()
        {
            // A fixed ring of 1000 slots, so a slot is reused after 1000 further reservations.
            this.allAuths = new RepositoryDescriptor[1000];
            this.nextEntryIdx = 0;
        }

        /// <summary>
        /// Reserve the next entry index for authentication.
        /// </summary>
        /// <returns>The entry index.</returns>
        public uint GetRecordCount()
        {
            uint thisEntryIdx;
            // The lock keeps two callers from reserving the same slot and keeps the index in range
            // as it wraps.
            lock (this.nextEntryIdxLock)
            {
                thisEntryIdx = this.nextEntryIdx;
                // The index wraps from 999 back to 0. An entry still pending after 1000 later
                // reservations is overwritten by a newer request.
                this.nextEntryIdx = (this.nextEntryIdx + 1) % (uint)this.allAuths.Length;
            }

            return thisEntryIdx;
        }

        /// <summary>
        /// Add an entry to the pending authentication list.
        /// </summary>
        /// <param name="entryIndex">The entry index to add.</param>
        /// <param name="entry">The entry to add.</param>
        public void SetRecord(uint entryIndex, RepositoryDescriptor entry)
        {
            // No range check is made here; an index of 1000 or more throws
            // IndexOutOfRangeException.
            this.allAuths[entryIndex] = entry;
        }

        /// <summary>
        /// Try to authentication using an entry index and client result.
        /// </summary>
        /// <param name="entryIndex">Index of entry.</param>
        /// <param name="sessionId">The user session ID given in the login request.</param>
        /// <param name="provideUserCredentials">Callback given username, password and session ID to give the result 
        /// of the authentication.</param>
        /// <returns>Returns the entry's item if authentication succeeds.</returns>
        public StampedItem FindRecord(
            uint entryIndex,
            Guid sessionId,
            AuthenticateHandler provideUserCredentials)
        {
            // An empty slot, whether never set or cleared by Close, is null and is reported as an
            // expired request.
            RepositoryDescriptor entry = this.allAuths[entryIndex];
            return ValidateRequest(entry, sessionId, provideUserCredentials);
        }

        /// <summary>
        /// Try to authentication using an entry index and client result.
        /// </summary>
        /// <param name="entry">The pending login request information.</param>
        /// <param name="sessionId">The user session ID given in the login request.</param>
        /// <param name="provideUserCredentials">Callback given username, password and session ID to give the result 
        /// of the authentication.</param>
        /// <returns>Returns the entry's item if authentication succeeds.</returns>
        public static StampedItem ValidateRequest(
            RepositoryDescriptor entry,
            Guid sessionId,
            AuthenticateHandler provideUserCredentials)
        {
            if (entry == null)
            {
                throw new AuthenticationException("Login request expired");
            }

            AuthenticatedUser authUser = ServerAuthenticator.Users[entry.Name];
            // The callback receives the stored username and password plus the entry's Id and
            // returns a session GUID, which must equal the one given in the login request.
            Guid authSID = provideUserCredentials(authUser.Username, authUser.Password, entry.Id);

            if (sessionId != authSID)
            {
                // A mismatched session ID throws rather than returning null, so callers only ever
                // get a non-null result on success.
                throw new UnauthorizedException();
            }

            return entry.Kind;
        }

        /// <summary>
        /// Clear all entries from the store.
        /// </summary>
        public void Close()
        {
            // Clears the slots without resetting the next index, so reservations carry on from
            // where they were.
            for (int i = 0; i < this.allAuths.Length; i++)
            {
                this.allAuths[i] = null;
            }
        }
    }
}
