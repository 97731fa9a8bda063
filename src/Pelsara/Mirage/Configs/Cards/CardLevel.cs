/*
 * Base per-level card data: the ability at that level and a mana cost modifier, which is zero
 * unless one is given.
 */
namespace Pelsara.Mirage.Configs.Cards {
	public abstract class CardLevel {

		public Ability Ability => ability;
		public int ManaCostModifier => manaCostModifier;

		private Ability ability;
		private int manaCostModifier;

		public CardLevel(Ability ability, int manaCostModifier = 0) {
			this.ability = ability;
			this.manaCostModifier = manaCostModifier;
		}
	}
}
