/*
 * Pool types for feedforward visuals: attack, move and building-placement icons and straight or
 * corner line pieces; None is the zero default.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum FeedforwardVisualsPoolType
	{
		None,
		IconAttack,
		IconAttackBase,
		IconAttackNoBottomPotentially,
		IconMove,
		IconMoveNoBottomPotentially,
		IconPlaceBuilding,
		LineCornerForwardToLeft,
		LineCornerForwardToRight,
		LineStraightLeft,
		LineStraightRight,
		LineStraightUp
	}
}
