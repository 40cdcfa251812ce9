// Stand-in for the mobile plug-in's (Ultimate Mobile) in-app billing: the store answers unpaid. Purchasing is
// available only after Init(); nothing is restored; only a test may mark a product bought, and then it is paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction = delegate { };

    private readonly HashSet<string> _purchased = new HashSet<string>();

    public bool IsPurchasingAvailable { get; private set; }

    public void Init()
    {
        IsPurchasingAvailable = true;
        Debug.Log("[Store] connected");
    }

    public bool IsProductPurchased(string id) => _purchased.Contains(id);

    /// <summary>Unpaid, unless a test marked the product bought.</summary>
    public void Purchase(string id)
    {
        Debug.Log("[Store] purchase " + id + (IsProductPurchased(id) ? ": paid" : ": not paid"));
        OnPurchaseFlowFinishedAction(new UM_PurchaseResult { isSuccess = IsProductPurchased(id) });
    }

    public void RestorePurchases() => Debug.Log("[Store] restore purchases: nothing to restore");

    /// <summary>Stand-in only: ONLY tests may call this, to mark a product as bought.</summary>
    public void MarkPurchasedForTest(string id) => _purchased.Add(id);
}

public class UM_PurchaseResult
{
    public bool isSuccess;
}
