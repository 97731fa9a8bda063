/*
 * Pool types for UI elements; PageView is the only member.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum UIPoolType
	{
		PageView
	}
}
