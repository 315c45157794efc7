// The routing and navigation classes sit behind licence checks (SyraLorLicense.CheckCan...) that
// the licensing stand-in always refuses; the library's tests reach them from behind the checks.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Zennetia.Tests")]
