// Stand-in for iTween, a tweening add-on: linear tweens run as coroutines of the engine stand-in.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class iTween {
	public enum LoopType { none, pingPong }
	public enum EaseType { linear }

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// Sends "onupdate" with the value from "from" to "to" to "onupdatetarget" every frame.
	public static void ValueTo(GameObject target, Hashtable args) {
		float from = Convert.ToSingle(args["from"]);
		float to = Convert.ToSingle(args["to"]);
		GameObject receiver = (GameObject)args["onupdatetarget"];
		Engine.Run(Tween(args, k => receiver.SendMessage((string)args["onupdate"], from + (to - from) * k)));
	}

	// Tweens the alpha of the object's Image or Text.
	public static void FadeTo(GameObject target, Hashtable args) {
		Graphic graphic = target.GetComponent<Graphic>();
		float from = graphic.color.a;
		float to = Convert.ToSingle(args["alpha"]);
		Engine.Run(Tween(args, k => graphic.color.a = from + (to - from) * k));
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Vector3 from = target.transform.position;
		float to = Convert.ToSingle(args["x"]);
		Engine.Run(Tween(args, k => target.transform.position = new Vector3(from.x + (to - from.x) * k, from.y, from.z)));
	}

	private static IEnumerator Tween(Hashtable args, Action<float> step) {
		float time = Convert.ToSingle(args["time"]);
		bool pingPong = args["looptype"] is LoopType loop && loop == LoopType.pingPong;
		float start = Time.time;
		while (true) {
			float k = time > 0f ? (Time.time - start) / time : 1f;
			if (!pingPong && k >= 1f) {
				step(1f);
				yield break;
			}
			step(pingPong ? 1f - Math.Abs(k % 2f - 1f) : k);
			yield return null;
		}
	}
}
