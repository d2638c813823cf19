/*
 * Fills the result screen from EventManager.evMg with the day count and ending row resultEndNow.
 * The ending number is shown counting from 1, so id 0 reads No.1. The new-ending icon shows once,
 * and then newEndFlag is cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultManager : MonoBehaviour {
	public static ResultManager rslMg;

	public bool newEndFlag;
	public Text totalDayTxt;
	public Text endNameTxt;
	public GameObject newIconObj;

	private void Awake() {
		rslMg = this;
	}

	public void ResultInit() {
		totalDayTxt.text = "勇気を出して" + EventManager.evMg.totalDay + "日目の告白";
		int id = EventManager.evMg.resultEndNow;
		endNameTxt.text = "恋の結末 No." + (id + 1) + "\n" + Manager.mg.entityEndList.sheets[0].list[id].info;
		newIconObj.SetActive (false);
		if (newEndFlag) {
			newIconObj.SetActive (true);
		}
		newEndFlag = false;
	}
}
