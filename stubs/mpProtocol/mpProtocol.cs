// Stands in for the mpProtocol library's namespace, which PanelConquestStageSelect imports but
// calls nothing in; the type only makes the namespace exist.
namespace mpProtocol
{
	internal static class NamespaceMarker { }
}
