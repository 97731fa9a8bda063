/*
 * Shows a single price in gold or wildcards and colours it by whether the player's current balance
 * covers it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Pelsara.Mirage.Resources;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.UI.Windows
{
    public class SingleCostDisplayGUI : MonoBehaviour
    {
        [SerializeField] Image icon;
        [SerializeField] TextMeshProUGUI amountText;
        [SerializeField] Type currenctyType;

        enum Type { Gold, Wildcards}
        readonly ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();
        int playerAmount;
        int displayAmount;
        [SerializeField] Color insufficientFundsTextColor;
        [SerializeField] Color sufficientFundsTextColor;

        public void Show(int amount)
        {
            // A zero or negative price hides the whole display.
            gameObject.SetActive(amount > 0);
            // The balance is read once per Show call, so the colours do not follow later balance
            // changes.
            playerAmount = currenctyType == Type.Gold ? resourceService.Reference.GetAmount<Gold>() : resourceService.Reference.GetAmount<WildCard>();
            displayAmount = amount;
            // An equal balance counts as enough; a balance of 50 against a price of 80 gets the
            // insufficient colour and a half-transparent icon.
            amountText.color = playerAmount >= displayAmount ? sufficientFundsTextColor : insufficientFundsTextColor;
            icon.color = playerAmount >= displayAmount ? Color.white : new Color(1f, 1f, 1f, 0.5f);
            amountText.text = displayAmount.ToString();
        }
        
    }
}
