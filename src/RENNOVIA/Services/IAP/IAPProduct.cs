/*
 * Named store product made of one or more tiers (tires), each an IAPBaseProduct with its own
 * bundle; one tier is current and supplies priceString, description and bundle. UpdateCountryCode
 * picks the current tier from RemoteSettings, and Copy merges store data into the matching tier.
 * isBought is true when the product is free or any tier is bought. Every constructor leaves
 * exactly one tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.IAP
{
	[Serializable]
	public class IAPProduct
	{
		public string productName;

		public IAPProductType _productType;

		public bool CanUnlockAll;

		public bool Free;

		public List<IAPBaseProduct> tires;

		private IAPBaseProduct _currentTire;

		private MageAppCountryCode _countryCode;

		public IAPBaseProduct currentTire
		{
			get
			{
				// Lazily defaults to the first tier until UpdateCurrentTire picks another.
				if (this._currentTire == null && this.tires != null)
				{
					this._currentTire = this.tires[0];
				}
				return this._currentTire;
			}
		}

		public bool isFree
		{
			get
			{
				return this.Free;
			}
		}

		public string priceString
		{
			get
			{
				return this.currentTire.priceString;
			}
		}

		public string description
		{
			get
			{
				return this.currentTire.description;
			}
		}

		public string bundle
		{
			get
			{
				return this.currentTire.bundle;
			}
		}

		public IAPProductType productType
		{
			get
			{
				return this._productType;
			}
		}

		public bool isBought
		{
			get
			{
				if (this.isFree)
				{
					return true;
				}
				bool flag = false;
				foreach (IAPBaseProduct current in this.tires)
				{
					flag |= current.isBoughtOrActive;
				}
				return flag;
			}
		}

		/// <summary>
		/// True when SysUtilsProxy.screenSize is at least 6.8.
		/// </summary>
		private bool isTabletSize
		{
			get
			{
				return SysUtilsProxy.screenSize >= 6.8f;
			}
		}

		/// <summary>
		/// Leaves productName null and creates a single "dummy" tier.
		/// </summary>
		public IAPProduct()
		{
			this.tires = new List<IAPBaseProduct>(1)
			{
				new IAPBaseProduct("dummy")
			};
		}

		/// <summary>
		/// Copies baseProduct into a new tier instead of keeping the passed instance.
		/// </summary>
		public IAPProduct(string name, IAPProductType productType, IAPBaseProduct baseProduct)
		{
			this.productName = name;
			this._productType = productType;
			this.tires = new List<IAPBaseProduct>(1)
			{
				new IAPBaseProduct(baseProduct)
			};
		}

		public IAPProduct(string name, IAPProductType productType, string bundle)
		{
			this.productName = name;
			this._productType = productType;
			this.tires = new List<IAPBaseProduct>(1)
			{
				new IAPBaseProduct(bundle)
			};
		}

		private bool UpdateCurrentTire(string newBundle)
		{
			// Exact ordinal, case-sensitive bundle match. Returns false only when no tier matches,
			// so the caller tries its next key; a match that is already current stays current.
			IAPBaseProduct iAPBaseProduct = this.tires.Find((IAPBaseProduct obj) => 0 == string.CompareOrdinal(newBundle, obj.bundle));
			if (iAPBaseProduct != null)
			{
				this._currentTire = iAPBaseProduct;
				return true;
			}
			return false;
		}

		public bool UpdateCountryCode(MageAppCountryCode countryCode)
		{
			this._countryCode = countryCode;
			// With a single tier there is nothing to choose, so RemoteSettings is not read and
			// false is returned; the country code is still stored.
			if (this.tires.Count == 1)
			{
				return false;
			}
			MageAppStore appStore = PrjSettings.instance.activePlatformSettings.appStore;
			string text = string.Empty;
			string text2 = string.Empty;
			text = string.Empty;
			// The country-specific key, shaped <appStore>_iap_<productName>_<country>, is tried
			// first; its value must name an existing tier's bundle, otherwise the plain key below
			// is tried.
			text2 = appStore.ToString() + "_iap_" + this.productName + "_" + this._countryCode.ConvertToString();
			if (RemoteSettings.HasKey(text2))
			{
				text = RemoteSettings.GetString(text2, string.Empty);
				if (!string.IsNullOrEmpty(text) && this.UpdateCurrentTire(text))
				{
					return true;
				}
			}
			text = string.Empty;
			// Fallback key without the country; if neither key names a tier, false is returned and
			// the current tier is left unchanged.
			text2 = appStore.ToString() + "_iap_" + this.productName;
			if (RemoteSettings.HasKey(text2))
			{
				text = RemoteSettings.GetString(text2, string.Empty);
				if (!string.IsNullOrEmpty(text) && this.UpdateCurrentTire(text))
				{
					return true;
				}
			}
			return false;
		}

		public List<string> GetAllBundles()
		{
			List<string> list = new List<string>(this.tires.Count);
			foreach (IAPBaseProduct current in this.tires)
			{
				list.Add(current.bundle);
			}
			return list;
		}

		public void CleanData()
		{
			foreach (IAPBaseProduct current in this.tires)
			{
				current.CleanData();
			}
		}

		/// <summary>
		/// Finds the tier with the source's exact bundle; returns false for a null source, an empty
		/// bundle or no match.
		/// </summary>
		public bool Copy(IAPBaseProduct sourse)
		{
			if (sourse == null || string.IsNullOrEmpty(sourse.bundle))
			{
				return false;
			}
			IAPBaseProduct iAPBaseProduct = this.tires.Find((IAPBaseProduct obj) => 0 == string.CompareOrdinal(obj.bundle, sourse.bundle));
			if (iAPBaseProduct != null)
			{
				// Consumables overwrite isBoughtOrActive so a consumed purchase can go back to
				// false; other types OR-merge so a bought tier stays bought.
				if (this._productType == IAPProductType.Consumable)
				{
					sourse.CopyTo(iAPBaseProduct, false, false, true);
				}
				else
				{
					sourse.CopyTo(iAPBaseProduct, false, false, false);
				}
				return true;
			}
			return false;
		}

		public bool ContainBundle(string bundle)
		{
			return this.tires.FindIndex((IAPBaseProduct obj) => 0 == string.CompareOrdinal(obj.bundle, bundle)) >= 0;
		}

		public IAPBaseProduct GetBaseProduct(string bundle)
		{
			return this.tires.Find((IAPBaseProduct obj) => 0 == string.CompareOrdinal(obj.bundle, bundle));
		}

		/// <summary>
		/// Marks the matching tier as bought; returns false for an empty bundle or no match.
		/// </summary>
		public bool SetBundleAsBought(string bundle)
		{
			if (!string.IsNullOrEmpty(bundle))
			{
				IAPBaseProduct iAPBaseProduct = this.tires.Find((IAPBaseProduct obj) => 0 == string.CompareOrdinal(obj.bundle, bundle));
				if (iAPBaseProduct != null)
				{
					iAPBaseProduct.isBoughtOrActive = true;
					return true;
				}
			}
			return false;
		}
	}
}
