/*
 * A feedforward step that targets an enemy tile object and may end a move. A step at a position
 * whose y is 0 or 6 counts as an attack on an enemy base.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public class AttackStep : Step
	{
		TileObject enemyToAttack;

		public AttackStep(IntVector2 position, TileObject enemyToAttack) : base(position)
		{
			this.enemyToAttack = enemyToAttack;
		}

		public TileObject EnemyToAttack { get { return enemyToAttack; } }

		public bool IsBaseAttack { get { return IsEnemyBasePosition(Position); } }

		public override bool IsPotentiallyFinalStep { get { return true; } }

		public static bool IsEnemyBasePosition(IntVector2 position)
		{
			return position.y == 0 || position.y == 6;
		}
	}
}
