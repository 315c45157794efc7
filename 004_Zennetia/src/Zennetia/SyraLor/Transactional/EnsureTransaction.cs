using System;

namespace Zennetia.SyraLor.Transactional
{
	/// <summary>
	/// Used in a using block to ensure that a transaction is created, if there isn't already one.
	/// Usage:
	/// using(new EnsureTransaction(repo)) { ... }
	/// </summary>
	public class EnsureTransaction : IDisposable
	{
		TransactionalRepository repo;
		bool transactionStarted;

		public EnsureTransaction(TransactionalRepository repo)
		{
			this.repo = repo;
			// Only the instance that began the transaction ends it, so nested blocks inside an
			// outer transaction leave it open.
			transactionStarted = !this.repo.InTransaction;
			if (transactionStarted)
			{
				this.repo.BeginTransaction();
			}
		}
		
		#region IDisposable Members
		
		public void Dispose()
		{
			// Skips ending when something else already closed the transaction during the block.
			if (transactionStarted && repo.InTransaction)
			{
				repo.EndTransaction();
			}
		}
		
		#endregion
	}
}
