using UnityEngine;

/// <summary>
/// Camera script that hands the camera's OnPreRender on to the current movie player.
/// </summary>
public class VideoPreRender : MonoBehaviour
{
	public static MIVIRO.GenericMoviePlayer m_moviePlayer;

	private void OnPreRender()
	{
		if (m_moviePlayer != null)
		{
			m_moviePlayer.OnPreRender();
		}
	}
}
