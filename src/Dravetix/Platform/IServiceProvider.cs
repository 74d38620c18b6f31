/*
 * Declares what a platform's store and services must offer (purchases, restores, rating, forum,
 * recording, localized prices and exit) and the listener interface whose callbacks carry their
 * outcomes back.
 */
namespace Dravetix.Platform
{
    /// <summary>
    /// A platform's store and services, set up by ServiceProviderManager.
    /// </summary>
    public interface IServiceProvider
    {
        bool IsReady { get; }
        /// <summary>
        /// Setup receives both the listener and the product catalogue; IsReady tells whether the
        /// provider can take the calls below.
        /// </summary>
        void Setup(IServiceProviderListener listener, ProductDataCollection products);
        void Purchase(PurchaseArgs product);
        void RestorePurchases();
        void RateGame();
        void ShowForum();
        void StartRecord();
        void StopRecording();
        string GetLocalizedPriceString(string productID);
        void ExitGame();
    }

    /// <summary>
    /// Receives a service provider's answers.
    /// </summary>
    public interface IServiceProviderListener
    {
        void OnInitialized();
        void OnPurchaseFailed(PurchaseArgs product, string error);
        void OnPurchaseSucceeded(PurchaseArgs product);
        void OnRestoreProductItem(PurchaseArgs product);
        /// <summary>
        /// These take a success flag, matching StartRecord and StopRecording on the provider.
        /// </summary>
        void OnStartRecord(bool success);
        void OnStopRecord(bool success);
        void OnGameExit(bool isExit);
        void OnShowGameExit();
    }
}
