/*
 * Serializable record for one store product tier, keyed by its bundle string, holding purchase
 * state and store-reported text. Only bundle and isBoughtOrActive are serialized; the other fields
 * are NonSerialized and must be refilled at runtime. CopyTo and CopyDataFrom merge one record into
 * another in opposite directions under the same options.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.IAP
{
	[Serializable]
	public class IAPBaseProduct
	{
		public string bundle = string.Empty;

		/// <summary>
		/// The only field besides bundle that Unity serializes; it is hidden from the inspector.
		/// </summary>
		[HideInInspector]
		public bool isBoughtOrActive;

		[HideInInspector, NonSerialized]
		public string priceString = string.Empty;

		[HideInInspector, NonSerialized]
		public string description = string.Empty;

		[HideInInspector, NonSerialized]
		public string title = string.Empty;

		[HideInInspector, NonSerialized]
		public string autoRenewing;

		[HideInInspector, NonSerialized]
		public string orderId;

		[HideInInspector, NonSerialized]
		public string purchaseTime;

		[HideInInspector, NonSerialized]
		public string transactionID;

		/// <summary>
		/// A null or empty bundle becomes "dummy", so bundle is never empty after this constructor.
		/// </summary>
		public IAPBaseProduct(string bundle = "dummy")
		{
			this.bundle = ((!string.IsNullOrEmpty(bundle)) ? bundle : "dummy");
		}

		/// <summary>
		/// Field-by-field copy; the strings are shared references, which is harmless because
		/// strings are immutable.
		/// </summary>
		public IAPBaseProduct(IAPBaseProduct source)
		{
			this.bundle = source.bundle;
			this.isBoughtOrActive = source.isBoughtOrActive;
			this.priceString = source.priceString;
			this.description = source.description;
			this.title = source.title;
			this.autoRenewing = source.autoRenewing;
			this.orderId = source.orderId;
			this.purchaseTime = source.purchaseTime;
			this.transactionID = source.transactionID;
		}

		/// <summary>
		/// Resets purchase state and all runtime text to empty, but keeps bundle.
		/// </summary>
		public void CleanData()
		{
			this.isBoughtOrActive = false;
			this.priceString = string.Empty;
			this.description = string.Empty;
			this.title = string.Empty;
			this.autoRenewing = string.Empty;
			this.orderId = string.Empty;
			this.purchaseTime = string.Empty;
			this.transactionID = string.Empty;
		}

		/// <summary>
		/// With checkBundle, a different bundle (ordinal, case-sensitive) returns false and copies
		/// nothing. replayceBundle also copies the bundle. isBoughtOrActive is overwritten when
		/// overrideIsBought is set, otherwise OR-merged, so a destination that is true stays true
		/// even when the source is false. All text fields are copied whenever the bundle check
		/// passes.
		/// </summary>
		public bool CopyTo(IAPBaseProduct destination, bool checkBundle = true, bool replayceBundle = false, bool overrideIsBought = false)
		{
			if (checkBundle && string.CompareOrdinal(this.bundle, destination.bundle) != 0)
			{
				return false;
			}
			if (replayceBundle)
			{
				destination.bundle = this.bundle;
			}
			if (overrideIsBought)
			{
				destination.isBoughtOrActive = this.isBoughtOrActive;
			}
			else
			{
				destination.isBoughtOrActive |= this.isBoughtOrActive;
			}
			destination.priceString = this.priceString;
			destination.description = this.description;
			destination.title = this.title;
			destination.autoRenewing = this.autoRenewing;
			destination.orderId = this.orderId;
			destination.purchaseTime = this.purchaseTime;
			destination.transactionID = this.transactionID;
			return true;
		}

		/// <summary>
		/// Mirror of CopyTo with this object as the destination, following the same rules.
		/// </summary>
		public bool CopyDataFrom(IAPBaseProduct source, bool checkBundle = true, bool replayceBundle = false, bool overrideIsBought = false)
		{
			if (checkBundle && string.CompareOrdinal(source.bundle, this.bundle) != 0)
			{
				return false;
			}
			if (replayceBundle)
			{
				this.bundle = source.bundle;
			}
			if (overrideIsBought)
			{
				this.isBoughtOrActive = source.isBoughtOrActive;
			}
			else
			{
				this.isBoughtOrActive |= source.isBoughtOrActive;
			}
			this.priceString = source.priceString;
			this.description = source.description;
			this.title = source.title;
			this.autoRenewing = source.autoRenewing;
			this.orderId = source.orderId;
			this.purchaseTime = source.purchaseTime;
			this.transactionID = source.transactionID;
			return true;
		}

		/// <summary>
		/// Writes one "name:value;" line per field, for logging.
		/// </summary>
		public override string ToString()
		{
			string text = string.Empty;
			text = text + "bundle: " + this.bundle + ";\n";
			string str = text;
			text = str + "isBoughtOrActive:" + this.isBoughtOrActive + ";\n";
			text = text + "priceString:" + this.priceString + ";\n";
			text = text + "description:" + this.description + ";\n";
			text = text + "title:" + this.title + ";\n";
			text = text + "autoRenewing:" + this.autoRenewing + ";\n";
			text = text + "orderId:" + this.orderId + ";\n";
			text = text + "purchaseTime:" + this.purchaseTime + ";\n";
			return text + "transactionID:" + this.transactionID + ";\n";
		}
	}
}
