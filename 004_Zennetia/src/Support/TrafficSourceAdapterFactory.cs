/*
 * Converts any IGenericTrafficSource into an INativeTrafficSource. A source that already is one is
 * returned as is; otherwise the first match among batch, TMC and link interfaces picks the
 * updater. The checks run in that order, so a source implementing several interfaces gets the
 * earliest match.
 */
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Traffic;

namespace Support { 
    class TrafficSourceAdapterFactory
    {
        public static INativeTrafficSource AsNativeTrafficSource(IGenericTrafficSource source)
        {
            if (source is INativeTrafficSource)
            {
                return source as INativeTrafficSource;
            }
            if (source is IBatchTrafficSource)
            {
                return new BatchSpeedUpdater(source as IBatchTrafficSource);
            }
            if (source is ITrafficSource)
            {
                return new TmcSpeedUpdater(source as ITrafficSource);
            }
            if (source is ILinkTrafficSource)
            {
                return new LinkSpeedUpdater(source as ILinkTrafficSource);
            }
            // A null source fails every check and reaches source.GetType(), which throws
            // NullReferenceException.
            throw new Zennetia.SyraLor.Traffic.TrafficException(String.Format("Unknown traffic source type {0}", source.GetType()));
        }
    }
}
