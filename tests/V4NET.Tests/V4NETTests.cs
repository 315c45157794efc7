using System;
using System.Drawing;
using System.IO;
using V4NET;
using Xunit;

/// <summary>
/// xUnit makes a new instance per test, so each test gets its own freshly filled database in its
/// own folder.
/// </summary>
public class V4NETTests : IDisposable
{
	/// <summary>
	/// A GUID in the folder name keeps runs from sharing files.
	/// </summary>
	readonly string mDir = Path.Combine(Path.GetTempPath(), "v4net-tests-" + Guid.NewGuid().ToString("N"));
	readonly IVDatabase mDb = new VDatabase();
	readonly IVTable mPeople;
	readonly IVField mName, mBorn, mAge;

	public V4NETTests()
	{
		Directory.CreateDirectory(mDir);
		mDb.Create(P("people.vdb"));
		mPeople = mDb.CreateTable("Person");
		mName = mPeople.CreateVarCharField("Name", 20);
		mBorn = mPeople.CreateDateField("Born");
		mAge = mPeople.CreateShortField("Age", EVFlag.fNullable);
		// Ana 34, Bo 39, Caro 23. The tests below count on these rows and this order.
		foreach (var p in new[] { ("Ana", 1990, 34), ("Bo", 1985, 39), ("Caro", 2001, 23) })
		{
			// SetBlank clears the buffer so no value from the previous row is carried over.
			mPeople.SetBlank();
			mName.Value = p.Item1; mBorn.Value = new DateTime(p.Item2, 1, 15); mAge.Value = p.Item3;
			mPeople.AddRecord();
		}
	}

	string P(string inName) => Path.Combine(mDir, inName);

	public void Dispose()
	{
		// The database is closed before its folder is deleted so no file is held open.
		mDb.Dispose();
		Directory.Delete(mDir, true);
	}

	[Fact]
	public void DatabaseIsCreatedClosedAndOpenedWithItsStructureAndRecords()
	{
		mDb.Close();
		Assert.False(mDb.IsOpen);
		// Creating over an existing file throws instead of replacing it.
		Assert.Throws<VException>(() => new VDatabase().Create(P("people.vdb")));
		IVDatabase again = new VDatabase();
		again.Open(P("people.vdb"));
		IVTable t = again.Table("Person");
		Assert.Equal(3u, t.RecordCount);
		Assert.Equal(EVFieldType.kTypeDate, t.Field("Born").Type);
		Assert.True(t.LastRecord());
		Assert.Equal("Caro", t.Field("Name").Value);
		again.Close();
	}

	[Fact]
	public void EncryptedDatabaseOpensOnlyWithItsKey()
	{
		mDb.Encrypt("secret");
		mDb.Close();
		IVDatabase again = new VDatabase();
		// Without the key the encrypted file cannot be opened.
		Assert.Throws<VException>(() => again.Open(P("people.vdb")));
		again.UseEncryptionKey("secret");
		again.Open(P("people.vdb"));
		Assert.Equal(3u, again.Table("Person").RecordCount);
		again.Close();
	}

	[Fact]
	public void TableRecordsAreUpdatedFoundSortedAndDeleted()
	{
		// Ages from 30 up with no upper bound match Ana and Bo, so the count is 2.
		IVBitSet older = mAge.FindRange(true, 30, null, true);
		Assert.Equal(2u, ((IVSet)older).Count);
		IVArraySet byAge = mPeople.Sort((IVSet)mPeople.SelectAllRecords(), mAge, false);
		// ItemAt is 1-based. Item 1 of the descending age order is Bo, 39.
		mPeople.RecID = byAge.ItemAt(1);
		Assert.Equal("Bo", mName.GetString());
		mAge.Value = 40;
		mPeople.UpdateRecord();
		Assert.Equal(1u, mAge.FindSingleValue(40) == mPeople.RecID ? 1u : 0u);
		// "c%" matches Caro, so LIKE here ignores case.
		Assert.Equal(1u, ((IVSet)mName.FindLike("c%")).Count);
		mPeople.DeleteRecord();
		Assert.Equal(2u, mPeople.RecordCount);
	}

