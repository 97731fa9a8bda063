/*
 * Holds one store product's serialized data: separate iOS and Android product ids plus title,
 * price, description, currency code and product type. Title, price, description, currency and type
 * can be overwritten at runtime, while the two ids have no setters and come only from serialized
 * data.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Purchasing;
using Promises;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.IAP
{
	[System.Serializable]
	public class ProductInfo
	{
        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the field name productId into
        /// this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("productId")]
		string iosProductId;

		[SerializeField]
		string androidProductId;

		[SerializeField]
		string title;

		[SerializeField]
		string price;

		[SerializeField]
		string description;

		[SerializeField]
		string currencyCode;

		[SerializeField]
		ProductType type;

        [NonSerialized]
        ServiceReference<StoreService> storeService;

        public string ProductId
		{
			get { return iosProductId; }
		}

		public string AndroidProductId
		{
			get { return androidProductId; }
		}

        public string Title
		{
			get { return title; }
            set { title = value; }
		}

		public string Price
		{
			get { return price; }
			set { price = value; }
		}

        /// <summary>
        /// Joins the two with one space, e.g. currency USD and price 0.99 give USD 0.99; an empty
        /// currency leaves a leading space.
        /// </summary>
        public string PriceString
        {
            get { return CurrencyCode + " " + Price; }
        }

		public string Description
		{
			get { return description; }
            set { description = value; }
		}

		public string CurrencyCode
		{
			get { return currencyCode; }
			set { currencyCode = value; }
		}

		public ProductType Type
		{
			get { return type; }
			set { type = value; }
		}

		public IPromise<ProductTransaction> Purchase()
		{
			return Promise<ProductTransaction>.Rejected(new NotSupportedException());
		}

	}
}
