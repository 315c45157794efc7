using System.Runtime.CompilerServices;

// The start-up (GbInit) and the database classes are internal; the tests and the example of this
// library drive them directly.
[assembly: InternalsVisibleTo("Zennetia.Tests")]
[assembly: InternalsVisibleTo("Zennetia.Example")]
