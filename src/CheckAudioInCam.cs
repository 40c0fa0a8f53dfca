using UnityEngine;

public class CheckAudioInCam : MonoBehaviour {

	public AudioSource myAudio;
	private SpriteRenderer myRenderer;
	// Use this for initialization
	public void Start () {
		myRenderer = transform.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(myAudio == null)
			return;
		// isVisible is true while any camera renders the sprite, so the audio is enabled only
		// while the sprite is seen.
		if(myRenderer.isVisible)
		{
			if(!myAudio.enabled)
				myAudio.enabled=true;
		}else{


			if(myAudio.enabled)
				myAudio.enabled=false;


		}
	}
}
