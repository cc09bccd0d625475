using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Only the action and the recognizer, which say so themselves, are COM classes.
[assembly: ComVisible(false)]

// The example host and the tests stand in for 003's command service, which implements the internal pipe contract.
[assembly: InternalsVisibleTo("OfficeSmartTag.Example")]
[assembly: InternalsVisibleTo("Clients.Tests")]
