/*
 * Abstract base for a purchasable product built from server config data. The constructor reads
 * expiry and availability, and Initialize must run afterwards to turn the config's packs,
 * resources and cards into rewards and fill the localized title and description. Localization
 * reruns on every language change and fills description placeholders from those rewards.
 * Subclasses supply Purchase.
 */
using DateTimeExtensions = System.DateTimeExtensions;
using System;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using System.Collections.Generic;
using Pelsara.Mirage.Rewards;
using Pelsara.Framework.Localization;
using UnityEngine.Purchasing;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using System.Collections;


namespace Pelsara.Mirage.IAP
{
    public abstract class Product : IProduct
    {
        public string ProductId { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public List<Pelsara.Mirage.Rewards.Reward> Rewards { get; private set; }

        public bool Limited { get; private set; }

        public DateTime Expiration { get; private set; }

        public ProductType ProductType { get; private set; }

        public ShopCategory Category { get; private set; }

        protected ProductConfigData data;
        ServiceReference<ILocalizationService> localization;
        List<CardReward> cardRewards;
        IEnumerable<ResourceReward> resourceRewards;
        List<PackReward> packRewards;

        public Product(string productId, ProductConfigData data)
        {
            this.data = data;
            this.ProductId = productId;
            // ttl is read as a Unix timestamp and becomes the absolute expiry time.
            this.Expiration = DateTimeExtensions.FromUnixTimestamp(data.ttl);
            // Any availability type other than Default marks the product as limited.
            this.Limited = !(data.at == AvailabilityType.Default);
        }

        public void Initialize()
        {
            Rewards = new List<Reward>();
            // Rewards are appended in a fixed order (packs, then resources, then cards), which
            // decides what Rewards[0] is when the title is formatted.
            packRewards = data.rewards.chests.Select(kvp => new PackReward(kvp.Key, new List<CardReward>(), kvp.Value, kvp.Value.cardsAmount)).ToList();
            Rewards.AddRange(packRewards.Cast<Reward>().ToList());
            // This stays a deferred LINQ query, so every enumeration, including each description
            // refresh, builds new ResourceReward objects from data.
            resourceRewards = data.rewards.resources.Select(kvp => new ResourceReward(kvp.Key, kvp.Value));
            Rewards.AddRange(resourceRewards.Cast<Reward>().ToList());
            cardRewards = new List<CardReward>();
            for (int i = 0; i < data.rewards.cards.Length; i++)
            {
                cardRewards.Add(new CardReward(data.rewards.cards[i]));
            }
            Rewards.AddRange(cardRewards.Cast<Reward>().ToList());
            // The rewards must already exist here because LocalizeText reads them; the handler
            // reruns it on each language change.
            localization.Reference.OnLanguageChangeEvent += LocalizeText;
            LocalizeText(localization.Reference);
            Category = data.category;
            ProductType = data.consumption;
        }

        void LocalizeText(ILocalizationService localization)
        {
            Title = localization.GetString("PRODUCT-" + ProductId.ToUpper());
            if (Rewards.Count > 0 && Title.Contains("{0}"))
            {
                // A title of 'Get {0} items' whose first reward has Amount 500 becomes 'Get 500
                // items', with the number formatted by the localization service.
                Title = string.Format(Title, localization.LocalizeNumber(Rewards[0].Amount));
            }
            Description = localization.GetString("PRODUCT-DESCRIPTION-" + ProductId.ToUpper());
            // Each pass replaces every occurrence of the first {token} with a count summed from
            // matching rewards, so the loop ends once no '{' is left.
            while (Description.Contains("{")) // find any replacements hidden away
            {
                int startIndex = Description.IndexOf('{');
                int endIndex = Description.IndexOf('}');
                // A missing '}' makes IndexOf return -1, and a '}' before the first '{' also gives
                // a negative length; either way the whole description becomes INVALID STR.
                if (endIndex - startIndex - 1 < 0)
                {
                    Description = "INVALID STR";
                    break;
                }
                string replacerString = Description.Substring(startIndex + 1, endIndex - startIndex - 1);
                int replacedNumber = 0;
                // Resource ids are lowercased before comparing, so tokens must be lowercase:
                // {gold} with resource rewards of 100 and 50 whose id lowercases to gold gives
                // 150.
                List<ResourceReward> resourceRewardList = resourceRewards.Where(a => a.Resource.Id.ToLower() == replacerString).ToList();
                for (int i = 0; i < resourceRewardList.Count; i++)
                {
                    replacedNumber += resourceRewardList[i].Amount;
                }
                // The cards token adds each pack's Amount plus one per card reward, so one pack of
                // Amount 5 and two cards give 7; any other token counts cards whose lowercased
                // rarity name equals it.
                for (int i = 0; i < packRewards.Count; i++)
                {
                    switch(replacerString)
                    {
                        case "cards":
                            replacedNumber += packRewards[i].Amount;
                            break;
                    }
                }
                for (int i = 0; i < cardRewards.Count; i++)
                {
                    switch(replacerString)
                    {
                        case "cards":
                            replacedNumber++;
                            break;
                        default:
                            if (replacerString == cardRewards[i].CardTemplate.Rarity.ToString().ToLower())
                            {
                                replacedNumber++;
                            }
                            break;
                    }
                }
                Description = Description.Replace(string.Format("{0}{1}{2}", "{", replacerString, "}"), replacedNumber.ToString());
            }
        }

        public void Update(IProduct product)
        {
            Expiration = product.Expiration;
        }

        public abstract Promises.IPromise Purchase();
    }
}
