using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace Shop
{
    /// <summary>
    /// When the service inits, we store results here and invoke this.
    /// </summary>
    public class IAP_InitCallback : UnityEvent<bool, IStoreController, InitializationFailureReason> {}
    
    /// <summary>
    /// When we purchase, we store results here and invoke this.
    /// </summary>
    public class IAP_PurchaseCallback : UnityEvent<bool, Product, PurchaseFailureReason> {}
    
    /// <summary>
    /// When we restore previous purchases, we store results here and invoke this.
    /// </summary>
    public class IAP_RestoreCallback : UnityEvent<PurchaseRestoreResult> {}
}
