/*
 * Central controller that loads and saves progress through PlayerPrefs, switches the game's
 * screens by activating one group of scene objects at a time, and opens or closes the overlay
 * windows. Start loads saved data, builds the heroine's name, shows the player's name and enters
 * the title screen. FadeAct and LoadAct are coroutines that cover a screen change with a fade or a
 * timed load gauge and then call SceneChange. A run in progress is copied from EventManager by
 * DataSaveTemp and restored into it by DataLoadTemp. Other scripts reach it through the static mg
 * set in Awake.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Collections;
using UnityEngine.UI;

public class Manager : MonoBehaviour {

    public static Manager mg;
	public string graphiteGoogleURL = "https://play.google.com/store/apps/developer?id=ExampleStudio";
    public string gameGoogleURL = "https://play.google.com/store/apps/details?id=com.example.loop";
	public string graphiteSiteURL = "http://www.studio.example/info/sp/";
	public string graphiteItunesURL = "https://itunes.apple.com/jp/developer/example-studio/id000000000";
	public string gameAppleURL =  string.Empty;

	/// <summary>
	/// Written at the start of SceneChange; when SCENE_ID.MAIN redirects, the nested call
	/// overwrites it with 15 or 20.
	/// </summary>
	public int sceneId;
	/// <summary>
	/// totalDayMax is the persisted longest run that trophies are checked against; eventTotalNum is
	/// the event count summed over every sheet.
	/// </summary>
	public int totalLoopNum,eventTotalNum,totalDayMax;
	/// <summary>
	/// Copy of the interrupted run, filled by DataSaveTemp and written to PlayerPrefs with it.
	/// </summary>
	public int[] mainParamTemp;
	public int eventIdListNumTemp;
	public int totalDayTemp;
	public float fadeTime,loadTime;

	public string charaFirstName;
	public string charaLastName;
	public string charaName;
    public string playerName;
	public bool gamePlayFlag;
    public bool[] eventGroupFlag;
	public bool[] endingUnLockFlag;
	/// <summary>
	/// Both are loaded in DataLoad and decide which screen SCENE_ID.MAIN leads to and whether help
	/// windows open.
	/// </summary>
	public bool OpFlag,helpFlag;

    public GameObject titleSceneObj,menuSceneObj,eventSceneObj,
				resultSceneObj,loadSceneObj,opSceneObj;
    public GameObject mesWinObj,logWinObj,girlWinObj,evUnLockGaugeObj;
    public GameObject fadeImgObj,touchScrObj,loadGaugeObj;
    public GameObject mainBgObj;
	public GameObject[] helpWinObj;
	public GameObject titleImgObj;
    public Text sampleNameTxt,inputTxt;

    public Entity_EventSet entityEventSet;
    /// <summary>
    /// One sheet per unlock group, indexed like eventGroupFlag; the ending and trophy lists use
    /// only sheet 0.
    /// </summary>
    public Entity_EventList entityEventList;
    public Entity_EndSet entityEndSet;
    public Entity_EndList entityEndList;
    public Entity_TrophyList entityTrophyList;

    private Button mesWinBtn;
	private Image loadGaugeImg;
	private Image titleImg;

    void Awake()
    {
        mg = this;
    }
	
    void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Data must load before NameInput so that an empty input field shows the saved name.
        DataLoad();
        charaName = charaLastName + " " + charaFirstName;
        NameInput();
        SceneChange(0);
		// Pulses the touch prompt's alpha down to 0 and back every 0.75 seconds, without end.
		iTween.FadeTo(touchScrObj,iTween.Hash("alpha",0, "time",0.75f,"looptype",iTween.LoopType.pingPong));
    }

	//##データ書込み
	public void DataSave(){

        // The name is stored as Base64 of its UTF-16 bytes, which DataLoad reverses exactly.
        string encodeName = Convert.ToBase64String(Encoding.Unicode.GetBytes(playerName));
        PlayerPrefs.SetString("playerName", encodeName);
        PlayerPrefs.SetInt("totalDayMax", totalDayMax);

        PlayerPrefsX.SetBoolArray("eventGroupFlag", eventGroupFlag);
		PlayerPrefsX.SetBoolArray("endingUnLockFlag", endingUnLockFlag);

        PlayerPrefsX.SetBool("gamePlayFlag", gamePlayFlag);

        PlayerPrefs.Save();
    }

	//##起動時のデータ読込み
    public void DataLoad()
	{

        // The default is the current playerName in the same encoding, so with nothing saved the
        // decode returns the value already on the component.
        string encodeName = PlayerPrefs.GetString("playerName", Convert.ToBase64String(Encoding.Unicode.GetBytes(playerName)));
        playerName = Encoding.Unicode.GetString(Convert.FromBase64String(encodeName));
        totalDayMax = PlayerPrefs.GetInt("totalDayMax", 0);
        totalLoopNum = PlayerPrefs.GetInt("totalLoopNum",0);

        //イベント解放データ
        eventGroupFlag = new bool[entityEventList.sheets.Count];

        bool[] loadSaveData = PlayerPrefsX.GetBoolArray("eventGroupFlag", false, entityEventList.sheets.Count);
        // Copies as many flags as both arrays hold: a shorter save leaves the remaining groups
        // false and a longer one is cut to the sheet count, so 10 saved flags with 12 sheets leave
        // groups 10 and 11 false.
        if (loadSaveData.Length < entityEventList.sheets.Count)
        {
            for (int i = 0; i < loadSaveData.Length; i++)
            {
                eventGroupFlag[i] = loadSaveData[i];
            }
        }
        else
        {
            for (int i = 0; i < eventGroupFlag.Length; i++)
            {
                eventGroupFlag[i] = loadSaveData[i];
            }
        }

		// Groups 0 and 16 are unlocked whatever was saved, which needs at least 17 sheets.
		eventGroupFlag[0] = true;
		eventGroupFlag[16] = true;

        // Adds onto eventTotalNum without resetting it, so the total is right only for the single
        // call from Start.
        for (int i = 0; i < entityEventList.sheets.Count; i++)
        {
            eventTotalNum += entityEventList.sheets[i].list.Count;
        }

        //エンディングリストのonoff保持
        endingUnLockFlag = new bool[entityEndList.sheets[0].list.Count];

        // Same length-matching copy as for event groups, sized to the first ending sheet.
        loadSaveData = PlayerPrefsX.GetBoolArray("endingUnLockFlag", false, entityEndList.sheets[0].list.Count);
        if (loadSaveData.Length < entityEndList.sheets[0].list.Count)
        {
            for (int i = 0; i < loadSaveData.Length; i++)
            {
                endingUnLockFlag[i] = loadSaveData[i];
            }
        }
        else
        {
            for (int i = 0; i < endingUnLockFlag.Length; i++)
            {
                endingUnLockFlag [i] = loadSaveData [i];
            }
        }

        gamePlayFlag = PlayerPrefsX.GetBool("gamePlayFlag", false);
		OpFlag = PlayerPrefsX.GetBool("OpFlag", false);
		helpFlag = PlayerPrefsX.GetBool("helpFlag", false);
        
    }

    //ゲーム中断時にデータを退避させておく
	public void DataSaveTemp()
	{

		// A new array is filled element by element, so later changes to EventManager's parameters
		// do not alter the copy.
		mainParamTemp = new int[EventManager.evMg.mainParam.Length];
		for (int i = 0; i < mainParamTemp.Length; i++){
			mainParamTemp [i] = EventManager.evMg.mainParam [i];
		}

		eventIdListNumTemp = EventManager.evMg.eventIdListNum;
		totalDayTemp = EventManager.evMg.totalDay;

        PlayerPrefs.SetInt("totalDayTemp", totalDayTemp);
		PlayerPrefs.SetInt("eventIdListNumTemp", eventIdListNumTemp);
		PlayerPrefsX.SetIntArray("mainParamTemp", mainParamTemp);
		// The list of set event ids is saved through PlayerPrefsUtility and read back with
		// LoadList<int> in DataLoadTemp.
		PlayerPrefsUtility.SaveList("setEventIdList", EventManager.evMg.setEventIdList);

		// Saved together with the run so that after a restart SceneChange(SCENE_ID.MAIN) sees
		// gamePlayFlag and goes to screen 20.
		PlayerPrefsX.SetBool("gamePlayFlag", gamePlayFlag);
        PlayerPrefs.Save();
	}

    //再開時にデータを戻しておく
	public void DataLoadTemp()
	{
        EventManager.evMg.totalDay = PlayerPrefs.GetInt("totalDayTemp",0);
		EventManager.evMg.eventIdListNum = PlayerPrefs.GetInt("eventIdListNumTemp",0);
		EventManager.evMg.mainParam = PlayerPrefsX.GetIntArray("mainParamTemp", 0, 4);
		EventManager.evMg.setEventIdList = PlayerPrefsUtility.LoadList<int>("setEventIdList");

		// The gauges and the day text are rebuilt from the restored values, so they show the
		// resumed run.
		for (int i = 0; i < EventManager.evMg.mainParam.Length; i++){
			EventManager.evMg.ParamGaugeInit (i);
		}

        EventManager.evMg.totalDayTextRefresh();
	}

    //##シーン変更
    public void SceneChange(int sceneNum)
    {
        // Runs on every switch, before any screen loads its own sprites.
        Resources.UnloadUnusedAssets();
        sceneId = sceneNum;

        switch (sceneNum)
        {
            //タイトルシーン
            case 0:
                titleSceneObj.SetActive(true);
                menuSceneObj.SetActive(false);
                eventSceneObj.SetActive(false);
                resultSceneObj.SetActive(false);
                loadSceneObj.SetActive(false);
                opSceneObj.SetActive(false);
                mainBgObj.SetActive(true);

			if (titleImg == null) {
				titleImg = titleImgObj.GetComponent<Image>();
			}
				// Random.Range with int bounds excludes the upper bound, so one of three title
				// images, numbered 0 to 2, is loaded.
				Sprite titleBG = Resources.Load<Sprite> ("Images/title_" + UnityEngine.Random.Range (0, 3));
				titleImg.sprite = titleBG;

                SoundManager.smg.BGMPlay(3, false);
                break;

            //ロードシーン
            case 5:
                titleSceneObj.SetActive(false);
                menuSceneObj.SetActive(false);
                eventSceneObj.SetActive(false);
                resultSceneObj.SetActive(false);
                loadSceneObj.SetActive(true);
                opSceneObj.SetActive(false);
                mainBgObj.SetActive(true);
                // The load screen hides the banner slot and shows the medium ad slot; the main
                // menu swaps them back.
                AdManager.adMg.AdSetVisibility(false, AdManager.adMg.imobaBannerId);
                AdManager.adMg.AdSetVisibility(true, AdManager.adMg.mediumId);
                break;

			//メニューシーン	OPシーン・ゲーム中断時演出確認
		    case SCENE_ID.MAIN:
				// Routes by saved state: if the opening has not been seen, screen 15 follows; if a
				// run was interrupted, screen 20 follows; otherwise the menu is shown.
				if (OpFlag == false) {
			    	SceneChange(15);
				} else if (gamePlayFlag) {
				    SceneChange(20);
				} else {
				    titleSceneObj.SetActive(false);
				    menuSceneObj.SetActive(true);
				    eventSceneObj.SetActive(false);
				    resultSceneObj.SetActive(false);
				    loadSceneObj.SetActive(false);
				    opSceneObj.SetActive(false);
				    mainBgObj.SetActive(true);
					// Opens the first help window while helpFlag is false; the flag is set and
					// saved only in screen 20.
					if(helpFlag == false) {
						HelpWindowOpen (0);
					}
                    NaviManager.naviMg.NaviLoopStart();
				    SoundManager.smg.BGMStopToPlay(1, true);
				    AdManager.adMg.AdSetVisibility(true, AdManager.adMg.imobaBannerId);
				    AdManager.adMg.AdSetVisibility(false, AdManager.adMg.mediumId);
				}
				break;

			//OPシーン
			case 15:
				titleSceneObj.SetActive(false);
				menuSceneObj.SetActive(false);
				eventSceneObj.SetActive(false);
				resultSceneObj.SetActive(false);
				loadSceneObj.SetActive(false);
				opSceneObj.SetActive(true);
				mainBgObj.SetActive(false);

				NaviManager.naviMg.NaviClose (0.2f);

				SoundManager.smg.BGMStopToPlay(2, true);
				AdManager.adMg.AdSetVisibility(false, AdManager.adMg.imobaBannerId);
				AdManager.adMg.AdSetVisibility(false, AdManager.adMg.mediumId);
				OpEdManager.oeMg.EventInit();
				break;

			//OPシーン2
			case 20:
				titleSceneObj.SetActive(false);
				menuSceneObj.SetActive(false);
				eventSceneObj.SetActive(true);
				resultSceneObj.SetActive(false);
				loadSceneObj.SetActive(false);
				opSceneObj.SetActive(false);
				mainBgObj.SetActive(false);

                NaviManager.naviMg.NaviClose (0.2f);

				SoundManager.smg.BGMStopToPlay(2, true);
				AdManager.adMg.AdSetVisibility(true, AdManager.adMg.imobaBannerId);
				EventManager.evMg.EventInit();

				// Shows the second help window once and saves helpFlag at once so it survives a
				// quit.
				if (helpFlag == false) {
					HelpWindowOpen (1);
					helpFlag = true;
					PlayerPrefsX.SetBool ("helpFlag", helpFlag);
					PlayerPrefs.Save ();
				}
				break;

			//イベント演出
		    case 25:
				// Shows the event screen without EventInit or a music change, continuing the run
				// already in place.
				titleSceneObj.SetActive(false);
				menuSceneObj.SetActive(false);
				eventSceneObj.SetActive(true);
				resultSceneObj.SetActive(false);
				loadSceneObj.SetActive(false);
				opSceneObj.SetActive(false);
				mainBgObj.SetActive(false);

                NaviManager.naviMg.NaviClose (0.2f);

				AdManager.adMg.AdSetVisibility(true, AdManager.adMg.imobaBannerId);
				break;

            //リザルトシーン
            case 30:
                titleSceneObj.SetActive(false);
                menuSceneObj.SetActive(false);
                eventSceneObj.SetActive(false);
                resultSceneObj.SetActive(true);
                loadSceneObj.SetActive(false);
                opSceneObj.SetActive(false);
                mainBgObj.SetActive(true);
                ResultManager.rslMg.ResultInit();

				break;
        }
    }

	//##メッセージウィンドウ表示
	public void MesWindowOpen(int unLockNumbefore)
    {
        if (mesWinBtn == null) {
            mesWinBtn = mesWinObj.GetComponent<Button> ();
        }
        // The button stays disabled until the gauge tween ends, so the window cannot be dismissed
        // mid-animation.
        mesWinBtn.interactable = false;
        mesWinObj.SetActive(true);

		StartCoroutine(MesWindowBtnCount(unLockNumbefore));
        SoundManager.smg.SEPlay(2, 1.0f);
    }

    IEnumerator MesWindowBtnCount(int unLockNumbefore)
    {
        // Recounts unlocked events the same way LogInit does, giving the tween its end value.
        int unLockEvNum = 0;
		
        float tweenTime = 1.50f;

        for (int i = 0; i < entityEventList.sheets.Count; i++)
        {
            if (eventGroupFlag[i])
            {
                unLockEvNum += entityEventList.sheets[i].list.Count;
            }
        }
        //解放済みのイベント数をカウントしてゲージ増減演出
        iTween.ValueTo(evUnLockGaugeObj, iTween.Hash("from", unLockNumbefore, "to", unLockEvNum, 
			"time", tweenTime, "easetype",iTween.EaseType.linear,
			"onupdate", "GaugeAct", "onupdatetarget", evUnLockGaugeObj));

        yield return new WaitForSeconds(tweenTime);
        mesWinBtn.interactable = true;

        yield break;
    }
	//##メッセージウィンドウ消去
	public void MesWindowClose()
    {
        mesWinObj.SetActive(false);
    }

    //##ログウィンドウ表示
    public void LogWindowOpen()
    {
        SoundManager.smg.SEPlay(1, 1.0f);
        LogManager.lgMg.LogInit();
        logWinObj.SetActive(true);
    }

	//##ログウィンドウ消去
	public void LogWindowClose()
    {
        logWinObj.SetActive(false);
    }

	//##ヒロイン情報ウィンドウ表示
	public void GirlWindowOpen()
    {
        SoundManager.smg.SEPlay(1, 1.0f);
        girlWinObj.SetActive(true);
    }

	//##ヒロイン情報ウィンドウ消去
	public void GirlWindowClose()
    {
        girlWinObj.SetActive(false);
    }

	//##HELPウィンドウ表示
	public void HelpWindowOpen(int num)
	{
		SoundManager.smg.SEPlay(1, 1.0f);
		// Index 0 is the menu help and index 1 the help shown when entering screen 20.
		helpWinObj [num].SetActive (true);
	}

	//##HELPウィンドウ消去
	public void HelpWindowClose(int num)
	{
		helpWinObj [num].SetActive (false);
	}

	//##フェード演出開始
    public void FadeStart(int scNum)
    {
		// Only moves to the main menu or to screens 15 and 20 play the click sound.
		if (scNum == SCENE_ID.MAIN || scNum == 15 || scNum == 20) {
			SoundManager.smg.SEPlay (1, 1.0f);
		}
        StartCoroutine(FadeAct(scNum));
    }

	//##フェード演出
	IEnumerator FadeAct(int scNum)
	{
		// Fades the overlay to opaque, changes screen while it is covered, then fades back and
		// hides it; a negative scNum fades without changing screen, and the whole effect takes
		// twice fadeTime.
		fadeImgObj.SetActive(true);
		iTween.ValueTo(fadeImgObj, iTween.Hash("from", 0, "to", 1, "time", fadeTime, "easetype", iTween.EaseType.linear,
			"onupdate", "FadeColorAdd", "onupdatetarget", fadeImgObj));

		yield return new WaitForSeconds(fadeTime);

		if (scNum >= 0) {
			SceneChange(scNum);
		}
		iTween.ValueTo(fadeImgObj, iTween.Hash("from", 1, "to", 0, "time", fadeTime, "easetype", iTween.EaseType.linear,
			"onupdate", "FadeColorAdd", "onupdatetarget", fadeImgObj));

		yield return new WaitForSeconds(fadeTime);
		fadeImgObj.SetActive(false);
	}

	//##ロード開始(ロード画面の進捗演出)
	public void LoadStart(int scNum)
	{
        if (loadGaugeImg == null) {
            loadGaugeImg = loadGaugeObj.GetComponent<Image>();
        }
        // Reset so the gauge starts empty and does not show the previous load's fill.
        loadGaugeImg.fillAmount = 0.0f;
		SceneChange (5);
		StartCoroutine (LoadAct (scNum));
	}

	IEnumerator LoadAct(int scNum)
	{
		
		// Tweening from 0 to loadTime over loadTime seconds makes each update value the elapsed
		// seconds, passed to LoadGaugeAct on the gauge object.
		iTween.ValueTo(loadGaugeObj, iTween.Hash("from", 0, "to", loadTime, "time", loadTime, "easetype", iTween.EaseType.linear,
			"onupdate", "LoadGaugeAct", "onupdatetarget", loadGaugeObj));

		yield return new WaitForSeconds(loadTime);

		// The target screen appears directly after the wait, without a fade.
		SceneChange (scNum);
	}

	//##主人公名前登録
	public void NameInput(){
		// Empty input keeps the current name; otherwise the new name is adopted and all persistent
		// data is saved with it.
		if (inputTxt.text == string.Empty) {
			sampleNameTxt.text = "名前:" + playerName;
		} else {
			playerName = inputTxt.text;
			sampleNameTxt.text = "名前:" + playerName;
			DataSave ();
		}
	}

	public void DevPageOpen(){
		Application.OpenURL (graphiteSiteURL);
	}

	public void WindowAllClose()
	{
        // Closes every overlay, including both help windows, so helpWinObj needs at least two
        // entries; EndEventPlay calls this before an ending plays.
        MesWindowClose();
        GirlWindowClose();
        LogWindowClose();
		HelpWindowClose(0);
		HelpWindowClose(1);
        LogManager.lgMg.TrophyWindowClose();
        LogManager.lgMg.EndListWindowClose();
	}

	public void TwitterOpen(){
        StartCoroutine(ScreenShootShare());
	}

    IEnumerator ScreenShootShare()
    {
        // The capture is written some frames later, so the old file is removed first and the
        // post waits until the new one exists.
        string texture_url = Application.persistentDataPath + "/" + "screenShot.png";
        File.Delete(texture_url);
        Application.CaptureScreenshot("screenShot.png");

        yield return new WaitForEndOfFrame();

        // The post text holds the current run's day count and the app's store link.
        string context = "一途に恋して" + EventManager.evMg.totalDay + "日目のつぶやき\n" + "#永久ループ\n";
        string url = "Android版:" + gameGoogleURL;

        // Posting happens only on iOS and Android; on other platforms the screenshot is captured
        // and nothing is posted.
        if (Application.platform == RuntimePlatform.IPhonePlayer|| Application.platform == RuntimePlatform.Android)
        {
            // Checks once per frame until the capture file exists.
            while (!File.Exists(texture_url)) {
                yield return null;
            }
            SocialConnector.PostMessage(SocialConnector.ServiceType.Default, context, url, texture_url);
        }

        yield break;
    }

	public void ObjectDestroy(string objTag)
	{
        // Every object carrying the tag is destroyed; Unity removes them at the end of the current
        // frame.
        GameObject[] objects = GameObject.FindGameObjectsWithTag(objTag);
        if (objects != null)
        {
            foreach (GameObject gameObject in objects)
            {
                GameObject.Destroy(gameObject);
            }
        }
	}

}
