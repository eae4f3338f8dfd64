public class PlatformUtils
{
	/// <summary>
	/// Replaces the label's key with its localised text.
	/// </summary>
	public static void PlatformLocalize(UILabel label)
	{
		label.text = Game.Acquire<MIVIRO.Localization>().GetString(label.text);
	}
}
