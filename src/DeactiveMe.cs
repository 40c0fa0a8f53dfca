/*
 * Public method that hides this component's own game object when called.
 */
using UnityEngine;

public class DeactiveMe : MonoBehaviour {

	public void DeactiveMeNow () {
		transform.gameObject.SetActive (false);
	}
	
}
