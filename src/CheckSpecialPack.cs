using UnityEngine;
using UnityEngine.UI;

public class CheckSpecialPack : MonoBehaviour {

	private	CanvasGroup canvasGroup;
	private	Button myButton;
	// Use this for initialization
	void Start () {
		canvasGroup = this.transform.GetComponent<CanvasGroup> ();
		myButton = this.transform.GetComponent<Button> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Once this object is inactive its Update stops running, so the else branch cannot
		// reactivate it.
		if (PlayerPrefs.GetInt (Modules.keySpecial, 0) != 0) {
			this.transform.gameObject.SetActive (false);		
		}
		else{
			this.transform.gameObject.SetActive (true);
		}
	}
}
