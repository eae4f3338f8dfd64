/*
 * Achievements: one for each finished chapter, with chapter 03 split into a and b, plus insight
 * ones per area and for all.
 */
namespace MIVIRO
{
	public enum Achievement
	{
		FinishedChapter00,
		FinishedChapter01,
		FinishedChapter02,
		FinishedChapter03a,
		FinishedChapter03b,
		FinishedChapter04,
		FinishedChapter05,
		FinishedChapter06,
		FinishedChapter07,
		Insights_Tundra,
		Insights_TundraVillage,
		Insights_IceFloes,
		Insights_Whale,
		Insights_Coastal,
		Insights_Forest,
		Insights_All
	}
}
