/*
 * Lets the player pick an avatar. A preset entry stores its index in Modules and clears the
 * custom-avatar flag. An Upload entry listens to the picker's events only while enabled, loads the
 * chosen image from disk, scales it and stores it in Modules as the custom avatar. The clicked
 * entry shows it is selected by turning on its first child, after that child has been hidden in
 * every sibling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AvatarChoose : MonoBehaviour {
	public TypeAvatar typeAvatar;
	[HideInInspector]
	public int indexAvatar=0;
	void OnEnable () {
		if (typeAvatar == TypeAvatar.Upload) {

			PickerEventListener.onImageSelect += this.OnImageSelect;
			PickerEventListener.onImageLoad += this.OnImageLoad;
			PickerEventListener.onVideoSelect += this.OnVideoSelect;
			PickerEventListener.onError += this.OnError;
			PickerEventListener.onCancel += this.OnCancel;

		
		}
	}
	/// <summary>
	/// Removes the same handlers that OnEnable added, so a disabled Upload entry stops reacting to
	/// picker events.
	/// </summary>
	private void OnDisable()
	{
		if (typeAvatar == TypeAvatar.Upload) {
			PickerEventListener.onImageSelect -= this.OnImageSelect;
			PickerEventListener.onImageLoad -= this.OnImageLoad;
			PickerEventListener.onVideoSelect -= this.OnVideoSelect;
			PickerEventListener.onError -= this.OnError;
			PickerEventListener.onCancel -= this.OnCancel;
		}

	}

	private void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation )
	{
		Debug.Log( "Image Location : " + imgPath );
	}
	
	private void OnImageLoad(string imgPath, Texture2D tex, ImageAndVideoPicker.ImageOrientation imgOrientation )
	{
	Debug.Log( "Image Location : " + imgPath );

	StartCoroutine(LoadImage(imgPath));

	
	}
	
	private void OnVideoSelect(string vidPath){
	Debug.Log( "Video Location : " + vidPath );
	Handheld.PlayFullScreenMovie("file://" + vidPath, Color.blue,FullScreenMovieControlMode.Full,FullScreenMovieScalingMode.AspectFill);

	}
	
	private void OnError(string errorMsg)
	{
	Debug.Log( "Error : " + errorMsg );
	}
	
	private void OnCancel()
	{
	Debug.Log( "Cancel by user" );
	}
IEnumerator LoadImage(string path){
		//You have to add "file://"  at the succession before the file path 
		var url = "file://" + path;
		WWW www = new WWW(url);
		
		while (!www.isDone)
			yield return new WaitForSeconds(0.1f);
		
		yield return www;
		
		Texture2D texture = www.texture;
		if (texture != null) {

						Texture2D resized = Resize (texture);
						Modules.imageAvatar = resized;


						// 1 marks the uploaded image as the active avatar, and a preset click sets
						// it back to 0.
						Modules.useMyAvatar = 1;
						GetComponent<Image> ().sprite = Sprite.Create (Modules.imageAvatar, new Rect (0, 0, Modules.imageAvatar.width, Modules.imageAvatar.height), new Vector2 (0.5f, 0.5f));

				}
		}
	private static Texture2D Resize(Texture2D source)
	{
		int newWidth=128;
		int newHeight=128;
		// Sets the shorter side to 128 and keeps the aspect ratio using integer math, so a 400x200
		// source becomes 256x128.
		if (source.width > source.height) {
						newWidth = newHeight * source.width / source.height;
				} else {
						newHeight = newWidth * source.height / source.width;
				}
		source.filterMode = FilterMode.Bilinear;
		RenderTexture rt = RenderTexture.GetTemporary(newWidth, newHeight);
		rt.filterMode = FilterMode.Bilinear;
		// ReadPixels copies from the active render texture, so rt has to be active before the call
		// and reset afterwards.
		RenderTexture.active = rt;
		Graphics.Blit(source, rt);
		var nTex = new Texture2D(newWidth, newHeight);
		nTex.ReadPixels(new Rect(0,0,newWidth,newHeight), 0, 0);

		nTex.Apply();
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(rt);
		return nTex;
	}
	public void ButAvatarClick()
	{
		
		HideAllSelected ();
		transform.GetChild(0).gameObject.SetActive (true);



		// Upload entries only show the selection marker here, because their avatar is set once an
		// image finishes loading.
		if (typeAvatar == TypeAvatar.Upload) {			
		}
		else{

				Modules.indexAvatar=indexAvatar;
				Modules.useMyAvatar=0;
				PlayerPrefs.Save();

			GameManager gm = GameObject.FindObjectOfType<GameManager>();
			gm.containAvatar.transform.GetChild(0).GetComponent<Image>().sprite = gm.avatarBrowse;
		}
	

	}
	/// <summary>
	/// Every sibling under the parent needs at least one child, since its first child gets hidden.
	/// </summary>
	private void HideAllSelected(){
		foreach(Transform child in transform.parent)
		{
		
			child.GetChild(0).gameObject.SetActive (false);
		}

	}

}
