/*
 * Fills the attached Image by the given value's share of EventManager's mainParamMax.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour {
	Image img;
	public void GaugeAct(float addNum){
		if (img == null) {
			img = GetComponent<Image> ();
		}
		img.fillAmount = addNum / EventManager.evMg.mainParamMax;
	}
}
