// Stand-in for Unity Purchasing (Unity IAP): the switches only a test sets. The billing stand-in declines
// every payment; a test may let the next purchase of a product go through, with a store receipt signed as
// Google Play signs it (here with the GooglePlayTangle key) or with a receipt of the test's own making.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public static class BillingTestHooks
    {
        static readonly Dictionary<string, Queue<KeyValuePair<string, string>>> next = new Dictionary<string, Queue<KeyValuePair<string, string>>>();
        static int orders;

        /// <summary>The next purchase of the product is paid, with a valid Google Play receipt for this app.</summary>
        public static void NextPurchaseSucceeds(string productId)
        {
            var transactionId = string.Format("GPA.{0:D4}-{1:D4}-{2:D4}-{3:D5}", 3300 + ++orders, 1000 + orders, 2000 + orders, orders);
            NextPurchaseSucceeds(productId, MakeReceipt(productId, transactionId), transactionId);
        }

        /// <summary>The next purchase of the product is paid and carries the given receipt and transaction id.</summary>
        public static void NextPurchaseSucceeds(string productId, string receipt, string transactionId)
        {
            Queue<KeyValuePair<string, string>> queue;
            if (!next.TryGetValue(productId, out queue)) next[productId] = queue = new Queue<KeyValuePair<string, string>>();
            queue.Enqueue(new KeyValuePair<string, string>(transactionId, receipt));
        }

        /// <summary>A Google Play receipt in Unity IAP's form, signed with the GooglePlayTangle key; for this app
        /// unless another package name is given.</summary>
        public static string MakeReceipt(string productId, string transactionId, string packageName = null)
        {
            var purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", packageName ?? Application.identifier },
                { "productId", productId },
                { "purchaseTime", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
            });
            return WrapReceipt(purchase, Sign(GooglePlayTangle.Data(), purchase), transactionId);
        }

        /// <summary>A Google Play receipt around purchase data and a signature of the caller's choosing.</summary>
        public static string WrapReceipt(string purchaseJson, string signature, string transactionId)
        {
            var payload = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", purchaseJson }, { "signature", signature } });
            return JsonConvert.SerializeObject(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", transactionId }, { "Payload", payload } });
        }

        internal static string Sign(byte[] key, string data)
        {
            using (var hmac = new HMACSHA256(key)) return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        internal static KeyValuePair<string, string>? Take(string productId)
        {
            Queue<KeyValuePair<string, string>> queue;
            if (!next.TryGetValue(productId, out queue) || queue.Count == 0) return null;
            return queue.Dequeue();
        }

        /// <summary>Back to the start: no purchase lets through and nothing is owned.</summary>
        public static void Reset()
        {
            next.Clear();
            Billing.owned.Clear();
            orders = 0;
        }
    }
}