	[Fact]
	public void SqlSelectGivesACursorAndAWritableCursorWritesBack()
	{
		// The parameter binds 35, leaving Caro (23) and Ana (34), youngest first.
		IVCursor c = mDb.SqlSelect("SELECT Name, Age FROM Person WHERE Age < ? ORDER BY Age",
			EVCursorLocation.kClientSide, EVLockType.kReadWrite, EVCursorDirection.kRandom, new object[] { 35 });
		Assert.Equal(2u, c.RecordCount);
		Assert.Equal("Caro", c.Field("Name").Value);
		c.Field("Age").Value = 24;
		c.UpdateRecord();
		Assert.Equal(1u, mDb.SqlExecute("UPDATE Person SET Name = 'Anna' WHERE Name = 'Ana'"));
		// Caro now aged 24 and Ana renamed Anna make 2. COUNT comes back as a long.
		IVQueryResult r = mDb.SqlQuery("SELECT COUNT(*) AS n FROM Person WHERE Age = 24 OR Name = 'Anna'");
		Assert.Equal(EVQueryResult.kCursor, r.Type);
		Assert.Equal(2L, r.Cursor.Field("n").Value);
		IVCursor ro = mDb.SqlSelect("SELECT Name FROM Person");
		// A select with default options is read-only, so deleting through it throws.
		Assert.Throws<VException>(() => ro.DeleteRecord());
	}

	[Fact]
	public void CursorNavigationStopsAtTheEnds()
	{
		IVCursor c = mDb.SqlSelect("SELECT Name FROM Person ORDER BY RecID");
		Assert.True(c.LastRecord());
		Assert.False(c.NextRecord());
		// A failed NextRecord leaves the position on the last record, 3.
		Assert.Equal(3u, c.Position);
		Assert.True(c.FirstRecord());
		Assert.False(c.PrevRecord());
		Assert.Equal("Ana", c.Field("Name").Value);
		// PrevRecord_ODBC fails at the first record as well, and also sets BOF.
		Assert.False(c.PrevRecord_ODBC());
		Assert.True(c.BOF);
		IVCursor none = mDb.SqlSelect("SELECT Name FROM Person WHERE Age > 100");
		Assert.False(none.FirstRecord());
		Assert.True(none.EOF);
	}

	[Fact]
	public void LinksConnectRecordsAndApplyTheirDeleteRule()
	{
		IVTable pets = mDb.CreateTable("Pet");
		IVField petName = pets.CreateStringField("Name", 20);
		// With cascade, deleting a person deletes the pets that point to them.
		IVField owner = pets.CreateObjectPtrField("Owner", mPeople, EVOnDelete.kCascade);
		IVLink likes = mDb.CreateBinaryLink("Likes", mPeople, pets, EVLinkType.kMany, EVLinkType.kMany);
		pets.SetBlank(); petName.Value = "Rex"; owner.Value = 1u; uint rex = pets.AddRecord();
		pets.SetBlank(); petName.Value = "Tom"; owner.Value = 2u; uint tom = pets.AddRecord();
		likes.LinkRecords(new[] { 3u, rex });
		((VObjectPtr)owner).LinkRecords(1u, tom);

		IVLink ownerLink = mDb.Link("Owner");
		// The pointer field creates a link named "Owner". Person 1 owns Rex by value and Tom by
		// LinkRecords, so the count is 2.
		Assert.Equal(2u, ownerLink.CountLinked(1, mPeople, pets));
		Assert.True(likes.IsLinked(new[] { 3u, rex }));
		Assert.Equal(3u, likes.FindLinked(rex, pets, mPeople).ItemAt(1));
		mPeople.RecID = 1;
		mPeople.DeleteRecord();
		// Deleting person 1 removes both pets by cascade, which also empties Likes.
		Assert.Equal(0u, pets.RecordCount);
		Assert.Equal(0ul, likes.Size);
	}

