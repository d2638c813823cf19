/*
 * Sets the attached Image to black with the given alpha, caching the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour {
	Image img;
	public void FadeColorAdd(float addNum){
		if (img == null){
			img = GetComponent<Image> ();
		}
		img.color = new Color (0f,0,0f,addNum);
	}
}
