/*
 * Sorts and filters card lists in place. Both Sort overloads pass each pair of cards to one
 * comparer. The comparer walks the requested CardElement keys in order and moves to the next key
 * only on a tie; a tie on the final key is broken by CardName. Filter removes every card that any
 * of the given filters flags. Each method changes the list it receives and returns that same list,
 * so calls can be chained.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Gameplay
{
  using Pelsara.Mirage.UI.Windows.Collection;
  using Pelsara.Mirage.Client.Cards;

  public static class CardExtensions
  {
    public static List<CardTemplate> Sort(this List<CardTemplate> list, params CardElement[] sortedOn)
    {
      list.Sort((c1, c2) => CompareCardTemplates(sortedOn, c1, c2));
      return list;
    }

    public static List<CollectionCard> Sort(this List<CollectionCard> list, params CardElement[] sortedOn)
    {
      list.Sort((c1, c2) => CompareCardTemplates(sortedOn, c1, c2));
      return list;
    }

    public static List<CardTemplate> Filter(this List<CardTemplate> list, params Filter[] filters)
    {
      if(filters == null)
      {
        return list;
      }

      for(int i = 0; i < filters.Length; i++)
      {
        // RemoveAll runs the lambda immediately, so the captured loop index still refers to the
        // current filter.
        list.RemoveAll(c => filters[i].Remove(c));
      }

      return list;
    }

    private static int CompareCardTemplates(CardElement[] sortedOn, IVisualizableAsCard c1, IVisualizableAsCard c2)
    {
      // The service is fetched on every comparison, but only the Name key uses it.
      ILocalizationService localization = ServiceLocator.Instance.GetService<ILocalizationService>();

      for(int i = 0; i < sortedOn.Length; i++)
      {
        int result = 0;

        switch(sortedOn[i])
        {
          case CardElement.Type:
            // Orders by runtime class name, so cards of the same class tie on this key.
            result = c1.GetType().Name.CompareTo(c2.GetType().Name);
            break;
          case CardElement.Name:
            // Compares localized display text, looked up under the upper-cased key
            // "<LocalizationKey>-name". For example, key imp is looked up as "IMP-NAME".
            string name1 = localization.GetString(string.Format("{0}-name", c1.LocalizationKey).ToUpper());
            string name2 = localization.GetString(string.Format("{0}-name", c2.LocalizationKey).ToUpper());

            result = name1.CompareTo(name2);
            break;
          case CardElement.Cost:
            result = c1.ManaCost.CompareTo(c2.ManaCost);
            break;
          case CardElement.Speed:
            IVisualizableAsUnitCard uc1 = c1 as IVisualizableAsUnitCard;
            IVisualizableAsUnitCard uc2 = c2 as IVisualizableAsUnitCard;

            // Cards that are not units get movement -1. The operands are swapped, so higher
            // movement sorts first and non-units come after units with non-negative movement.
            var uc1Movement = uc1 != null ? uc1.Movement : -1;
            var uc2Movement = uc2 != null ? uc2.Movement : -1;

            result = uc2Movement.CompareTo(uc1Movement);
            break;
          case CardElement.Power:
            IVisualizableAsBuildingCard bc1 = c1 as IVisualizableAsBuildingCard;
            IVisualizableAsBuildingCard bc2 = c2 as IVisualizableAsBuildingCard;

            // Same descending rule as Speed: buildings with greater strength come first, and
            // non-buildings get -1.
            var bc1Strength = bc1 != null ? bc1.Strength : -1;
            var bc2Strength = bc2 != null ? bc2.Strength : -1;

            result = bc2Strength.CompareTo(bc1Strength);
            break;
          case CardElement.Level:
            result = c1.Level.CompareTo(c2.Level);
            break;
        }

        // A tie on any key except the last moves on to the next key. A tie on the last key falls
        // through to the CardName tiebreak. For example, with keys Cost then Name, two cards of
        // equal cost are compared by localized name, then by CardName.
        if (result == 0 && i < sortedOn.Length - 1)
        {
          continue;
        }

        if (result == 0)
        {
          result = c1.CardName.CompareTo(c2.CardName);
        }

        return result;
      }

      // Reached only when sortedOn is empty. Every pair then compares as equal, with no CardName
      // tiebreak.
      return 0;
    }
  }
}
