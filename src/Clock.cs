/*
 * Reads the system clock every frame and sets the Z rotation of three hand objects, with negative
 * angles turning them clockwise.
 */
using UnityEngine;

public class Clock : MonoBehaviour {

	public int hourNum;
	public int minuteNum;
	public int secondNum;

	int hourAngle;
	int minuteAngle;
	int secondAngle;

	public GameObject hourHandObj;
	public GameObject minuteHandObj;
	public GameObject secondHandObj;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		//現在時刻の取得
		hourNum = System.DateTime.Now.Hour;
		minuteNum = System.DateTime.Now.Minute;
		secondNum = System.DateTime.Now.Second;
		hourAngle = hourNum * -30;
		minuteAngle = minuteNum * -6;
		secondAngle = secondNum * -6;
		//時計の針を回転させる
		hourHandObj.transform.rotation = Quaternion.Euler(0,0,hourAngle + minuteNum*-0.5f);
		minuteHandObj.transform.rotation = Quaternion.Euler(0,0,minuteAngle);
		secondHandObj.transform.rotation = Quaternion.Euler(0,0,secondAngle);
	}
}
