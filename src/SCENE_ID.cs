/// <summary>
/// Scene numbers that Manager.SceneChange takes; MAIN is the menu.
/// </summary>
public static class SCENE_ID {
	public const int MAIN = 10;
}
