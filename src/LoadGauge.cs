/*
 * Fills the attached Image by the given value's share of Manager's loadTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadGauge : MonoBehaviour {
	Image img;
	public void LoadGaugeAct(float addNum){
		if (img == null) {
			img = GetComponent<Image> ();
		}
		img.fillAmount = addNum / Manager.mg.loadTime;
	}
}
