/*
 * Defines the base shop page and the tab widget for it. The page reloads its category's products
 * on each display. The tab shows the page's localized title, icon and new-items badge, and tweens
 * between active and inactive looks.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Shop
{
	public abstract class ShopCategoryPage : Page
	{
		[SerializeField]
		private Sprite barIcon;

		public Sprite BarIcon
		{
			get { return barIcon; }
		}

		public string Title
		{
			// The enum name also serves as the localization suffix the tab builds, so Main gives
			// the key "shop-page-main".
			get { return Category.ToString(); }
		}

		protected List<IProduct> Products { get; private set; }

		private readonly ServiceReference<IShopService> shopService = new ServiceReference<IShopService>();

		protected abstract ShopCategory Category { get; }

		public virtual bool HasNewItems()
		{
			return false;
		}

		protected override void OnDisplay()
		{
			// Rebuilds the list from all service products on every display, so subclasses see
			// current data after calling the base.
			Products = shopService.Reference.GetAllProducts().Where(product => product.Category == Category).ToList();
		}

		protected abstract override void OnShow();
		protected abstract override void OnHide();
	}

	public class ShopCategoryPageTab : DataVisualizer<ShopCategoryPage>, IOnWindowShow
	{
		public event System.Action OnClick;

		[SerializeField]
		private TMPro.TextMeshProUGUI text;
		[SerializeField]
		private UnityEngine.UI.Image iconImage;
		[SerializeField]
		private UnityEngine.UI.Button button;
		[SerializeField]
		private GameObject notification;
		[SerializeField]
		private float activeY;
		[SerializeField]
		private float inactiveY;
		[SerializeField]
		private Color activeTabColor = Color.white;
		[SerializeField]
		private Color inactiveTabColor = Color.white;

		private readonly ServiceReference<Framework.Localization.ILocalizationService> localization =
			new ServiceReference<Framework.Localization.ILocalizationService>();
		
		private DG.Tweening.Sequence sequence;

		private void Awake()
		{
			button.onClick.AddListener(() =>
			{
				// Forwards button clicks to OnClick subscribers; with none attached the click does
				// nothing.
				if (OnClick != null)
				{
					OnClick();
				}
			});
		}

		public void OnWindowShow()
		{
			// Makes the label fully transparent so the fade in OnDisplay starts from invisible.
			Color c = text.color;
			c.a = 0;
			text.color = c;	
		}

		protected override void OnDisplay()
		{
			// Stops the previous tween so two sequences never animate the same tab at once.
			if(sequence != null)
				sequence.Kill();
			notification.gameObject.SetActive(Item.HasNewItems());
			text.text = localization.Reference.GetString("shop-page-" + Item.Title.ToLower());
			iconImage.sprite = Item.BarIcon;
			iconImage.SetNativeSize();
			iconImage.color = Item.Active ? activeTabColor : inactiveTabColor;
			sequence = DG.Tweening.DOTween.Sequence();

			// Over 0.2 s the icon tints and moves to activeY or inactiveY, and the label fades to
			// 1 when active or to 0 when inactive.
			sequence.Append(iconImage.DOColor(Item.Active ? activeTabColor : inactiveTabColor, 0.2f));
			sequence.Join(iconImage.transform.DOLocalMoveY(Item.Active ? activeY : inactiveY, 0.2f));
			sequence.Join(text.DOFade(Item.Active ? 1 : 0, 0.2f));
		}

		protected override void OnReset()
		{
			// Drops every OnClick handler attached before the reset; the button listener added in
			// Awake stays and then finds no handlers.
			OnClick = null;
		}
	}
}