	[Fact]
	public void BlobsAndPicturesAreStoredAndReadBack()
	{
		IVTable docs = mDb.CreateTable("Doc");
		var blob = (IVBLOB)docs.CreateBLOBField("Data", 1024);
		var pic = (IVPicture)docs.CreatePictureField("Photo", 1024);
		File.WriteAllBytes(P("in.bin"), new byte[] { 1, 2, 3, 250 });
		docs.SetBlank();
		blob.FromFile(P("in.bin"));
		using (var bmp = new Bitmap(8, 6)) pic.WritePictureAs(bmp, EVPictType.kJPG, 90);
		uint id = docs.AddRecord();
		// The buffer is cleared and the record reloaded so the values below are read from storage.
		docs.SetBlank();
		docs.RecID = id;
		Assert.Equal(new byte[] { 1, 2, 3, 250 }, blob.ReadData());
		Assert.Equal(EVPictType.kJPG, pic.PictureType);
		Assert.Equal(8, ((Image)pic.ReadPicture()).Width);
		blob.ToFile(P("out.bin"));
		Assert.Equal(4, File.ReadAllBytes(P("out.bin")).Length);
	}

	[Fact]
	public void ServerConnectionChecksUsersAndKeepsRegisteredDatabases()
	{
		// The server keeps its files under this temp folder. The variable is cleared in finally so
		// later tests do not pick it up.
		Environment.SetEnvironmentVariable("V4NET_SERVER_ROOT", P("server"));
		try
		{
			var first = new VConnection("localhost", "root", "", 15432, 5, "");
			first.Open();
			var server = new VServer(first);
			server.AddUser("root", "secret", true);
			server.RegisterDatabase("people.vdb", mDir);
			Assert.Equal(1, server.DatabaseCount);
			// DatabaseInfo is 1-based.
			Assert.Equal(P("people.vdb"), server.DatabaseInfo(1).Path);
			// Once root has a password, a wrong one is refused.
			Assert.Throws<VException>(() => new VConnection("localhost", "root", "wrong", 15432, 5, "").Open());
			Assert.Throws<VException>(() => new VConnection("db.example.org", "root", "secret", 15432, 5, "").Open());
			var second = new VConnection("127.0.0.1", "root", "secret", 15432, 5, "");
			second.Open();
			Assert.Equal("root", second.SqlSelect("SELECT name FROM users").Field("name").Value);
			first.Close();
			second.Close();
		}
		finally { Environment.SetEnvironmentVariable("V4NET_SERVER_ROOT", null); }
	}

	[Fact]
	public void ReportPrintsTheQueryRowsPageByPage()
	{
		IVDatabase prj = new VDatabase();
		prj.Create(P("reports.vsp"));
		IVTable reports = prj.CreateTable("reports");
		IVField rn = reports.CreateStringField("name", 30), title = reports.CreateStringField("title", 30), rows = reports.CreateLongField("rows_per_page");
		// Two rows per page over three people gives two pages.
		reports.SetBlank(); rn.Value = "people"; title.Value = "People"; rows.Value = 2; reports.AddRecord();
		prj.Close();

		var project = new VProject(P("reports.vsp"));
		project.Open();
		Assert.Equal("people", project.ReportName(1));
		var report = (VReport)project.MakeNewReport("people", mDb, "SELECT Name, Age FROM Person ORDER BY Name");
		Assert.Equal(2u, report.PageCount);
		// Sorted by name, page 2 holds only Caro, and Ana sits on page 1.
		string html = report.PrintToBuffer(EVReportPrintType.kToHTML, 2, 2);
		Assert.Contains("<td>Caro</td>", html);
		Assert.DoesNotContain("Ana", html);
		Assert.Throws<VException>(() => project.MakeNewReport("nope", mDb, "SELECT 1"));
	}

	[Fact]
	public void BadFieldNamesAndValuesRaiseVException()
	{
		var e = Assert.Throws<VException>(() => mPeople.Field("Nope"));
		Assert.NotEqual(0, e.ErrorCode);
		Assert.Throws<VException>(() => mAge.Value = "old");
		// 70000 does not fit the short Age field.
		Assert.Throws<VException>(() => mAge.Value = 70000);
		// A second field called Name in the same table throws.
		Assert.Throws<VException>(() => mPeople.CreateStringField("Name", 5));
	}
}
