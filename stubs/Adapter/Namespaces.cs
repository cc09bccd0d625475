// Stand-in for the namespaces of the maker's telephony client library that the project's files import
// (OnexPAdapter, Galdevia.*, GaldeviaPhoneLib, EocCommunications.Common, InterfaceClassLibrary).
// A namespace exists only if it holds a type, so each holds a documentation class; InterfaceClassLibrary
// also holds the call type of the call log.
namespace InterfaceClassLibrary
{
    /// <summary>
    /// Type of a call-log entry. The library generations named the same kinds differently
    /// (Incoming / INCOMING / incoming, ...); each name is kept, and names of one kind share one value.
    /// Missed: an incoming call that rang and was not taken; Unanswered: one the caller gave up on.
    /// </summary>
    public enum callType
    {
        Incoming,
        Outgoing,
        Missed,
        Unanswered,
        unknown,
        INCOMING = Incoming,
        incoming = Incoming,
        OUTGOING = Outgoing,
        outgoing = Outgoing,
        MISSED = Missed,
        MissedImplicit = Missed,
        missedNew = Missed,
        ABANDONED = Unanswered,
        MissedExplicit = Unanswered,
        missed = Unanswered
    }
}

namespace OnexPAdapter
{
    /// <summary>Namespace of the library's own service layer; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace OnexPAdapter.Sti_Applicationinterface
{
    /// <summary>Namespace of the library's application interface; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Galdevia.OnexPAdapter
{
    /// <summary>Namespace of an older library generation; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Galdevia.ACA.Control
{
    /// <summary>Namespace of an older library generation; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Galdevia.ACA.Model
{
    /// <summary>Namespace of an older library generation; its CallDetails is the project's own TeldaLor.CallDetails.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Galdevia.IPOffice
{
    /// <summary>Namespace of the phone system's own types; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Galdevia.ClientServices.CallControl
{
    /// <summary>Namespace of the call-control services; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GaldeviaPhoneLib
{
    /// <summary>Namespace of the phone library; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace EocCommunications.Common
{
    /// <summary>Namespace of shared communication helpers; no type of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}
