/*
 * Plays its sound and shows the badge at Modules.oldIndexBadge on its first child.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeBadge : MonoBehaviour {

	public void ChangeMyBadge(){
		GetComponent<AudioSource> ().Play ();
		transform.GetChild (0).GetComponent<Image> ().sprite = Modules.listLevelBadge[Modules.oldIndexBadge].badge;
	}
}
