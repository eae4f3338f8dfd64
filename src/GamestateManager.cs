using UnityEngine;

public class GamestateManager : GameObjectSingleton<GamestateManager>
{
	/// <summary>
	/// States before LoadLevelComplete are loading ones.
	/// </summary>
	public enum Gamestate
	{
		Boot,
		LoadingLevel,
		LoadLevelComplete,
		Playing,
		Paused
	}

	public bool m_showFPSCounter = false;

	private Gamestate m_gamestate = Gamestate.Boot;
	private Gamestate m_stateBeforePause = Gamestate.Boot;
	private bool m_isGameLoading = false;
	private ActorType m_activePlayer = ActorType.Girl;
	private GameObject m_dynamicObjectsContainer;

	public Gamestate GetGamestate()
	{
		return m_gamestate;
	}

	public void SetGamestate(Gamestate state)
	{
		m_gamestate = state;
	}

	/// <summary>
	/// A zone can load while Playing, so this is kept apart from the game state.
	/// </summary>
	public bool IsGameLoading()
	{
		return m_isGameLoading;
	}

	public void SetGameLoading(bool loading)
	{
		m_isGameLoading = loading;
	}

	/// <summary>
	/// Pausing stops game time and shows the pause menu unless UIManager.DisableShowPauseMenu is
	/// set; unpausing returns to the state from before the pause. Either takes effect at once, so
	/// immediate changes nothing here.
	/// </summary>
	public void SetPaused(bool paused, bool immediate)
	{
		if (paused)
		{
			if (m_gamestate != Gamestate.Paused)
			{
				m_stateBeforePause = m_gamestate;
				m_gamestate = Gamestate.Paused;
			}
			Time.timeScale = 0.0f;
		}
		else
		{
			if (m_gamestate == Gamestate.Paused)
			{
				m_gamestate = m_stateBeforePause;
			}
			Time.timeScale = 1.0f;
		}
		UIManager.ShowPauseMenu(paused);
	}

	/// <summary>
	/// The character the player controls.
	/// </summary>
	public GameObject GetActivePlayer()
	{
		return PlayerManager.GetPlayer(m_activePlayer);
	}

	public void SetActivePlayer(ActorType actor)
	{
		m_activePlayer = actor;
	}

	public GameObject DynamicObjectsContainer
	{
		get
		{
			if (m_dynamicObjectsContainer == null)
			{
				m_dynamicObjectsContainer = new GameObject("DynamicObjects");
			}
			return m_dynamicObjectsContainer;
		}
	}

	public bool ShowFPSCounter
	{
		get { return FPLTestingSettings.ForceShowMemoryAndFPS() || m_showFPSCounter; }
		set { m_showFPSCounter = value; }
	}
}
