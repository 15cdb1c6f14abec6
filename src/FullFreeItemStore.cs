using UnityEngine;
using System.Collections.Generic; // List<>

/// <summary>
/// Sets up the contained store with the free version's items and billing key
/// </summary>
public class FullFreeItemStore : MonoBehaviour
{
    /// <summary>
    /// The available items for the free donate
    /// </summary>
    public List<GameObject> AvailableItemsFree;

    /// <summary>
    /// The full version's available items to choose between
    /// </summary>
    public List<GameObject> AvailableItemsFull;

    /// <summary>
    /// The public key for google billing: Free version
    /// </summary>
    public string googleBillingPublicKeyFree;

    /// <summary>
    /// public key for Google billing: Full version
    /// </summary>
    public string googleBillingPublicKeyFull;


    /// <summary>
    /// On Awake, set up the store with the free version's items and key
    /// </summary>
	private void Awake()
	{
        // Unity runs an added component's Awake at once, before the items and key below are
        // assigned, so the store is set up by the explicit Init call afterwards.
        ItemStore itemStore = gameObject.AddComponent<ItemStore>();
        itemStore.AvailableItems = AvailableItemsFree;

        itemStore.googleBillingPublicKey = googleBillingPublicKeyFree;
        // A null or empty key only logs an error; setup still continues and Init still runs.
        if (string.IsNullOrEmpty(itemStore.googleBillingPublicKey))
        {
            Debug.LogError("googleBillingPublicKey is not set correctly! (inapp purchases will fail!)");
        }
       

        // clean self up
        Destroy(this);

        // manually init
        itemStore.Init();
	}

}
