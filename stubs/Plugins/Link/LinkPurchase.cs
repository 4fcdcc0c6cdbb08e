// Stand-in for the Link SDK's purchase module (billing library). This machine has no store that takes
// payment: the setting check answers once initialized, the age check needs a birth date registered on
// this device (through the age input dialog, shown by the age check while none is registered, whose
// answer is the LINK_BIRTH_DATE setting, yyyy-MM-dd)
// and an adult age, the store fetches no products, and every purchase ends unpaid (CANCELED).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class LinkPurchase
{
    public delegate void OnSettingAvailableResult(LinkErrorHandle.ResultCode result);
    public delegate void OnAgeAvailableResult(LinkErrorHandle.ResultCode result);
    public delegate void OnInputAgeResult(LinkErrorHandle.ResultCode result);
    public delegate void OnBirthDateResult(LinkErrorHandle.ResultCode result, string birthDate);
    public delegate void OnFetchResult(LinkErrorHandle.ResultCode result, List<ProductInfo> products);
    public delegate void OnBuyResult(string productId, string gameInfo, LinkErrorHandle.ResultCode result);
    public delegate void OnRestoreFinished(LinkErrorHandle.ResultCode result, string detail, string[] restoreSucceededPurchases, string[] restoreFailedPurchases);
    public delegate void OnConsumeResult(string productId, string result);

    public static void PurchaseInitialize()
    {
        PurchaseInitialize(string.Empty);
    }

    public static void PurchaseInitialize(string productDisplayName)
    {
        LinkSystem.Purchase.Initialize(productDisplayName);
    }

    public static void CheckSettingAvailable(OnSettingAvailableResult onResult)
    {
        LinkSystem.Purchase.CheckSettingAvailable(onResult);
    }

    public static void CheckAgeAvailable(OnAgeAvailableResult onResult)
    {
        LinkSystem.Purchase.CheckAgeAvailable(onResult);
    }

    public static void InputAge(OnInputAgeResult onResult)
    {
        LinkSystem.Purchase.InputAge(onResult);
    }

    public static void FetchProducts(IEnumerable<string> productIds, OnFetchResult onFetchResult)
    {
        LinkSystem.Purchase.FetchProducts(productIds, onFetchResult);
    }

    public static void BuyProduct(string productId, string gameInfo, OnBuyResult onBuyResult)
    {
        LinkSystem.Purchase.BuyProduct(productId, gameInfo, onBuyResult);
    }

    public static void RestoreProducts(OnRestoreFinished onRestoreFinished)
    {
        LinkSystem.Purchase.RestoreProducts(onRestoreFinished);
    }

    public static void ForceConsume(OnConsumeResult onConsumeResult)
    {
        LinkSystem.Purchase.ForceConsume(onConsumeResult);
    }
}

/// <summary>The purchase module of this machine behind LinkPurchaseWrapperBase.</summary>
internal class LinkStorePurchaseWrapper : LinkPurchaseWrapperBase
{
    private const string BirthDateKey = "LinkBirthDate";
    private const int AdultAge = 20;

    private bool initialized;

    public void Initialize(string productDisplayName)
    {
        initialized = true;
        LinkSystem.Log("PurchaseInitialize " + productDisplayName);
    }

    public void CheckSettingAvailable(LinkPurchase.OnSettingAvailableResult onResult)
    {
        onResult(initialized ? LinkErrorHandle.ResultCode.AVAILABLE : LinkErrorHandle.ResultCode.UNAVAILABLE_CLIENT_SETTING);
    }

    /// <summary>No birth date: the age input dialog asks for it, else not registered; under 20: a child, and
    /// no parent's consent can be given here.</summary>
    public void CheckAgeAvailable(LinkPurchase.OnAgeAvailableResult onResult)
    {
        DateTime birthDate;
        if (!TryGetBirthDate(out birthDate))
        {
            InputAge(result => { });
        }
        if (!TryGetBirthDate(out birthDate))
        {
            onResult(LinkErrorHandle.ResultCode.ERROR_BIRTHDATE_NOT_REGISTERED);
            return;
        }
        DateTime today = DateTime.Today;
        int age = today.Year - birthDate.Year - (today < birthDate.AddYears(today.Year - birthDate.Year) ? 1 : 0);
        onResult(age >= AdultAge ? LinkErrorHandle.ResultCode.AVAILABLE : LinkErrorHandle.ResultCode.UNAVAILABLE_CHILD_WITHOUT_PARENT);
    }

    public void InputAge(LinkPurchase.OnInputAgeResult onResult)
    {
        DateTime birthDate;
        string input = Environment.GetEnvironmentVariable("LINK_BIRTH_DATE");
        if (!DateTime.TryParseExact(input, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate) || birthDate > DateTime.Today)
        {
            onResult(LinkErrorHandle.ResultCode.CANCELED);
            return;
        }
        PlayerPrefs.SetString(BirthDateKey, birthDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        onResult(LinkErrorHandle.ResultCode.REGISTERED);
    }

    public void RequestBirthDate(LinkPurchase.OnBirthDateResult onResult)
    {
        DateTime birthDate;
        if (TryGetBirthDate(out birthDate))
        {
            onResult(LinkErrorHandle.ResultCode.SUCCESS, birthDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }
        else
        {
            onResult(LinkErrorHandle.ResultCode.ERROR_BIRTHDATE_NOT_REGISTERED, null);
        }
    }

    /// <summary>The store of this machine sells nothing.</summary>
    public void FetchProducts(IEnumerable<string> productIds, LinkPurchase.OnFetchResult onFetchResult)
    {
        LinkSystem.Log("FetchProducts " + string.Join(",", productIds) + ": no store");
        onFetchResult(LinkErrorHandle.ResultCode.ERROR_FETCH_ITEM_FAILED, new List<ProductInfo>());
    }

    /// <summary>No payment is taken on this machine: the purchase ends unpaid.</summary>
    public void BuyProduct(string productId, string gameInfo, LinkPurchase.OnBuyResult onBuyResult)
    {
        UnityEngine.Debug.Log("[Link] BuyProduct " + productId + ": unpaid");
        onBuyResult(productId, gameInfo, initialized ? LinkErrorHandle.ResultCode.CANCELED : LinkErrorHandle.ResultCode.UNAVAILABLE_CLIENT_SETTING);
    }

    /// <summary>No purchase was ever paid here, so none waits to be restored.</summary>
    public void RestoreProducts(LinkPurchase.OnRestoreFinished onRestoreFinished)
    {
        onRestoreFinished(LinkErrorHandle.ResultCode.ERROR_NO_NEED_TO_RESTORE, "no purchase to restore", new string[0], new string[0]);
    }

    public void ForceConsume(LinkPurchase.OnConsumeResult onConsumeResult)
    {
        onConsumeResult(null, LinkErrorHandle.ResultCode.ERROR_NOT_FOUND.ToString());
    }

    private static bool TryGetBirthDate(out DateTime birthDate)
    {
        return DateTime.TryParseExact(PlayerPrefs.GetString(BirthDateKey, string.Empty), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate);
    }
}
