/*
 * Fills the top-player panel with local data first: the saved name, a preset avatar and the
 * current badge. It then posts the local score and, only if the post succeeds, replaces that data
 * with the server's top entry. The reply is split into lines of semicolon-separated fields. A
 * positive avatar index picks a preset sprite, and any other value downloads the avatar image and
 * crops it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GetInforTop1 : MonoBehaviour {

	public Text nameTop;
	public Image avatarTop;
	public Image bagdeTop;
    // Use this for initialization
    void Start()
    {
        nameTop.text = PlayerPrefs.GetString("yourName", "NoName");
		// Saved avatar indexes start at 1, so 1 is subtracted to index the zero-based list.
		avatarTop.sprite = GameObject.FindObjectOfType<GameManager>().listAvatarChoose[PlayerPrefs.GetInt("IndexAvatar",1)-1];
		bagdeTop.sprite = Modules.listLevelBadge[Modules.oldIndexBadge].badge;
        CallReload();

    }
	
	public void CallReload () {
		
		// The custom avatar upload and the score post run as separate coroutines that do not wait
		// on each other.
		if (PlayerPrefs.GetInt ("UseMyImage", 0) == 1&& Modules.imageAvatar!=null)
			StartCoroutine (Modules.UpAvatar (Modules.imageAvatar));
		StartCoroutine (Modules.PostScore(CallBack ));
	}

	private void CallBack(bool result){
		
		if (result) {
			StartCoroutine (GetScore());

				
		}
		else{
		}
	}
	/// <summary>
	/// Asks for only the top entry and waits about Modules.maxTime at most, polling every
	/// requestTime seconds; a reply still pending then reads empty.
	/// </summary>
	IEnumerator GetScore(){
		WWWForm form = new WWWForm();
		form.AddField("limit",1);
		WWW _resuilt = new WWW(Modules.linkGetScores,form);
		
		float runTime=0;
		while (!_resuilt.isDone&&runTime<Modules.maxTime) {
			
			runTime+=Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		if(_resuilt.isDone) yield return _resuilt;
		
		if(_resuilt.text!="null"&&_resuilt.text!="")
		{
			string[] dataLine=  _resuilt.text.TrimEnd('\n').Split('\n');
			GameManager gm = GameObject.FindObjectOfType<GameManager>();
			for(int i=0;i<dataLine.Length;i++)
			{
			
				// Fields used: 1 is the name, 2 the level, 4 the avatar index and 5 the avatar
				// file name, which is used when the index is 0 or less.
				string[] dataFinal=dataLine[i].Split(';');
				nameTop.text=dataFinal[1];
				bagdeTop.sprite=Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
				int indexAvatar=int.Parse(dataFinal[4]);
				if(indexAvatar>0)
				{
					avatarTop.sprite = gm.listAvatarChoose[indexAvatar-1];
				}else{
					StartCoroutine(LoadTopAvatar(Modules.linkGetAvatar+dataFinal[5]+".jpg"));
				}
			}
		}
		else{
			
		}
		_resuilt.Dispose();
	}
	IEnumerator LoadTopAvatar(string url){
		
		WWW www = new WWW(url);
		
		while ((!www.isDone)&&string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
			
		if(string.IsNullOrEmpty(www.error)&&url!="Null"&&www.texture is Texture2D texture)
		{	
			
			int width= texture.width;
			int height=texture.height;
			if(width>128)
				width=128;
			if(height>128)
				height=128;
			// This crops rather than scales, using only the lower-left region of at most 128x128.
			avatarTop.sprite = Sprite.Create(texture, new Rect(0,0,width,height),new Vector2(0,0));
		}
		
		www.Dispose();
	}
}
