using System;
using System.Threading;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// Sets the current repository for a block.
    /// </summary>
    public class WithRepository : IDisposable
    {
        /// <summary>
        /// The original repository
        /// </summary>
        private Repository m_oldRepository;
        /// <summary>
        /// New repository to use.
        /// </summary>
        private Repository m_repository;
        /// <summary>
        /// Thread test
        /// </summary>
        private Thread m_currentThread;

        /// <summary>
        /// Initializes the With Repository guy.
        /// </summary>
        /// <param name="repo">Repository to use</param>
        public WithRepository( Repository repo )
        {
            m_currentThread = Thread.CurrentThread;
            // The previous value is saved so Dispose can put it back.
            m_oldRepository = Repository.ThreadLocalRepository;
            Repository.CurrentThreadRepository = m_repository = repo;
        }

        /// <summary>
        /// Resets the repository back to the original repository.
        /// </summary>
        public void Dispose()
        {
            // Nested instances must be disposed innermost first. Otherwise a later Dispose
            // restores a repository that an outer block had already replaced.
            Repository.CurrentThreadRepository = m_oldRepository;
        }
    }
}
