using UnityEngine;

public class CheckBuyRemoveAd : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Checked every frame so the offer hides once the purchase is stored.
		if (PlayerPrefs.GetInt (Modules.keyRemoveAd, 0) != 0) {
			this.gameObject.SetActive (false);		
		}
	}
}
