using System;
using System.IO;
using System.Linq;
using Xunit;
using Zennetia.SyraLor.Transactional;

namespace Zennetia.Tests
{
    public class TransactionalTests
    {
        [Fact]
        public void RepositoryCreatesATableInsertsFiltersAndReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "zennetia-tx-" + Guid.NewGuid().ToString("N") + ".gbtx");
            try
            {
                // The store behind the licence check: the path the library opens its own index files by.
                using (var repository = new TransactionalRepository(path, true, FileAccess.ReadWrite))
                {
                    repository.BeginTransaction();
                    var table = repository.CreateTable("Places");
                    table.AddField("name", DataType.String);
                    table.AddField("rank", DataType.Integer);
                    var byRank = table.CreateIndex("byrank", new IndexColumn("rank"));
                    foreach (var place in new[] { "Oak Street:1", "Ash Lane:2", "Elm Road:3", "Oakley Park:4" })
                    {
                        var record = table.CreateRecord();
                        record["name"] = place.Split(':')[0];
                        record["rank"] = int.Parse(place.Split(':')[1]);
                        table.Insert(record);
                    }

                    Func<ColumnFilter[], string[]> names = filters => byRank.Query(filters).Select(r => (string)r["name"]).OrderBy(n => n).ToArray();
                    Assert.Equal(new[] { "Ash Lane", "Elm Road" }, names(new ColumnFilter[] { new RangeFilter("rank", 2, 3) }));
                    Assert.Equal(new[] { "Elm Road" }, names(new ColumnFilter[] { new EqualFilter("name", "Elm Road") }));
                    // Filters combine with AND; the text filter is case-blind and takes glob characters literally.
                    Assert.Equal(new[] { "Oakley Park" }, names(new ColumnFilter[] { new ContainsFilter("name", "OAK"), new RangeFilter("rank", 3, 9) }));
                    Assert.Empty(names(new ColumnFilter[] { new ContainsFilter("name", "O*k") }));
                    repository.EndTransaction();
                }

                using (var reopened = new TransactionalRepository(path, true, FileAccess.Read))
                {
                    reopened.BeginTransaction();
                    Assert.Equal(4, reopened.Tables["places"].QueryAll().Count());
                    reopened.EndTransaction();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
