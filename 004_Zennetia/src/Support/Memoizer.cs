/*
 * Wraps a one-argument function so that each key's result is computed once and then served from a
 * dictionary, either a new private one or one the caller supplies.
 */
namespace Support
{
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Exceptions;
	using Zennetia.SyraLor.Geometry;
	using Zennetia.SyraLor.Routing;

	internal static class Memoizer
	{
		public static Zennetia.SyraLor.Util.Function<TResult, TKey> Memoize<TResult, TKey>(Zennetia.SyraLor.Util.Function<TResult, TKey> factory)
		{
			return Memoize(factory, new Dictionary<TKey, TResult>());
		}

		public static Zennetia.SyraLor.Util.Function<TResult, TKey> Memoize<TResult, TKey>(Zennetia.SyraLor.Util.Function<TResult, TKey> factory, IDictionary<TKey, TResult> cache)
		{
			var state = new MemoState<TResult, TKey>();
			state.Factory = factory;
			state.Cache = cache;
			return new Zennetia.SyraLor.Util.Function<TResult, TKey>(state.Get);
		}

		private sealed class MemoState<TResult, TKey>
		{
			public Zennetia.SyraLor.Util.Function<TResult, TKey> Factory;
			public IDictionary<TKey, TResult> Cache;

			public TResult Get(TKey key)
			{
				TResult result;

				// On a miss the factory runs and its result is stored, so later calls with that
				// key skip the factory. A cache shared between wrappers shares those results.
				if (!this.Cache.TryGetValue(key, out result))
				{
					result = this.Factory(key);

					this.Cache[key] = result;
				}

				return result;
			}
		}
	}
}
