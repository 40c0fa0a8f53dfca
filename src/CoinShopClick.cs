/*
 * Button handler that opens the coin shop panel by activating it.
 */
using UnityEngine;

public class CoinShopClick : MonoBehaviour {
	public GameObject shopCoinBox;
	public void ButShopCoinClick(){
		shopCoinBox.SetActive (true);

	}
}
