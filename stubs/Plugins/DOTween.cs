// Stand-in for DOTween: only the namespace DG.Tweening, which EscapeManager.cs names in a using directive.
namespace DG.Tweening
{
	internal static class NamespacePlaceholder
	{
	}
}
