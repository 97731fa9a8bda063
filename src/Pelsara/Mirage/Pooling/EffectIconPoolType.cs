/*
 * Pool types for effect icons: damage, heal and destroy.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum EffectIconPoolType
	{
		Damage,
		Heal,
		Destroy
	}
}
