/*
 * Exposes a store product's server fields, read through short keys on every access rather than
 * cached. Visibility comes from an optional start and end time window plus a per-user check. Price
 * is picked by the user's country, with a "default" entry as fallback. Cost text prefers soft
 * cash, then hard cash, then country price. Sprites come from an asset bundle path chosen by
 * product type. The static lists filter all registered products by type and visibility.
 * AddNewInstanceToModel registers a product only when its platform key matches the running
 * platform or is "n".
 */
using Net;
using System;
using System.Collections.Generic;
using IxvoDex.Commons;
using UnityEngine;


public class Product : AbstractGameData
{
    public Product(ObjectVar objectVar) : base (objectVar)
    {
    }

	/// <summary>
	/// This key in the country price map is used when the user's country has no entry of its own.
	/// </summary>
	public const string DEFAULT_PRICE = "default";

    public static string ASSET_BUNDLE_PATH = "Store";
    public static string ASSET_BUNDLE_GACHA_PATH = "Gacha";
	public static string ASSET_BUNDLE_ITEMS_PATH = "Items";
	public static string ASSET_BUNDLE_REALMONEY_PATH = "Realmoney";

    public int HardCashCost
    {
        get
        {
            return getIntegerNullIsZero("hcc");
        }
    }

    public string Name
    {
        get
        {
            return ModelLocator.instance.localizationManager.GetText("Product_" + this.Id);
        }
    }

    public int SoftCashCost
    {
        get
        {
            return getIntegerNullIsZero("scc");
        }
    }

    public int Discount
    {
        get
        {
            return getIntegerNullIsZero("dis");
        }
	}

	private long StartTimestamp
	{
		get
		{
			return getNotNullLong("sts");
		}
	}

	public long EndTimestamp
	{
		get
		{
			return getNotNullLong("ets");
		}
	}

	public bool IsTimeLimited
    {
        get
        {
            // Only a positive end time makes a product time-limited, and the start time is looked
            // at only in that case.
            return this.EndTimestamp > 0;
        }
    }

    public bool ShouldShowProduct
    {
        get
        {
            if (this.IsTimeLimited == true)
            {
				var serverStartTime = Commons.TimeUtils.TimeSpanForServerMillisTime(this.StartTimestamp);
				var serverEndTime = Commons.TimeUtils.TimeSpanForServerMillisTime(this.EndTimestamp);
				// A time-limited product is hidden when the start span is positive or the end span
				// is negative, as returned by TimeSpanForServerMillisTime; otherwise it goes on to
				// the per-user check.
				if (serverStartTime.TotalMilliseconds > 0 || serverEndTime.TotalMilliseconds < 0)
                {
                    return false;
                }
            }

            return ModelLocator.instance.UserInfo.CanShowProductForUser(this);
        }
    }

    public int MaxDailyUserPurchases
    {
        get
        {
            return this.getIntegerNullIsZero("mduP");
        }
    }

    public int MaxTotalUserPurchases
    {
        get
        {
            return this.getIntegerNullIsZero("mtuP");
        }
    }

    public CountryPrice CountryPrice
    {
        get
        {
			var userCountry = ModelLocator.instance.UserInfo.Country;
			var countryCodeToChoose = DEFAULT_PRICE;
			var countryPrices = CountryPrices;

			// For example, a user country of "ES" is used only if it is a key in the map. A null,
			// blank or missing country uses "default". ContainsKey receives the untrimmed value,
			// and the result is null if neither key exists.
			if (userCountry != null &&
				userCountry.Trim().Length > 0 &&
				countryPrices.ContainsKey(userCountry))
			{
				countryCodeToChoose = userCountry;
			}

			CountryPrice countryPrice = null;
			countryPrices.TryGetValue(countryCodeToChoose, out countryPrice);
			return countryPrice;
        }
    }

    private Dictionary<string, CountryPrice> CountryPrices
    {
        get
        {
            // The map is parsed fresh on every access. For example, "1.99|US|USD*1.79|default|EUR"
            // gives entries keyed US and default. An entry with fewer than three parts throws
            // IndexOutOfRangeException, and a repeated country throws ArgumentException from Add.
            var countryPrices = new Dictionary<string, CountryPrice>();
            var countryPricesStr = getString("rwpc");

			if (countryPricesStr == null ||
				countryPricesStr.Trim().Length == 0)
			{
				return countryPrices;
			}

            var countriesPrice = countryPricesStr.Split('*');

            foreach (var countryPriceStr in countriesPrice)
            {
                var splittedCoutryPrice = countryPriceStr.Split('|');
                var cp = new CountryPrice();
                cp.Price = splittedCoutryPrice[0];
                cp.Country = splittedCoutryPrice[1];
                cp.Currency = splittedCoutryPrice[2];

                countryPrices.Add(cp.Country, cp);
            }

            return countryPrices;
        }
    }

