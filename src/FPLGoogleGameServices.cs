/*
 * On Start, starts Google Play Game Services sign-in through the Prime31 plugin with debug logging
 * when no player is signed in. Separately, it maps game achievements to Play achievement ID
 * strings. The static authenticated flag is never changed here.
 */
using UnityEngine;

public class FPLGoogleGameServices : MonoBehaviour {

	public static bool authenticated = false;
	
	void Start()
	{
		// An already signed-in player skips both debug logging and authentication.
		if( !Prime31.PlayGameServices.isSignedIn() )
		{
			Prime31.PlayGameServices.enableDebugLog( true );
			Prime31.PlayGameServices.authenticate();
		}
	}
	
	/// <summary>
	/// Each listed achievement returns its constant ID name; any other enum value falls to the
	/// default and returns an empty string rather than throwing, so callers need to check for an
	/// empty result.
	/// </summary>
	public static string ConvertAchievementToGooglePlayID( MIVIRO.Achievement achievement ){
		switch( achievement ){
		case MIVIRO.Achievement.FinishedChapter00 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_00";
		case MIVIRO.Achievement.FinishedChapter01 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_01";
		case MIVIRO.Achievement.FinishedChapter02 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_02";
		case MIVIRO.Achievement.FinishedChapter03a : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_03A";
		case MIVIRO.Achievement.FinishedChapter03b : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_03B";
		case MIVIRO.Achievement.FinishedChapter04 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_04";
		case MIVIRO.Achievement.FinishedChapter05 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_05";
		case MIVIRO.Achievement.FinishedChapter07 : return "ACHIEVEMENT_ID_FINISHED_CHAPTER_07";
		case MIVIRO.Achievement.Insights_Tundra : return "ACHIEVEMENT_ID_INSIGHTS_TUNDRA";
		case MIVIRO.Achievement.Insights_TundraVillage : return "ACHIEVEMENT_ID_INSIGHTS_TUNDRA_VILLAGE";
		case MIVIRO.Achievement.Insights_IceFloes : return "ACHIEVEMENT_ID_INSIGHTS_ICE_FLOES";
		case MIVIRO.Achievement.Insights_Whale : return "ACHIEVEMENT_ID_INSIGHTS_WHALE";
		case MIVIRO.Achievement.Insights_Coastal : return "ACHIEVEMENT_ID_INSIGHTS_COASTAL";
		case MIVIRO.Achievement.Insights_Forest : return "ACHIEVEMENT_ID_INSIGHTS_FOREST";
		case MIVIRO.Achievement.Insights_All : return "ACHIEVEMENT_ID_INSIGHTS_ALL";
		default : return "";
		}
	}
}
