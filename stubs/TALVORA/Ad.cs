// Stands in for the ad SDK's namespaces TALVORA.Ad and TALVORA.Ad.VO, which PanelCoinShop imports
// but calls nothing in; the types only make the namespaces exist.
namespace TALVORA.Ad
{
	internal static class NamespaceMarker { }
}

namespace TALVORA.Ad.VO
{
	internal static class NamespaceMarker { }
}
