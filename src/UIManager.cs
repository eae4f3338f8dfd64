/// <summary>
/// Tracks whether the pause menu is shown; a show request gives false while DisableShowPauseMenu is
/// true.
/// </summary>
public class UIManager
{
	public static bool DisableShowPauseMenu = false;

	private static bool s_pauseMenuShowing = false;

	public static bool IsPauseMenuShowing
	{
		get { return s_pauseMenuShowing; }
	}

	public static void ShowPauseMenu(bool show)
	{
		s_pauseMenuShowing = show && !DisableShowPauseMenu;
	}
}
