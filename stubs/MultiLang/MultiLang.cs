// Stands in for the MultiLang library's namespace, which ComposeBase, ItemComposeResource and
// PanelComposeEffect import but call nothing in; the type only makes the namespace exist.
namespace MultiLang
{
	internal static class NamespaceMarker { }
}
