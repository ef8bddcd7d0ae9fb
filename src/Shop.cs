/*
 * Sells items keyed by string id, in two ways. Ids in the iap table go to the store through
 * IAPController, and the caller's callback is parked in callbackCache. When the IAPController
 * reports back through PurchaseCompleted, the product's rewards are granted on success and the
 * callback runs. Any other id is bought at once with in-game money priced from itemPriceMap, then
 * either run through its non_inventory action or added to the player's inventory. The single
 * static instance is the purchase processor that receives store results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Shop: IPurchaseProcessor
{
    /// <summary>
    /// Created with the class, so instance is never null and callbackCache is shared by all calls.
    /// </summary>
    private static Shop _instance = new Shop();
    public static Shop instance { get { return _instance; } }

    private class IAPDetails : IiapID {
        private String _id;
        private String _iap_id_android;
        private String _iap_id_ios;
        public Reward[] rewards;

        public String id { get { return _id; } }
        /// <summary>
        /// iap_id yields the Android id, the same value as iap_id_android.
        /// </summary>
        public String iap_id { get { return _iap_id_android; } }
        public String iap_id_android { get { return _iap_id_android; } }
        public String iap_id_ios { get { return _iap_id_ios; } }

        public IAPDetails(string id, string android_id, string ios_id,
                          params Reward[] rewards) {
            _id = id;
            this.rewards = rewards;
            _iap_id_android = android_id;
            _iap_id_ios = ios_id;
        }
    }

    /// <summary>
    /// Holds at most one pending callback per product id; a second purchase of the same id before
    /// the first result replaces the earlier callback.
    /// </summary>
    private Dictionary<string, Action<bool>> callbackCache = new Dictionary<string, Action<bool>>();
    /// <summary>
    /// Money price of one unit of each non-IAP item; an id missing here throws KeyNotFoundException
    /// in TryBuying and GetPrice.
    /// </summary>
    static readonly Dictionary<String, int> itemPriceMap = new Dictionary<string, int>
    {
        {"bonus_hint", 1000},
        {"full_combo", 2000},
        {"skip_analysis", 5}
    };

    // these items run their action directly instead of being added to the
    // inventory.
    static readonly Dictionary<String, Action<int>> non_inventory = new Dictionary<string, Action<int>>
    {
        {"skip_analysis", AnalyzeItemHelper.SkipWaitTime}
    };

    /// <summary>
    /// Store products by shop id, each with its Android and iOS store ids and the rewards granted
    /// on a successful purchase.
    /// </summary>
    static readonly Dictionary<string, IAPDetails> iap = new Dictionary<string, IAPDetails> {
        // Energy
        { "energy_1",
       new IAPDetails("energy_1", "1212801749", "energy1", new Reward(Reward.Type.Energy, 3)) },

        { "energy_2",
       new IAPDetails("energy_2", "1213748096", "energy2", new Reward(Reward.Type.Energy, 8)) },

        { "energy_3",
       new IAPDetails("energy_3", "1213761964", "energy3", new Reward(Reward.Type.Energy, 12)) },

        { "energy_4",
       new IAPDetails("energy_4", "1213777394", "energy4", new Reward(Reward.Type.Energy, 18)) },

        { "energy_5",
       new IAPDetails("energy_5", "1213785646", "energy5", new Reward(Reward.Type.Energy, 40)) },

        { "energy_6",
       new IAPDetails("energy_6", "1213786840", "energy6", new Reward(Reward.Type.Energy, 60)) },

        { "energy_7",
       new IAPDetails("energy_7", "1213788177", "energy7", new Reward(Reward.Type.Energy, 80)) },
       
        { "energy_8",
       new IAPDetails("energy_8", "1213790145", "energy8", new Reward(Reward.Type.Energy, 100)) },

        { "energy_9",
       new IAPDetails("energy_9", "1213793141", "energy9", new Reward(Reward.Type.Energy, 120)) },

        // Money
        { "coins_1",
       new IAPDetails("coins_1", "1213793154", "coins1", new Reward(Reward.Type.Money, 10000)) },

        { "coins_2",
       new IAPDetails("coins_2", "1213794800", "coins2", new Reward(Reward.Type.Money, 25000)) },

        { "coins_3",
       new IAPDetails("coins_3", "1213794801", "coins3", new Reward(Reward.Type.Money, 40000)) },

        { "coins_4",
       new IAPDetails("coins_4", "1213797264", "coins4", new Reward(Reward.Type.Money, 80000)) },

        { "coins_5",
       new IAPDetails("coins_5", "1213799226", "coins5", new Reward(Reward.Type.Money, 180000)) },

        { "coins_6",
       new IAPDetails("coins_6", "1213807913", "coins6", new Reward(Reward.Type.Money, 240000)) },

        { "coins_7",
       new IAPDetails("coins_7", "1213807915", "coins7", new Reward(Reward.Type.Money, 300000)) },

        { "coins_8",
       new IAPDetails("coins_8", "1213807922", "coins8", new Reward(Reward.Type.Money, 400000)) },

        { "coins_9",
       new IAPDetails("coins_9", "1213807929", "coins9", new Reward(Reward.Type.Money, 600000)) },
    };

    public static IEnumerable<IiapID> allIAPs { get { return iap.Select(kvp => kvp.Value); } }

    public static void TryBuying(string id, Action<bool> callback)
    {
        TryBuying(id, 1, callback);
    }

    public static void TryBuying(string id, int amount, Action<bool> callback)
    {
        // Store purchases finish asynchronously, so the callback cannot run here, and amount is
        // ignored on this path.
        if (iap.ContainsKey(id)) {
            // iap purchase success/failure is handled by purchase processor.
            // cache the callback if needed
            if (callback != null) {
                instance.callbackCache[id] = callback;
            }
            IAPController.Get().ProcessPurchase(id);
        } else {
            // this is a non iap purchase. Perform it synchronously and run
            // callback.
            var success = TryBuying(id, amount);
            if (callback != null) {
                callback.Invoke(success);
            }
        }
    }

    // returns false and shows a notification if the player can't afford it
    public static bool TryBuying(string id, int amount = 1)
    {
        // Store ids have no itemPriceMap entry, so they are refused here with an exception.
        if (iap.ContainsKey(id)) {
            throw new ArgumentException(
                    "For IAP purchases use TryBuying(string, Action<bool>) " +
                    "or TryBuying(stirng, int, Action<bool>) instead.");
        }

        // The charge is amount times the unit price, e.g. 3 bonus_hint cost 3000, and the item is
        // granted only if Player.TryUseMoney returns true.
        if (Player.TryUseMoney(amount * itemPriceMap[id])) {
            // skip_analysis passes amount to AnalyzeItemHelper.SkipWaitTime instead of landing in
            // the inventory.
            if (non_inventory.ContainsKey(id))
            {
                non_inventory[id].Invoke(amount);
            }
            else
            {
                Player.inventory.Add(id, amount);
            }
            return true;
        } else {
            PopupController.ShowNotEnoughMoneyPopup();
            return false;
        }
    }

    public static String GetPriceString(string id)
    {
        if (iap.ContainsKey(id)) {
            return IAPController.Get().GetPrice(id);
        } else {
            // Non-IAP prices are shown for one unit; store prices come as the string IAPController
            // returns.
            return GetPrice(id).ToString();
        }
    }

    public static int GetPrice(string id, int amount = 1)
    {
        return amount*itemPriceMap[id];
    }

    /// <summary>
    /// Called with the shop id; on failure no reward is given, but any cached callback still
    /// receives false.
    /// </summary>
    public void PurchaseCompleted(string id, bool success)
    {
        if (success) {
            // give reward
            Global.Award(iap[id].rewards);
        }

        // The callback is removed after its single run, so a later result for the same id finds
        // nothing to invoke unless TryBuying cached a new one.
        if (callbackCache.ContainsKey(id)) {
            // run callback
            callbackCache[id].Invoke(success);

            // forget it
            callbackCache.Remove(id);
        }
    }
}
