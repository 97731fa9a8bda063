/*
 * Building card level data: a strength, with the mana cost modifier fixed at zero.
 */
namespace Pelsara.Mirage.Configs.Cards {
	public class BuildingLevel : CardLevel {

		public int Strength => strength;

		private int strength;

		public BuildingLevel(Ability ability, int strength) : base(ability, 0) {
			this.strength = strength;
		}
	}
}
