// Stand-in for the DG.Tweening namespace, which a script imports and never uses. A namespace
// crosses assemblies only with a type in it, so it holds an internal marker.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}
