/*
 * Wraps the Unibill billing library in one scene component, reached through the static Instance.
 * Start publishes the instance, subscribes to Unibill's ready, restore, cancel, fail and purchase
 * events, and then initialises the library. OnDestroy removes the same handlers. Buy and Restore
 * store one caller callback and start the store operation. Whichever completion event arrives next
 * reports Succeeded or Failed through that callback and clears it, so only one transaction is
 * pending at a time.
 */
using System;
using UnityEngine;

public class IAP : MonoBehaviour {
    public string[] products;
    protected bool disabled;
    /// <summary>
    /// The single pending-transaction slot: non-null means a Buy or Restore is awaiting its
    /// outcome. An event that arrives while it is null, such as a purchase the store reports on its
    /// own, is only logged.
    /// </summary>
    protected Action<eTransactionResult> callback;
    public bool Disabled {
        get { return disabled; }
    }
    public enum eTransactionResult {
        Succeeded,
        Failed,
        NumTransactionResult
    }
    private static IAP m_instance = null;
    public static IAP Instance {
        get { return m_instance; }
    }

    void Start() {
        m_instance = this;
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.Initialise();
    }

    /// <summary>
    /// The events are static on Unibiller, so without removal they would keep calling into this
    /// destroyed component.
    /// </summary>
    void OnDestroy() {
        Unibiller.onBillerReady -= onBillerReady;
        Unibiller.onTransactionsRestored -= onTransactionsRestored;
        Unibiller.onPurchaseCancelled -= onCancelled;
        Unibiller.onPurchaseFailed -= onFailed;
        Unibiller.onPurchaseCompleteEvent -= onPurchased;
    }

    void onBillerReady(UnibillState state) {
        Debug.Log("onBillerReady:" + state);
        disabled = false;
    }

    void onTransactionsRestored(bool success) {
        Debug.Log("Transactions restored.");
        if (callback != null) {
            callback(eTransactionResult.Succeeded);
            callback = null;
        }
    }

    void onPurchased(PurchaseEvent e) {
        Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log("Receipt: " + e.Receipt);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
        if (callback != null) {
            callback(eTransactionResult.Succeeded);
            callback = null;
        }
    }

    void onCancelled(PurchasableItem item) {
        Debug.Log("Purchase cancelled: " + item.Id);
        if (callback != null) {
            callback(eTransactionResult.Failed);
            callback = null;
        }
    }

    void onFailed(PurchasableItem item) {
        Debug.Log("Purchase failed: " + item.Id);
        if (callback != null) {
            callback(eTransactionResult.Failed);
            callback = null;
        }
    }

    public void Buy(string productID, Action<eTransactionResult> cb) {
        // When disabled or busy, the request is dropped and cb is never invoked, so callers must
        // not wait on it. A null cb leaves the slot empty, so a later Buy is not blocked.
        if (disabled) {
            ConsoleLog.Log("IAP Disabled");
            return;
        }

        if (callback != null) {
            ConsoleLog.Log("Already trying to buy a product");
            return;
        }
        callback = cb;
        ConsoleLog.Log("Trying to buy " + productID);
        Unibiller.initiatePurchase(productID, string.Empty);
    }
    public void Restore(Action<eTransactionResult> cb) {
        if (disabled) {
            ConsoleLog.Log("IAP Disabled");
            return;
        }
        if (callback != null) {
            ConsoleLog.Log("Already trying to buy a product");
            return;
        }
        callback = cb;
        ConsoleLog.Log("Trying to Restore transactions");
        Unibiller.restoreTransactions();
    }
}
