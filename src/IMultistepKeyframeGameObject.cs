/// <summary>
/// Blending by an amount, and stepping to the next or previous object.
/// </summary>
public interface IMultistepKeyframeGameObject<T>
{
	void Blend(float amount);
	void SetNextObject(T obj);
	void SetPrevObject(T obj);
}
