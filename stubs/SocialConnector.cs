// Stand-in for SocialConnector, the phone's share sheet: there is no network here, so it prints
// what it would post.
using System;

public static class SocialConnector {
	public enum ServiceType { Default }

	public static void PostMessage(ServiceType type, string text, string url, string imagePath) {
		Console.WriteLine("[share] " + text.Replace("\n", " ") + " " + url + " " + imagePath);
	}
}
