/*
 * Counts frames per Time.time second; Update must run once per frame, and FPS holds the last
 * finished second's count.
 */
using UnityEngine;

public class FPLFPSCounter {

	private int _fps;

	public int FPS{
		get{return _fps;}
	}

	private int _framesSinceLastSecond = 0;
	private float _lastSecond = 0;

	public void Update() {
		if( Time.time > _lastSecond + 1 )
		{
			_fps = _framesSinceLastSecond;
			_lastSecond = Time.time;
			_framesSinceLastSecond = 0;
		}
		else
		{
			_framesSinceLastSecond++;
		}
	}

}
