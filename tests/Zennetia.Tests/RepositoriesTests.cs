using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Transactional;

namespace Zennetia.Tests
{
    public class RepositoriesTests
    {
        [Fact]
        public void MultiRepositoryHoldsItsStoresAndWithRepositorySetsTheThreadsRepository()
        {
            var paths = new[] { "a", "b" }.Select(n => Path.Combine(Path.GetTempPath(), "zennetia-repo-" + n + Guid.NewGuid().ToString("N") + ".gbtx")).ToArray();
            try
            {
                var first = new TransactionalRepository(paths[0], true, FileAccess.ReadWrite);
                var second = new TransactionalRepository(paths[1], true, FileAccess.ReadWrite);
                var multi = new MultiRepository(first, second);
                Assert.Equal(new LocalRepository[] { first, second }, ((IEnumerable<LocalRepository>)multi).ToArray());

                using (new WithRepository(first))
                {
                    using (new WithRepository(multi))
                        Assert.Same(multi, Repository.CurrentThreadRepository);
                    Assert.Same(first, Repository.CurrentThreadRepository);

                    multi.RemoveRepository(second);
                    Assert.Equal(new LocalRepository[] { first }, ((IEnumerable<LocalRepository>)multi).ToArray());
                    // A disposed repository cannot become the thread's repository.
                    second.Dispose();
                    Assert.Throws<ObjectDisposedException>(() => new WithRepository(second));
                    Assert.Same(first, Repository.CurrentThreadRepository);
                }
                multi.Dispose();
            }
            finally
            {
                foreach (var path in paths)
                    File.Delete(path);
            }
        }

        [Fact]
        public void TheTileDownloaderCachesIntoTheCacheChosenByUseDiskTileCache()
        {
            // Behind the GeoStream client licence check; the disk cache lies under TEMP.
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            var repository = (GeoStreamRepository)FormatterServices.GetUninitializedObject(typeof(GeoStreamRepository));
            Assert.Throws<TargetInvocationException>(() => typeof(GeoStreamRepository).GetConstructor(new[] { typeof(string[]) }).Invoke(repository, new object[] { new string[0] }));
            Assert.Same(repository.TileCacheStore, repository.Downloader.Cache);

            repository.UseDiskTileCache = false;
            Assert.Same(repository.TileCacheStore, repository.Downloader.Cache);
            repository.Dispose();
        }
    }
}
