// The engine's part: builds the scene, runs four seconds of game time, presses the buttons named after the server's address and prints what the player sees.
using System;
using UnityEngine;
using UnityEngine.UI;

// Added before the manager, so in every frame of Run its Start, and with it the download, comes
// first.
new GameObject ().AddComponent<Server> ().url = args [0];

CrossPromotionManager manager = new GameObject ().AddComponent<CrossPromotionManager> ();
manager.panel = new GameObject ();
manager.panel.SetActive (false);
manager.appImage = manager.panel.AddComponent<Image> ();
manager.iconOne = Icon ();
manager.iconTwo = Icon ();

MonoBehaviour.Run (4);

// Later arguments name public CrossPromotionManager methods, called in order; an unknown name
// makes GetMethod give null, so Invoke throws.
for (int i = 1; i < args.Length; i++)
	typeof (CrossPromotionManager).GetMethod (args [i]).Invoke (manager, null);

Console.WriteLine ("panel " + Seen (manager.appImage));
Console.WriteLine ("iconOne " + Seen (manager.iconOne));
Console.WriteLine ("iconTwo " + Seen (manager.iconTwo));

static Image Icon () {
	Image icon = new GameObject ().AddComponent<Image> ();
	icon.gameObject.SetActive (false);
	icon.gameObject.AddComponent<RotatingIconAnimation> ();
	return icon;
}

static string Seen (Image image) {
	return image.gameObject.activeSelf ? "shown " + image.sprite.texture.width + "x" + image.sprite.texture.height : "hidden";
}
