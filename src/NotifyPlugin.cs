/*
 * On start, cancels and then reschedules a repeating Android local notification through a Java
 * plugin class. Both calls use the same id, and the interval is given in seconds.
 */
using UnityEngine;

public class NotifyPlugin : MonoBehaviour {


	void Start () {
		CancelNotifyPlugin();
		NotifyPluginAct();
	}



	private void NotifyPluginAct() {
		string  title           = "永久恋愛";
		string  subtitle        = "永久恋愛の時間だ！";
		string  message         = "何度告白しても永久ループが終わらない！";
		int  interval        = 604800; //7日ごと

		AndroidJavaObject localNotification = new AndroidJavaObject("jp.my.localnotifyplugin.localNotification");
		if (localNotification != null) {
			// The arguments go in the order message, subtitle, title, interval, id.
			localNotification.Call("sendNotificationRepeat",  message , subtitle , title , interval,211042); 
		}
	}


	private void CancelNotifyPlugin() {
		int        id = 211042;

		AndroidJavaObject localNotification = new AndroidJavaObject("jp.my.localnotifyplugin.localNotification");							//通知削除
		if (localNotification != null) {
			localNotification.Call ("CancelNotification",id);
		}
	}



}
