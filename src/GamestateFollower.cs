/*
 * Activates m_objectToEnable once, on the first frame the GamestateManager singleton exists and
 * its state is LoadLevelComplete or later; later frames return at once.
 */
using UnityEngine;

public class GamestateFollower : MonoBehaviour
{
	private bool m_firedOnce = false;
	public GameObject m_objectToEnable;

	void Update()
	{
		if (m_firedOnce)
			return;

		// if we are >= LoadLevelComplete
		if (GameObjectSingleton<GamestateManager>.HasInstance() && GameObjectSingleton<GamestateManager>.Instance.GetGamestate() >= GamestateManager.Gamestate.LoadLevelComplete)
		{
			m_firedOnce = true;

			if (m_objectToEnable)
				m_objectToEnable.SetActive(true);
		}
	}
}
