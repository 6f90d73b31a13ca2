/*
 * Initializes the Soomla store with AppStoreAssets when this component starts.
 */
using UnityEngine;
using Soomla.Store;

public class AppStoreInit : MonoBehaviour {

     private void Start()
        {
            SoomlaStore.Initialize(new AppStoreAssets());
        }
	}
