/*
 * Fetches the promotion JSON from url when the behaviour starts, keeps the parsed object behind
 * HasServerData and raises OnDataRecived or OnDataFailedToRecive, so listeners learn which
 * happened.
 */
using System;
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;
public class Server : MonoBehaviour {


	public static Server instance;

	public static event Action OnDataRecived;

	public static event Action OnDataFailedToRecive;

	// The promotion server's address, set by the scene.
	public string url;

	public bool HasServerData { get; private set; }

	public JObject ServerObject { get; private set; }

	void Awake () {

		instance = this;

	}

	void Start () {

		StartCoroutine ("downloadData", url);

	}

	IEnumerator downloadData (string url) {

		WWW www = new WWW (url);

		yield return www;

		if (www.error == null) {

			ServerObject = JObject.Parse (www.text);

			// Set only after parsing, so text that JObject.Parse rejects leaves it false and
			// raises neither event.
			HasServerData = true;

			OnDataRecived?.Invoke ();

		}
		else {

			OnDataFailedToRecive?.Invoke ();

		}

	}

}
