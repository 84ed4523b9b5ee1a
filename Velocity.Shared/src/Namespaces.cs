// These namespaces are named by using directives (KapeliHostService, DocsetInstallStatePersistor,
// DocsetUpdateService, MainViewModel) but hold none of the types those files use; a namespace
// exists only while some type is declared in it.
namespace Velocity.Shared.Utils
{
    internal static class NamespaceDoc
    {
    }
}

namespace Velocity.Shared.Workers
{
    internal static class NamespaceDoc
    {
    }
}

namespace Velocity.Shared.Updaters
{
    internal static class NamespaceDoc
    {
    }
}

namespace Velocity.Shared.Support.Extensions
{
    internal static class NamespaceDoc
    {
    }
}
