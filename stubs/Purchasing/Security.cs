// Stand-in for Unity Purchasing's receipt validation (UnityEngine.Purchasing.Security) and the store keys
// that Unity IAP generates into a project (GooglePlayTangle, AppleTangle). A receipt is valid when its
// signature matches its purchase data under the store's key and it is for this app.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }

    public static class GooglePlayTangle
    {
        static readonly byte[] data = Key("Google Play licence key of the app");

        internal static byte[] Key(string seed)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
        }

        public static byte[] Data() { return (byte[])data.Clone(); }
    }

    public static class AppleTangle
    {
        static readonly byte[] data = GooglePlayTangle.Key("Apple root certificate");

        public static byte[] Data() { return (byte[])data.Clone(); }
    }

    public class CrossPlatformValidator
    {
        readonly byte[] googleKey;
        readonly string bundleId;

        /// <summary>
        /// The Apple certificate argument is never kept, and Validate rejects any receipt that is
        /// not from Google Play, unlike Unity IAP, which also validates App Store receipts against
        /// that certificate.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            googleKey = googlePublicKey;
            bundleId = appBundleId;
        }

        /// <summary>Checks a Unity IAP receipt; throws IAPSecurityException unless it is a Google Play receipt
        /// whose signature matches its data under the Google Play key and whose package is this app.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt, payload, purchase;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt);
            }
            catch (Exception e)
            {
                // Every failure here throws a plain IAPSecurityException, unlike Unity IAP, which
                // throws subclasses such as InvalidSignatureException and
                // InvalidBundleIdException, so catch blocks for those subclasses never run with
                // this stub.
                throw new IAPSecurityException("Cannot read the receipt: " + e.Message);
            }
            var store = (string)receipt["Store"];
            if (store != "GooglePlay")
                throw new IAPSecurityException("Cannot validate a receipt of the store " + (store ?? "(none)"));
            if (googleKey == null) throw new IAPSecurityException("No Google Play key to validate the receipt with");
            string json, signature;
            try
            {
                payload = JObject.Parse((string)receipt["Payload"]);
                json = (string)payload["json"];
                signature = (string)payload["signature"];
                purchase = JObject.Parse(json);
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("Cannot read the receipt's payload: " + e.Message);
            }
            if (string.IsNullOrEmpty(signature) || !SameSignature(BillingTestHooks.Sign(googleKey, json), signature))
                throw new IAPSecurityException("Invalid signature");
            var package = (string)purchase["packageName"];
            if (package != bundleId) throw new IAPSecurityException("Invalid bundle id: " + package);
            var time = purchase["purchaseTime"];
            var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(time == null ? 0 : (long)time);
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt((string)purchase["productId"], (string)purchase["orderId"], date),
            };
        }

        static bool SameSignature(string a, string b)
        {
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
            return diff == 0;
        }
    }
}
