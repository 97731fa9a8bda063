/*
 * Three scope values for a window search: InChildren, InScene and None.
 */
namespace Pelsara.Framework.UserInterface
{
	public enum WindowSearchScope
	{
		InChildren,
		InScene,
		None
	}
}
