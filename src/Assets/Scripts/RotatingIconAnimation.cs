/*
 * Makes the object pulse endlessly, scaling it to 0.85 and back every half second with iTween.
 */
using UnityEngine;

public class RotatingIconAnimation : MonoBehaviour
{
	private void Start ()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"x", 0.85f,
			"y", 0.85f,
			"z", 0.85f,
			"easeType", "easeInOutExpo",
			"loopType", "pingPong",
			"time", 0.5
		));
	}

	private void Update ()
	{
		
	}

	private void ScaleIcon ()
	{
		
	}
}
