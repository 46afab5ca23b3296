// Stand-in for the Unibill billing plug-in (not Unibill's code): unpaid, every purchase fails unless a test records one.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UnibillState {
    SUCCESS
}

public class PurchasableItem {
    public string Id { get; private set; }
    public string name { get { return Id; } }

    internal PurchasableItem(string id) {
        Id = id;
    }
}

public class PurchaseEvent {
    public PurchasableItem PurchasedItem { get; private set; }
    public string Receipt { get; private set; }

    internal PurchaseEvent(PurchasableItem item, string receipt) {
        PurchasedItem = item;
        Receipt = receipt;
    }
}

/// <summary>
/// Answers come on a later frame, from a component on a hidden GameObject. Purchase counts are 0
/// until RecordPurchase (tests only) counts one; the next initiatePurchase of that id then
/// completes instead of failing.
/// </summary>
public static class Unibiller {
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
#pragma warning disable CS0067 // never raised: nobody cancels here
    public static event Action<PurchasableItem> onPurchaseCancelled;
#pragma warning restore CS0067
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

    static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
    static readonly Dictionary<string, int> toComplete = new Dictionary<string, int>();
    static Answerer answerer;

    /// <summary>Tests only: the store has one more purchase of productId.</summary>
    internal static void RecordPurchase(string productId) {
        counts[productId] = Count(counts, productId) + 1;
        toComplete[productId] = Count(toComplete, productId) + 1;
    }

    public static void Initialise() {
        Debug.Log("[Unibill] Initialise");
        Later(() => { if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
    }

    public static void initiatePurchase(string productId, string developerPayload) {
        Debug.Log("[Unibill] initiatePurchase " + productId);
        PurchasableItem item = new PurchasableItem(productId);
        if (Count(toComplete, productId) > 0) {
            toComplete[productId]--;
            Later(() => { if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "recorded by a test")); });
        } else {
            Later(() => { if (onPurchaseFailed != null) onPurchaseFailed(item); });
        }
    }

    public static void restoreTransactions() {
        Debug.Log("[Unibill] restoreTransactions");
        Later(() => { if (onTransactionsRestored != null) onTransactionsRestored(true); });
    }

    public static int GetPurchaseCount(string productId) {
        Debug.Log("[Unibill] GetPurchaseCount " + productId + " " + Count(counts, productId));
        return Count(counts, productId);
    }

    public static int GetPurchaseCount(PurchasableItem item) {
        return GetPurchaseCount(item.Id);
    }

    static int Count(Dictionary<string, int> d, string id) {
        int n;
        return d.TryGetValue(id, out n) ? n : 0;
    }

    static void Later(Action answer) {
        if (answerer == null) {
            answerer = new GameObject("Unibiller").AddComponent<Answerer>();
        }
        answerer.queue.Add(new KeyValuePair<int, Action>(Engine.frameCount, answer));
    }

    /// <summary>Runs each answer on the first frame after the one it was asked in.</summary>
    class Answerer : MonoBehaviour {
        internal readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        void Update() {
            List<KeyValuePair<int, Action>> due = queue.FindAll(a => a.Key < Engine.frameCount);
            queue.RemoveAll(a => a.Key < Engine.frameCount);
            foreach (KeyValuePair<int, Action> a in due) a.Value();
        }
    }
}
