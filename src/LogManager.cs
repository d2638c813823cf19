/*
 * Fills the progress log window and the ending and trophy lists from the data sheets and unlock
 * flags held on Manager.mg. LogInit counts unlocked events, endings and trophies, writes each as a
 * count over its total and scales a matching gauge Image. The ending and trophy windows build
 * their rows on the first open, and each later open only refreshes text and button state.
 * TrophyWindowOpen reads unLockTrophyNum, so LogInit must have run first; Manager.LogWindowOpen is
 * the shown caller of LogInit.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that woke, so other scripts reach this component through it.
    /// </summary>
    public static LogManager lgMg;

    public int unLockEvNum,unLockEdNum,unLockTrophyNum,ggNum;
	/// <summary>
	/// Become true once the trophy or ending rows exist, so reopening a window reuses its rows
	/// instead of instantiating more.
	/// </summary>
	public bool trpWinInstFlag,endListWinInstFlag;
    public Text unLockEvNumTxt,unLockEdNumTxt,unLockTrophyNumTxt,courseDayMaxTxt;
    public GameObject unLockEvGgObj,unLockEdGgObj,unLockTrophyGgObj;
	public GameObject trpWinObj,trpMoveObj,trpTxtObj;
	private GameObject[] instTrpTxtObj;
	public GameObject endListWinObj,endListMoveObj,endListBtnObj;
	private GameObject[] instEndBtnObj;
    private Image unLockEvGgImg,unLockEdGgImg,unLockTrophyGgImg;

    void Awake()
    {
        lgMg = this;
    }

    void Start () {
    }
	
    public void LogInit()
    {
        unLockEvNum = 0;
        unLockEdNum = 0;
        unLockTrophyNum = 0;
        ggNum = 0;

        // A group contributes all its events when its flag is set; flags true, false, true over
        // sheets of 5, 3 and 4 events give 9.
        for (int i = 0; i < Manager.mg.entityEventList.sheets.Count; i++)
        {
            if (Manager.mg.eventGroupFlag[i])
            {
                unLockEvNum += Manager.mg.entityEventList.sheets[i].list.Count;
            }
        }

        unLockEvNumTxt.text = unLockEvNum + "/" + Manager.mg.eventTotalNum;
        LogGaugeAct(unLockEvNum,Manager.mg.eventTotalNum, unLockEvGgImg, unLockEvGgObj);

		for(int i = 0; i < Manager.mg.entityEndList.sheets[0].list.Count; i++)
		{
			if (Manager.mg.endingUnLockFlag[i])
			{
				unLockEdNum++;
			}
		}
		unLockEdNumTxt.text = unLockEdNum + "/" + Manager.mg.entityEndList.sheets[0].list.Count;
        LogGaugeAct(unLockEdNum, Manager.mg.entityEndList.sheets[0].list.Count, unLockEdGgImg, unLockEdGgObj);

		for(int i = 0; i < Manager.mg.entityTrophyList.sheets[0].list.Count; i++)
		{
			// A trophy counts as unlocked when the longest recorded run in days reaches its day
			// threshold.
			if (Manager.mg.totalDayMax >= Manager.mg.entityTrophyList.sheets[0].list[i].day)
			{
				unLockTrophyNum++;
			}
		}
		unLockTrophyNumTxt.text = unLockTrophyNum + "/" + Manager.mg.entityTrophyList.sheets[0].list.Count;
    	LogGaugeAct(unLockTrophyNum, Manager.mg.entityTrophyList.sheets[0].list.Count, unLockTrophyGgImg, unLockTrophyGgObj);

        courseDayMaxTxt.text = "最長純愛日数 " + Manager.mg.totalDayMax;

    }

    /// <summary>
    /// The fill is minNum over maxNum, so 3 of 12 gives 0.25. When img is null, the Image on obj is
    /// used for this call only.
    /// </summary>
    public void LogGaugeAct(float minNum, float maxNum, Image img, GameObject obj)
    {
        if (img == null)
        {
            img = obj.GetComponent<Image>();
        }
        img.fillAmount = minNum / maxNum;
    }

	public void EndListWindowOpen()
	{
		SoundManager.smg.SEPlay(1, 1.0f);
		endListWinObj.SetActive (true);

		int instNum = Manager.mg.entityEndList.sheets [0].list.Count;
		// Rows are dist apart and shifted by centre * dist / 2 so they sit symmetric about zero:
		// with 3 rows centre is 2 and the y values are 1, 0 and -1.
		float dist = 1.00f;
		int centre = instNum - 1;

		// The content height grows by (instNum - 1) * dist only on the first build, so repeated
		// opens do not keep enlarging it.
		if (endListWinInstFlag == false) {
			instEndBtnObj = new GameObject[instNum];
			RectTransform moveRect = endListMoveObj.GetComponent<RectTransform> ();
			moveRect.sizeDelta = new Vector2 (moveRect.sizeDelta.x, 
				moveRect.sizeDelta.y + (instNum - 1.00f) * dist);
		}

		for (int i = 0; i < instNum; i++) {

			if (endListWinInstFlag == false) {
				instEndBtnObj [i] = Instantiate (endListBtnObj, endListBtnObj.transform.position, this.transform.rotation);
				instEndBtnObj [i].transform.localPosition = new Vector2 (0, centre * (dist / 2) + i * -dist);
				// Passing false keeps the local position set above as the position inside the
				// scroll content.
				instEndBtnObj [i].transform.SetParent (endListMoveObj.transform, false);
				// Copied into a per-iteration local so each button's listener passes its own
				// ending's eventID.
				int btnNum = Manager.mg.entityEndList.sheets [0].list[i].eventID;
				instEndBtnObj [i].GetComponent<Button>().onClick.AddListener(() => EndEventPlay(btnNum));
			}

			// Unlocked endings become clickable and show their name; locked ones are disabled and
			// hide the name, but both show the day condition.
			if (Manager.mg.endingUnLockFlag[i])
			{
				instEndBtnObj[i].GetComponent<Button>().interactable = true;

				foreach (Transform objGame in instEndBtnObj[i].transform)
				{
					switch (objGame.name)
					{
						case "Name_Text":
							objGame.GetComponent<Text>().text = Manager.mg.entityEndList.sheets[0].list[i].info;
							break;

						case "Tips_Text":
							objGame.GetComponent<Text>().text = "恋愛日数" + Manager.mg.entityEndList.sheets[0].list[i].dayMin + "日以上が条件";
							break;
					}
				}
			}
			else
			{
				instEndBtnObj[i].GetComponent<Button>().interactable = false;

				foreach (Transform objGame in instEndBtnObj[i].transform)
				{
					switch (objGame.name)
					{
						case "Name_Text":
							objGame.GetComponent<Text>().text = "？？？？？？";
							break;

						case "Tips_Text":
							objGame.GetComponent<Text>().text = "恋愛日数" + Manager.mg.entityEndList.sheets[0].list[i].dayMin + "日以上が条件";
							break;
					}
				}
			}
		}
		endListWinInstFlag = true;
	}

    public void EndEventPlay(int num)
    {
		// An ending plays only while the main menu screen is current; otherwise the click does
		// nothing.
		if (Manager.mg.sceneId == SCENE_ID.MAIN)
		{
			Manager.mg.WindowAllClose();
			EventManager.evMg.DemoEndingSelect(num);
		}
    }

	public void EndListWindowClose()
	{
		endListWinObj.SetActive (false);
	}

	public void TrophyWindowOpen()
	{
		SoundManager.smg.SEPlay(1, 1.0f);
		trpWinObj.SetActive (true);

		int instNum = Manager.mg.entityTrophyList.sheets [0].list.Count;
		float dist = 1.00f;
		int centre = instNum - 1;

		if (trpWinInstFlag == false) {
			instTrpTxtObj = new GameObject[instNum];
			RectTransform moveRect = trpMoveObj.GetComponent<RectTransform> ();
			moveRect.sizeDelta = new Vector2 (moveRect.sizeDelta.x, 
				moveRect.sizeDelta.y + (instNum - 1.00f) * dist);
		}

		for (int i = 0; i < instNum; i++) {

			if (trpWinInstFlag == false) {
				instTrpTxtObj [i] = Instantiate (trpTxtObj, trpTxtObj.transform.position, this.transform.rotation);
				instTrpTxtObj [i].transform.localPosition = new Vector2 (0, centre * (dist / 2) + i * -dist);
				instTrpTxtObj [i].transform.SetParent (trpMoveObj.transform, false);
				instTrpTxtObj [i].name = "Trophy" + i;
			}

			// The first unLockTrophyNum entries are shown as achieved, which matches the day test
			// in LogInit only when the entries are ordered by ascending day.
			if (i < unLockTrophyNum)
			{
				instTrpTxtObj[i].GetComponent<Text>().text = Manager.mg.entityTrophyList.sheets[0].list[i].Text + "\n純愛期間" + Manager.mg.entityTrophyList.sheets[0].list[i].day + "日達成";
			}
			else
			{
				instTrpTxtObj[i].GetComponent<Text>().text = "？？？？？？" + "\n純愛期間" + Manager.mg.entityTrophyList.sheets[0].list[i].day + "日達成で開放";
			}
		}
		trpWinInstFlag = true;
	}

	public void TrophyWindowClose()
	{
		trpWinObj.SetActive (false);
	}

}
