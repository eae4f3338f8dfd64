/*
 * Uses the UILabel's text at Start as a localization key, then UpdateLocalization replaces the
 * text with the translated string from that saved key.
 */
using UnityEngine;

public class FPLLocalizeSingleLabel : MonoBehaviour {
	
	private UILabel label;
	private string localizationString = "";
	
	void Start(){
		label = GetComponent<UILabel>();
		localizationString = label.text;
		UpdateLocalization();
	}
	
	public void UpdateLocalization(){
		if( label != null )
		{
			var loca = Game.Acquire< MIVIRO.Localization >();
			label.text = loca.GetString( localizationString );
		}	
	}
}
