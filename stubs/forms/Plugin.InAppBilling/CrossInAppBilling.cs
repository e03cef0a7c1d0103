// Stand-in for the InAppBilling plugin (assembly Plugin.InAppBilling). It always answers unpaid: connecting
// works, the store lists no products and no purchase goes through (PurchaseAsync returns null). Calls made
// while not connected fail as the real store does, with BillingUnavailable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchaseConsumable, Subscription }

    public enum PurchaseError { AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) { PurchaseError = error; }
        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
    }

    // Checks a purchase receipt on the app's side.
    public interface IInAppBillingVerifyPurchase
    {
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = false);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new UnpaidBilling();

        class UnpaidBilling : IInAppBilling
        {
            bool connected;

            /// <summary>
            /// ConnectAsync always reports success and ignores enablePendingPurchases, unlike the
            /// plugin, whose connect can return false when the store's billing service cannot be
            /// reached.
            /// </summary>
            public Task<bool> ConnectAsync(bool enablePendingPurchases = false) => Task.FromResult(connected = true);

            public Task DisconnectAsync()
            {
                connected = false;
                return Task.CompletedTask;
            }

            public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            {
                CheckConnected();
                return Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
            }

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
            {
                CheckConnected();
                // PurchaseAsync ignores productId, itemType and verifyPurchase and answers null,
                // where the plugin opens the store's purchase flow.
                return Task.FromResult<InAppBillingPurchase>(null);
            }

            void CheckConnected()
            {
                if (!connected)
                    throw new InAppBillingPurchaseException(PurchaseError.BillingUnavailable);
            }
        }
    }
}
