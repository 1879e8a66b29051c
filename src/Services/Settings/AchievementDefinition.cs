/*
 * One platform achievement: its id, the type of event that checks it, the sub-kind of check and
 * its threshold (value), with the rating id, templates or tags that some checks read.
 */
using System.Collections.Generic;
using Game.Systems;

namespace Game.Services.Settings
{
	public class AchievementDefinition
	{
		public enum Sub
		{
			None,
			DailyRevs,
			DailyProfit,
			DailyCash,
			DailyPop,
			DailyOfficePop,
			DailyApartmentPop,
			DailyPrestige,
			DailyVisitors,
			DailyUtilPower,
			DailyUtilPhone,
			DailyUtilCable,
			DailyUtilWater,
			DailyUtilGas,
			DailyUtilHVAC,
			DailyTrashOverflow,
			DailyUnitsOld,
			DailyUnitsHappy,
			DailyUnitsVeryHappy,
			DailyMoveoutAge,
			DailyProfitableRestaurants,
			DailyProfitableStores,
			DailyHotelRevenues,
			DailyServiceSuccess,
			BoardStatsFloors,
			BoardStatsTiles,
			BuzzTotalCampaigns,
			BuzzCampaign,
			ConsultantUpgrade,
			ConsultantUpgradeAny,
			HotelReviews,
			LoanRepaid,
			ModDownload,
			ModUse,
			RenovateAll,
			RenovateAny
		}

		public string id;
		public AchievementType type = AchievementType.None;
		public Sub sub = Sub.None;
		public string subid;
		public int value;
		public List<string> templates = new List<string>();
		public TagList tags = new TagList();
	}
}
