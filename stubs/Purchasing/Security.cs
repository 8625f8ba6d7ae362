// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): CrossPlatformValidator,
// the receipts it returns, and the GooglePlayTangle/AppleTangle classes that Unity generates to hold the
// stores' public keys. No store key is here (both tangles are empty) and the stand-in store signs nothing, so
// Validate reads the receipt and then refuses it with an IAPSecurityException, as the real validator refuses
// a receipt it cannot check. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    public class CrossPlatformValidator
    {
        readonly byte[] googlePublicKey;
        readonly byte[] appleRootCert;
        readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey ?? new byte[0];
            this.appleRootCert = appleRootCert ?? new byte[0];
            this.appBundleId = appBundleId;
        }

        /// <summary>Checks a unified receipt ({"Store", "TransactionID", "Payload"}) against the store's key.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Dictionary<string, JsonElement> receipt;
            try { receipt = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(unityIAPReceipt ?? ""); }
            catch (JsonException) { throw new IAPSecurityException("the receipt is not Unity IAP's JSON"); }
            if (receipt == null || !receipt.TryGetValue("Store", out JsonElement store) || store.ValueKind != JsonValueKind.String)
                throw new IAPSecurityException("the receipt names no store");

            switch (store.GetString())
            {
                case "GooglePlay":
                    if (googlePublicKey.Length == 0) throw new IAPSecurityException("no Google Play public key (GooglePlayTangle is empty)");
                    throw new IAPSecurityException("the Google Play signature does not verify with the key");
                case "AppleAppStore":
                    if (appleRootCert.Length == 0) throw new IAPSecurityException("no Apple root certificate (AppleTangle is empty)");
                    throw new IAPSecurityException("the Apple receipt does not verify for " + appBundleId);
                default:
                    throw new IAPSecurityException("cannot validate receipts of the store " + store.GetString());
            }
        }
    }

    /// <summary>The Google Play public key, as Unity's obfuscator generates it. None is here.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Apple's root certificate, as Unity's obfuscator generates it. None is here.</summary>
    public class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
