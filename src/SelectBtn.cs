/*
 * Drives the ripple hint on one choice button. BtnInit reads the row behind button btnId through
 * EventManager's selBtnDataNum and hides the point image for each zero delta. Pressing the button
 * scales each parameter's ripple speed and size by the size of its delta.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBtn : MonoBehaviour {
	public int btnId;


	private int[] setParam;
	private float efRate;
	private float efSize;
	private Entity_EventSet.Param eventSet;

	public GameObject[] pointImgObj;


	public void BtnInit() {
		setParam = new int[EventManager.evMg.mainParam.Length];
		eventSet = Manager.mg.entityEventSet.sheets[EventManager.evMg.groupNow].list[EventManager.evMg.selBtnDataNum[btnId]];
		efRate = EventManager.evMg.rplTimeNum;
		efSize = EventManager.evMg.rplsizeNum;
		setParam [0] = eventSet.param0;
		setParam [1] = eventSet.param1;
		setParam [2] = eventSet.param2;
		setParam [3] = eventSet.param3;
	
		for (var j = 0; j < setParam.Length; j++) {
			//０の場合、PointImageを非表示へ
			if (setParam [j] == 0) {
				pointImgObj [j].SetActive (false);
			}
		}
	}


	public void TriggerDown() {
		//増減があった時入る
		for (var j = 0; j < setParam.Length; j++) {
			//増減を考慮しEffectにつめた
			if (setParam [j] != 0) {
				if (setParam [j] < 0) {
					setParam [j] = setParam [j] * -1;
				}
				// For example, a delta of -20 with mainParamMax 100 gives an ef of 0.2, so Rate
				// drops by 0.4 and MaxSize grows by 0.01. The absolute value is stored back into
				// setParam.
				float ef = (float)setParam[j] / EventManager.evMg.mainParamMax;
				EventManager.evMg.rpTimer [j].Rate = efRate - (ef * 2f);
				EventManager.evMg.rpUi [j].MaxSize = efSize + (ef * 0.05f);
				EventManager.evMg.rpTimer [j].enabled = true;
			}
		}

	}

	//登録されたボタンから離れた時、他のボタンクリック時に入る
	public void TriggerExit() {
		for (var j = 0; j < setParam.Length; j++) {
			EventManager.evMg.rpTimer [j].enabled = false;
		}
	}



}
