using System;
using System.IO;
using V4NET;

// Creates a database with two tables, stores records, runs a SQL select through a cursor and follows links.
class Program
{
	static void Main(string[] args)
	{
		string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "v4net-example.vdb");
		// The file is deleted so that Create starts from nothing on each run.
		if (File.Exists(path)) File.Delete(path);

		IVDatabase db = new VDatabase();
		db.Create(path);
		IVTable people = db.CreateTable("Person");
		IVField name = people.CreateVarCharField("Name", 40);
		IVField born = people.CreateDateField("Born");
		IVField height = people.CreateDoubleField("Height");
		IVTable cities = db.CreateTable("City");
		IVField city = cities.CreateStringField("Title", 30);
		// db.Link("Home") below reaches the link this field makes, by its name.
		IVField home = people.CreateObjectPtrField("Home", cities);
		IVLink friends = db.CreateBinaryLink("Friends", people, people, EVLinkType.kMany, EVLinkType.kMany);

		// SetBlank clears the values of the previous record before the new one is filled.
		// AddRecord returns the RecID of the new record.
		cities.SetBlank(); city.Value = "Lisbon"; uint lisbon = cities.AddRecord();
		cities.SetBlank(); city.Value = "Oslo"; uint oslo = cities.AddRecord();

		uint Add(string n, DateTime b, double h, uint c)
		{
			people.SetBlank();
			name.Value = n; born.Value = b; height.Value = h; home.Value = c;
			return people.AddRecord();
		}
		uint ana = Add("Ana", new DateTime(1990, 4, 2), 1.68, lisbon);
		uint bo = Add("Bo", new DateTime(1985, 11, 23), 1.84, oslo);
		uint caro = Add("Caro", new DateTime(2001, 7, 9), 1.59, lisbon);
		// Each call links one pair of RecIDs: Ana–Bo, then Ana–Caro.
		friends.LinkRecords(new[] { ana, bo });
		friends.LinkRecords(new[] { ana, caro });
		Console.WriteLine("Stored " + people.RecordCount + " people and " + cities.RecordCount + " cities in " + path);

		// With 1.6, Ana (1.68) and Bo (1.84) match and Caro (1.59) does not, so 2 records come
		// back, ordered Ana, Bo.
		IVCursor cur = db.SqlSelect("SELECT Name, Born, Height FROM Person WHERE Height > ? ORDER BY Name",
			EVCursorLocation.kClientSide, EVLockType.kReadOnly, EVCursorDirection.kRandom, new object[] { 1.6 });
		Console.WriteLine("SELECT ... WHERE Height > 1.6: " + cur.RecordCount + " record(s)");
		for (bool ok = cur.FirstRecord(); ok; ok = cur.NextRecord())
			Console.WriteLine("  " + cur.Field("Name").GetString() + ", born " + cur.Field("Born").GetString() + ", " + cur.Field("Height").Value + " m");

		IVLink homeLink = db.Link("Home");
		// Expected: Ana and Caro, both stored with lisbon.
		IVArraySet inLisbon = homeLink.FindLinked(lisbon, cities, people);
		Console.Write("Living in Lisbon (ObjectPtr link):");
		// Set items are numbered from 1 to Count inclusive. Setting RecID makes name read that
		// person.
		for (uint i = 1; i <= ((IVSet)inLisbon).Count; i++) { people.RecID = inLisbon.ItemAt(i); Console.Write(" " + name.GetString()); }
		Console.WriteLine();

		IVArraySet anasFriends = friends.FindLinked(ana, people, people);
		Console.Write("Friends of Ana (binary link):");
		for (uint i = 1; i <= ((IVSet)anasFriends).Count; i++) { people.RecID = anasFriends.ItemAt(i); Console.Write(" " + name.GetString()); }
		Console.WriteLine();
		db.Close();
	}
}