    public string Type
    {
        get
        {
            return this.getString("pt");
        }
    }

    public bool IsPotion
    {
        get
        {
            return "Potion".Equals(this.Type);
        }
    }

    public bool IsSummon
    {
        get
        {
            return "Summon".Equals(this.Type);
        }
    }

    public bool IsCrowns
    {
        get
        {
            return "Crowns".Equals(this.Type);
        }
    }

    string Platform
    {
        get
        {
            return this.getString("plf");
        }
    }

    public static List<Product> SummonArticles
    {
        get
        {
            var summonArticles = ModelLocator.instance.Products.GetAll().Filter(
                delegate (Product product)
                {
                    return (product.ShouldShowProduct && product.IsSummon);
                }
             );

            return summonArticles;
        }
    }

    public static List<Product> PotionArticles
    {
        get
        {
            var potionArticles = ModelLocator.instance.Products.GetAll().Filter(
                delegate (Product product)
                {
                    return product.ShouldShowProduct && product.IsPotion;
                }
             );
            return potionArticles;
        }
    }

    public static List<Product> CrownArticles
    {
        get
        {
            var crownArticles = ModelLocator.instance.Products.GetAll().Filter(
                delegate (Product product)
                {
                    return product.ShouldShowProduct && product.IsCrowns;
                }
             );
            return crownArticles;
        }
    }

    public string GenericCost
    {
        get
        {
            // Soft cash wins whenever it is above zero, even if a hard cost is also set. When both
            // are zero, this throws NullReferenceException if no country price matched.
            if (this.SoftCashCost > 0)
            {
                return this.SoftCashCost.ToString();
            }
            else if (this.HardCashCost > 0)
            {
                return this.HardCashCost.ToString();
            }
            else
            {
                return this.CountryPrice.Currency + " " + this.CountryPrice.Price;
            }
        }
    }

    public string InfoText
    {
        get
        {
            return ModelLocator.instance.localizationManager.GetText("ProductInfo", this.Id);
        }
    }

    public string ConfirmPurchaseText
    {
        get
        {
            return ModelLocator.instance.localizationManager.GetText("ProductConfirmPurchase", this.Type);
        }
    }

    public override void AddNewInstanceToModel()
    {
        string platform = Platform;
        // Android and the Windows editor match Device.ANDROID.Id, the iPhone player and the OSX
        // editor match Device.IOS.Id, and "n" matches any platform. A product that does not match
        // is never added to the model.
        if (platform == "n" ||
            ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) && platform == Device.ANDROID.Id) ||
            ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor) && platform == Device.IOS.Id))
        {
            ModelLocator.instance.Products.Add(this);
        }
    }

    /// <summary>
    /// Null means affordable. Soft cost is checked first, so a product short of both currencies
    /// reports NoCoins, and a zero cost skips its check.
    /// </summary>
    public PurchaseErrorType CanBeBought()
    {
		UserInfo userInfo = ModelLocator.instance.UserInfo;
        if (SoftCashCost > 0)
        {
            if (SoftCashCost > userInfo.SoftCurrency)
            {
                return PurchaseErrorType.NoCoins;
            }
        }
        if (HardCashCost > 0)
        {
            if (HardCashCost > userInfo.HardCurrency)
            {
                return PurchaseErrorType.NoCrowns;
            }
        }
        return null;
    }

    public void SetStoreSpriteTo(GameObject spriteGameObject)
    {
		SetSpriteTo(this.Id + "Store", spriteGameObject);
    }

    public void SetIconSpriteTo(GameObject spriteGameObject)
    {
		SetSpriteTo(this.Id + "Icon", spriteGameObject);
    }

    public void SetStoreBottomSpriteTo(GameObject spriteGameObject)
    {
		SetSpriteTo(this.Id, spriteGameObject);
    }

    public void SetStoreTopSpriteTo(GameObject spriteGameObject)
    {
		SetSpriteTo(this.Id + "Top", spriteGameObject);
	}

	private void SetSpriteTo(String spriteName, GameObject spriteGameObject)
	{
		// The Store, Icon and Top suffixes, or none, pick the sprite name, and "_a" is passed
		// along unchanged.
		ModelLocator.instance.ChangePicture(spriteGameObject, spriteName, GetAssetBundlePath(), "_a");
	}

	private String GetAssetBundlePath()
	{
		string prefix;

		// For example, a Summon product gives "Store/Gacha". Any other type throws, so every
		// sprite setter throws for such products.
		switch (Type) {
		case "Summon":
			prefix = ASSET_BUNDLE_GACHA_PATH;
				break;
		case "Crowns":
			prefix = ASSET_BUNDLE_REALMONEY_PATH;
				break;
		case "Potion":
			prefix = ASSET_BUNDLE_ITEMS_PATH;
				break;
		default:
			throw new Exception ("Unknown product type");
		}

		return ASSET_BUNDLE_PATH + "/" + prefix;
	}
}
