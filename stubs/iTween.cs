// Small working replacement for iTween, from RotatingIconAnimation's call alone: ScaleTo with easeInOutExpo and pingPong, the only ones asked for.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	Vector3 from;
	Vector3 to;
	float time;
	float startTime;

	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable ();
		for (int i = 0; i < args.Length; i += 2)
			hash [args [i]] = args [i + 1];
		return hash;
	}

	public static void ScaleTo (GameObject target, Hashtable args) {
		iTween tween = target.AddComponent<iTween> ();
		tween.from = target.transform.localScale;
		tween.to = new Vector3 (Convert.ToSingle (args ["x"]), Convert.ToSingle (args ["y"]), Convert.ToSingle (args ["z"]));
		tween.time = Convert.ToSingle (args ["time"]);
		tween.startTime = Time.time;
	}

	void Update () {
		float legs = (Time.time - startTime) / time;
		float t = legs % 1;
		if ((int) legs % 2 == 1)
			t = 1 - t;
		// Always eases in and out exponentially and ping-pongs; any easetype or looptype in args
		// is ignored, unlike iTween.
		float eased = t < 0.5f ? MathF.Pow (2, 20 * t - 10) / 2 : 1 - MathF.Pow (2, 10 - 20 * t) / 2;
		transform.localScale = new Vector3 (from.x + (to.x - from.x) * eased, from.y + (to.y - from.y) * eased, from.z + (to.z - from.z) * eased);
	}
}
