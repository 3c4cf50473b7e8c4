/*
 * Shows a cross-promotion panel with one main image and two icons, each opening a store link, and
 * launches an interstitial ad three seconds after start. When the server's parameters carry a
 * Version different from the one stored in PlayerPrefs, the links are read from the server and
 * saved to PlayerPrefs, and the three images are downloaded, shown and cached as PNG files;
 * otherwise the cached files are loaded. Start decides once with whatever server data exists, and
 * the Server events repeat that decision when a fetch finishes or fails. The stored Version is
 * updated only after the main image downloads or when the server marks the promotion unavailable,
 * so a failed download is retried on a later launch.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Newtonsoft.Json;
public class CrossPromotionManager : MonoBehaviour {


	public GameObject panel;

	public Image appImage;
	public Image iconOne;
	public Image iconTwo;
	public Image closeImage;
	private string linkToOpen;
	private string linkToOpenIconOne;
	private string linkToOpenIconTwo;
	private string imageLink  ;
	private string iconOneLink;
	private string iconTwoLink;


	/// <summary>
	/// Last version parsed from the server by hasNewVersion; getAppData and downloadImage write it
	/// to PlayerPrefs, so hasNewVersion must run before them.
	/// </summary>
	private   int version;


	public GameObject noInternetPanel;

	private bool showPanel;

	private int launchCounter;

Texture2D appImageTexture;
Texture2D iconOneTexture;
Texture2D iconTwoTexture;
	void Awake() {


		showPanel = false;

		// Counts launches in PlayerPrefs: an unset key reads as 1 and is stored as 2 on the first
		// launch, 3 on the second, and so on.
		launchCounter = PlayerPrefs.GetInt("launchCounter", 1);
		Debug.Log("Before if Condition Launch Counter: " + PlayerPrefs.GetInt("launchCounter", launchCounter));
		launchCounter += 1;
		PlayerPrefs.SetInt("launchCounter", launchCounter);

		Debug.Log("After if Condition Launch Counter: " + PlayerPrefs.GetInt("launchCounter", launchCounter));






	}
	// Use this for initialization
	void Start () {

		// Subscribed before the first check so that a fetch finishing later still triggers the
		// same decision; OnDestroy removes both handlers.
		Server.OnDataRecived+= Server_OnDataRecived;

		Server.OnDataFailedToRecive+= Server_OnDataFailedToRecive;


		if (Server.instance.HasServerData && hasNewVersion () ) {

			getAppData ();

            Debug.Log("Promo - Downloading New Images");
		    }


		else if (Server.instance.HasServerData && ! hasNewVersion ()) {
            loadFromMemory();
            Debug.Log("Promo - Loading Images from Memory");
		    }


		else if (! Server.instance.HasServerData  || ! hasNewVersion ()) {

			loadFromMemory ();

            Debug.Log("Promo - Loading Images from Memory");
		    }



        Debug.Log("Promo - Lauch Ad");
        // Runs after three seconds on every path, whether or not the promotion panel was shown.
        Invoke("showStartInterstitial", 3);

    }



	void Server_OnDataFailedToRecive() {

		loadFromMemory ();

	}

	void Server_OnDataRecived () {

		
		if (Server.instance.HasServerData && hasNewVersion () ) {

			getAppData ();
			Debug.Log("Promo - Downloading New Images");
		}


		else if (Server.instance.HasServerData && ! hasNewVersion ()) {

			loadFromMemory ();
			Debug.Log("Promo - Loading Images from Memory");
		}


		else if (! Server.instance.HasServerData  || ! hasNewVersion ()) {

			loadFromMemory ();
			Debug.Log("Promo - Loading Images from Memory");
		}



	}
	void OnDestroy () {

		Server.OnDataRecived-= Server_OnDataRecived;

		Server.OnDataFailedToRecive-= Server_OnDataFailedToRecive;
	}
	// Update is called once per frame
	void Update () {
		
	}

	public void closePanel() {

		panel.SetActive (false);
	}

	public void openLink() {

		// With no new version the link comes from PlayerPrefs, where an earlier getAppData saved
		// it; otherwise it comes from the field set in this session.
		if (! Server.instance.HasServerData || ! hasNewVersion ()) {
			
			Application.OpenURL (PlayerPrefs.GetString("linkToOpen"));

		}
		else {

			Application.OpenURL (linkToOpen);


		}
        panel.SetActive(false);
	}

	public void openIconOneLink() {

		if (! Server.instance.HasServerData || ! hasNewVersion ()) {
			
			Application.OpenURL (PlayerPrefs.GetString("linkToOpenIconOne"));

		}
		else {

			Application.OpenURL (linkToOpenIconOne);

		}
	}

	public void openIconTwoLink() {
		
		if (! Server.instance.HasServerData || ! hasNewVersion ()) {

			Application.OpenURL (PlayerPrefs.GetString("linkToOpenIconTwo"));

		}
		else {

			Application.OpenURL (linkToOpenIconTwo);

		}	}




	bool hasNewVersion () {


		// Throws if the parameter is missing or not an integer. Example: nothing stored reads as
		// 0, so a server Version of 5 counts as new; once 5 is stored, it no longer does.
		version = Int32.Parse (Server.instance.ServerObject ["parameters"] ["Version"].ToString ())   ;

		Debug.Log ("Promo - Server Version is: "+ version);


		if (PlayerPrefs.GetInt ("Version", 0) != version ) {

			return true;

		} 

		return false;

	}



	public void  getAppData (  ) {

        
		// Convert.ToBoolean accepts only "true" or "false", in any letter case, and throws on any
		// other text.
		if (Convert.ToBoolean(Server.instance.ServerObject ["parameters"] ["is_available"].ToString()) ) {

			linkToOpen =  Server.instance.ServerObject ["parameters"] ["App_url_1"].ToString();

			linkToOpenIconOne = Server.instance.ServerObject ["parameters"] ["App_url_2"].ToString();

			linkToOpenIconTwo = Server.instance.ServerObject ["parameters"] ["App_url_3"].ToString();
			imageLink =  Server.instance.ServerObject ["parameters"] ["image_url_dropbox_1"].ToString();
			iconOneLink = Server.instance.ServerObject ["parameters"] ["image_url_dropbox_2"].ToString();
			iconTwoLink = Server.instance.ServerObject ["parameters"] ["image_url_dropbox_3"].ToString();

			PlayerPrefs.SetString("linkToOpen" , linkToOpen);

			PlayerPrefs.SetString("linkToOpenIconOne" , linkToOpenIconOne);

			PlayerPrefs.SetString("linkToOpenIconTwo" , linkToOpenIconTwo);
			
			// The three downloads run in parallel and fail independently; an icon whose download
			// fails keeps its current sprite.
			StartCoroutine ("downloadImage", imageLink);

			StartCoroutine ("downloadIconOne", iconOneLink);

			StartCoroutine ("downloadIconTwo", iconTwoLink);


			
		} else {
			// An unavailable promotion is recorded as seen, so it is not treated as new again
			// until the server version changes.
			PlayerPrefs.SetInt ("Version" , version );
		}



	}

	IEnumerator downloadImage(string url) {

		WWW www = new WWW (url);

		yield return www;



		// A null error means the request succeeded; on failure nothing is shown, saved or
		// versioned.
		if (www.error == null) {



			// Pivot (0,0) puts the sprite's origin at its bottom-left corner.
			appImage.sprite =  Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height ), new Vector2 (0, 0)  );



			saveImage (www.texture);
			// Only the main image records the version, so if it fails, the next launch downloads
			// all three again even when the icons succeeded.
			PlayerPrefs.SetInt ("Version" , version );

			panel.SetActive(true);




			Debug.Log ("CB Image is Download");

		}



	}

	IEnumerator downloadIconOne(string url) {

		WWW www = new WWW (url);

		yield return www;



		if (www.error == null) {



			iconOne.sprite =  Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height ), new Vector2 (0, 0)  );


			iconOne.gameObject.SetActive (true);


			saveIconOne (www.texture);

		}



	}

	IEnumerator downloadIconTwo(string url) {

		WWW www = new WWW (url);

		yield return www;



		if (www.error == null) {



			iconTwo.sprite =  Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height ), new Vector2 (0, 0)  );


			iconTwo.gameObject.SetActive (true);



			saveIconTwo (www.texture);

		}



	}




	void saveImage(Texture2D tex) {

		byte[] bytes =  tex.EncodeToPNG() ;


		// Overwrites the previously cached file; loadImageFromMemory reads this same path.
		File.WriteAllBytes (Application.persistentDataPath  + "/appimage.png", bytes );



	}


	void saveIconOne(Texture2D tex) {

		byte[] bytes =  tex.EncodeToPNG() ;


		File.WriteAllBytes (Application.persistentDataPath  + "/iconone.png", bytes );



	}

	void saveIconTwo(Texture2D tex) {

		byte[] bytes =  tex.EncodeToPNG() ;


		File.WriteAllBytes (Application.persistentDataPath  + "/icontwo.png", bytes );



	}




	void loadFromMemory() {


		// Each loader checks its own file, so any subset of the cached images can be shown.
		loadImageFromMemory ();

		loadIconOneFromMemory ();

		loadIconTwoFromMemory ();


	}


	void loadImageFromMemory() {



		if (File.Exists (Application.persistentDataPath  + "/appimage.png") ){

			byte[] FileData = File.ReadAllBytes (Application.persistentDataPath  + "/appimage.png");
			// The 400 by 250 size is only initial; LoadImage resizes the texture to the PNG's
			// dimensions, which the sprite rectangle then uses.
			appImageTexture = new Texture2D (400, 250  );

			appImageTexture.LoadImage (FileData   );


			appImage.sprite =  Sprite.Create (appImageTexture, new Rect (0, 0,  appImageTexture.width,  appImageTexture.height ), new Vector2 (0, 0)  );
			Debug.Log ("Promo - Loading App Image");

			// The panel opens only when the main image is found; the icons do not open it.
			panel.SetActive (true);



		} else {
			Debug.Log ("Promo - App Image does not exists");

		}

	}


	void loadIconOneFromMemory() {



		if (File.Exists (Application.persistentDataPath  + "/iconone.png") ){

			byte[] FileData = File.ReadAllBytes (Application.persistentDataPath  + "/iconone.png");
			iconOneTexture = new Texture2D (50, 50  );

			iconOneTexture.LoadImage (FileData   );


			iconOne.sprite =  Sprite.Create (iconOneTexture, new Rect (0, 0,  iconOneTexture.width,  iconOneTexture.height ), new Vector2 (0, 0)  );
			Debug.Log ("Promo - Loading icon one");

			iconOne.gameObject.SetActive (true);



		} else {
			Debug.Log ("Promo - icon one does not exists");

		}

	}


	void loadIconTwoFromMemory() {



		if (File.Exists (Application.persistentDataPath  + "/icontwo.png") ){

			byte[] FileData = File.ReadAllBytes (Application.persistentDataPath  + "/icontwo.png");
			iconTwoTexture = new Texture2D (50, 50  );

			iconTwoTexture.LoadImage (FileData   );


			iconTwo.sprite =  Sprite.Create (iconTwoTexture, new Rect (0, 0,  iconTwoTexture.width,  iconTwoTexture.height ), new Vector2 (0, 0)  );
			Debug.Log ("Promo - Loading icon two");

			iconTwo.gameObject.SetActive (true);

		} else {
			Debug.Log ("Promo - icon two does not exists");

		}

	}

    void showStartInterstitial()
    {
        // Called by name through Invoke in Start.
        AdmobManager.instance.ShowInterstitial();
    }

}
