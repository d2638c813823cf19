// Stand-in for the ad service: no ads are loaded; it keeps which ads the game shows.
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour {
	public static AdManager adMg;

	public string imobaBannerId = "banner";
	public string mediumId = "medium";
	public List<string> shownAds = new List<string>();

	void Awake() {
		adMg = this;
	}

	public void AdSetVisibility(bool visible, string id) {
		shownAds.Remove(id);
		if (visible) {
			shownAds.Add(id);
		}
	}
}
