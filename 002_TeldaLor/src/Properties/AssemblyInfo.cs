using System.Runtime.CompilerServices;

// The tests reach the internal DialingRules and HotkeyConfig.
[assembly: InternalsVisibleTo("Clients.Tests")]
