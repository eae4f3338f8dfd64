/*
 * Android input system: a display name, a joystick poll that only calls the base class, the
 * controller config path under FilePaths.RootPath, and static checks for Escape, which Unity
 * reports for the Android back button, pressed or released. The UI checks fire outside gameplay or
 * while a game is loading; the in-game checks fire whenever the state is Playing.
 */
using UnityEngine;

public class FPLAndroidInputSystem : InputSystemBase {

    public override string GetName()
    {
		return "Android Input System";
    }

	protected override void PollForJoystickEvents()
	{
		base.PollForJoystickEvents();
	}

	public static string GetInputDeviceConfigFileName()
	{
		return FilePaths.RootPath + "/controller_android.txt";
	}

    public static bool CheckForBackButtonDownUI()
    {
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// A Playing state that is still loading passes both this test and
			// CheckForBackButtonDownInGame, so one press reports true from both.
			if( GamestateManager.Instance.GetGamestate() != GamestateManager.Gamestate.Playing || GamestateManager.Instance.IsGameLoading() )
			{
				return true;
			}
		}

        return false;
    }

    public static bool CheckForBackButtonDownInGame()
    {
		if ( Input.GetKeyDown( KeyCode.Escape ) &&
			 GamestateManager.Instance.GetGamestate() == GamestateManager.Gamestate.Playing )
        {
            return true;
        }

        return false;
    }
	
    public static bool CheckForBackButtonUpUI()
    {
		if ( Input.GetKeyUp( KeyCode.Escape ) )
		{
			if( GamestateManager.Instance.GetGamestate() != GamestateManager.Gamestate.Playing || GamestateManager.Instance.IsGameLoading() )
			{
				return true;
			}
		}

        return false;
    }

    public static bool CheckForBackButtonUpInGame()
    {
		if ( Input.GetKeyUp( KeyCode.Escape ) &&
			 GamestateManager.Instance.GetGamestate() == GamestateManager.Gamestate.Playing )
        {
            return true;
        }

        return false;
    }

	
}
