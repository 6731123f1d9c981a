// Stand-in for Unity's purchasing package: the game only names the namespace, so this declares it
// and nothing else. Nothing here buys or pretends a purchase.
namespace UnityEngine.Purchasing
{
    internal static class NamespaceOnly
    {
    }
}
