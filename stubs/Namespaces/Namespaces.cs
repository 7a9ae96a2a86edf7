// Stand-in for namespaces the game names only in `using` lines and takes nothing from; each holds one internal marker so that the lines compile.
namespace void_main
{
	internal static class NamespaceMarker
	{
	}
}

namespace Wf
{
	internal static class NamespaceMarker
	{
	}
}

namespace Ctx
{
	internal static class NamespaceMarker
	{
	}
}

namespace BsgCore.Data
{
	internal static class NamespaceMarker
	{
	}
}

namespace RalroVex.StatsTracking
{
	internal static class NamespaceMarker
	{
	}
}

namespace BrisaTorUnity
{
	internal static class NamespaceMarker
	{
	}
}

namespace BSAmazonUtils
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.garlero.social
{
	internal static class NamespaceMarker
	{
	}
}

namespace PropertyList
{
	internal static class NamespaceMarker
	{
	}
}
