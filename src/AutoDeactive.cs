/*
 * Hides its own game object timeDeactive seconds after each enable, on every activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoDeactive : MonoBehaviour {
	public float timeDeactive = 0.3f;
    public Text textShow;
	void OnEnable () {
		Invoke ("DeactiveMe",timeDeactive);
	}
	
	void DeactiveMe () {
		transform.gameObject.SetActive (false);
	}
}
