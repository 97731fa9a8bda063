/*
 * Spell card held by a player; it adds nothing to Card but fixes its type as Spell.
 */
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Cards
{
    public sealed class SpellCard : Card
    {
        public SpellCard(string id, SpellCardTemplate cardTemplate, Player owner, int level) : base(id, cardTemplate, owner, level)
		{
        }

		public override CardType CardType
		{
			get
			{
				return CardType.Spell;
			}
		}
	}
}
