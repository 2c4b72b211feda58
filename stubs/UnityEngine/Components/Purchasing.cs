// Stand-in for Unity IAP's store (UnityEngine.Purchasing): no real store; a purchase answers unpaid (declined) unless a test's own call sets Store.Paid.
using System;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PaymentDeclined }

    public class Product
    {
        public string definitionId;
        public string transactionID;
        public string receipt;
    }

    /// <summary>Receives the store's answer to a purchase.</summary>
    public interface IStoreListener
    {
        void ProcessPurchase(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class Store
    {
        /// <summary>The store's answer to every purchase: unpaid unless a test sets it.</summary>
        public static bool Paid { get; set; }

        /// <summary>Starts a purchase; the answer comes on the next frame, as a store's would come later.</summary>
        public static void InitiatePurchase(string productId, string payload, IStoreListener listener)
        {
            var product = new Product { definitionId = productId };
            bool paid = Paid;
            Debug.Log("[store] purchase " + productId + (paid ? " paid" : " unpaid"));
            Action answer = null;
            answer = () =>
            {
                EngineLoop.Updated -= answer;
                if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.transactionID = payload;
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + payload + "\",\"Payload\":\"" + productId + "\"}";
                listener.ProcessPurchase(product);
            };
            EngineLoop.Updated += answer;
        }
    }
}
