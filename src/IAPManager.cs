/*
 * Sets up Unity IAP with four products, acts as the store listener and applies the effect of each
 * completed purchase. Awake keeps one persistent instance, builds the product catalog and starts
 * initialization. OnInitialized stores the controller that GetProduct needs. ProcessPurchase skips
 * products handled by a registered button listener; otherwise OnPurchaseComplete grants tokens or
 * saves flags, flushes save state, sends an analytics event and notifies onPurchaseComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener {

    /// <summary>
    /// False until OnInitialized runs, and set back to false if initialization fails.
    /// </summary>
    public bool ready { get; private set; }

    // kProduct are SKU ID's from the app store, and should never be changed
    public const string kProductPileOTokens = "au.com.jalletra.dumbwaystodie2.skus.tokenbundle1";
    public const string kProductMountainOTokens = "au.com.jalletra.dumbwaystodie2.skus.tokensbundle2";
    public const string kProductKidsMode = "au.com.jalletra.dumbwaystodie2.skus.kidsmode";
    public const string kProductRemoveAds = "au.com.jalletra.dumbwaystodie2.skus.adfree";

    public static IAPManager Instance;

    private DebugLogging logging;
    private IStoreController storeController;

    private void Awake() {
        ready = false;
        logging = new DebugLogging(DebugLogging.DebugTypes.None, null);
        // A duplicate destroys only this component, not its GameObject, and returns before
        // creating its own button list or starting a second store initialization.
        if (Instance != null) {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);

        logging.Log("Initialising IAP...");

        // Created here, so AddButton or RemoveButton called before Awake would hit a null list.
        activeButtons = new List<IAPButtonListener>();

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add Products
        builder.AddProduct(kProductPileOTokens, ProductType.Consumable);
        builder.AddProduct(kProductMountainOTokens, ProductType.Consumable);
        builder.AddProduct(kProductKidsMode, ProductType.NonConsumable);
        builder.AddProduct(kProductRemoveAds, ProductType.NonConsumable);

        // Initialization finishes later, and the result comes back through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        storeController = controller;
        ready = true;
        logging.Log("IAP initialised");
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        logging.LogWarning("IAP init failed " + error.ToString());
        ready = false;
    }

    /// <summary>
    /// Tests the stored controller rather than ready; both are set together in OnInitialized.
    /// </summary>
    public bool IsInitialized() {
        return storeController != null;
    }

    private List<IAPButtonListener> activeButtons;
    public void AddButton(IAPButtonListener listener) {
        activeButtons.Add(listener);
    }

    public void RemoveButton(IAPButtonListener listener) {
         activeButtons.Remove(listener);
    }
 
    public Product GetProduct(string id) {
        // Throws if called before initialization, because storeController stays null until then.
        return storeController.products.WithID(id);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {

        // Loop through all active buttons. If the purchased product matches an IAPButton, ignore it.
        // The button will be listening for the process anyway, so we don't want to process it twice.
        foreach (IAPButtonListener listener in activeButtons) {
            // Matching is by product id alone, so any registered button for that product means no
            // grant here, yet Complete is still returned to finish the transaction.
            if (listener.iAPButton.productId == e.purchasedProduct.definition.id) {
                return PurchaseProcessingResult.Complete;
            }
        }

        OnPurchaseComplete(e.purchasedProduct);
        return PurchaseProcessingResult.Complete;
    }

    public delegate void OnPurchaseCompleteF(Product product);
    /// <summary>
    /// Subscribers are called last, after saving and the analytics event.
    /// </summary>
    public OnPurchaseCompleteF onPurchaseComplete;

    public void OnPurchaseComplete(Product product) {
        switch (product.definition.id) {
            case kProductPileOTokens:
                // The small bundle adds 5 tokens and the large one 75; Inventory.Save writes every
                // currency and flushes.
                Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, 5);
                Inventory.Save();
                break;
            case kProductMountainOTokens:                               
                Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, 75);
                Inventory.Save();
                break;
            case kProductKidsMode:
                // Map refresh runs only when a MapController exists; the leaderboard cache is
                // cleared separately when Leaderboards exists, then the toggle event goes out.
                SaveState.Save("isKidsMode", true);
                if (MapController.Instance != null) {
                    MapController.Instance.RefreshKidsModeThings();
                    Leaderboards.instance.cache.RefreshPersistentHighscores();
                }
                if (Leaderboards.instance != null) Leaderboards.instance.cache.Clear(); 
                Observers.game.Dispatch(new GameObserver.ToggleKidsMode { enabled = true });
                break;
            case kProductRemoveAds:
                SaveState.Save("hasAdFreeMode", true);
                break;
        }

        // Ids not matched by the switch also reach here, so hasPurchased is set and flushed for
        // any completed purchase.
        logging.Log("Successfully purchased product " + ProductToString(product));
        SaveState.Save("hasPurchased", true);
        SaveState.Flush();

        ProductMetadata metadata = product.metadata;
        AnalyticsManager.SendBusinessEvent(product);

        if (onPurchaseComplete != null) {
            onPurchaseComplete(product);
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        logging.LogWarning("Failed to purchase product. Reason: " + reason.ToString() + ". Product: " + ProductToString(product));
    }

    /// <summary>
    /// Builds a multi-line description of the product and its receipt for log output.
    /// </summary>
    private string ProductToString(Product product) {
        return string.Format("product id: {0}, has receipt: {1}, receipt: {2}, transaction id: {3}, " +
                             "\n\t\t\tcurrency code: {4}, price: {5}, price string: {6}", 
            product.definition.id, product.hasReceipt, product.receipt, product.transactionID,
            product.metadata.isoCurrencyCode, product.metadata.localizedPrice, product.metadata.localizedPriceString);
    }
}
