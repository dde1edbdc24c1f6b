/*
 * Maps banner buttons to banner records, and banner links to the summon top page. A button's name
 * carries its banner id: SetBannerButtonName writes it and GetBannerModelFromButton parses it
 * back. The GameObject overload of SwitchToSummonPage chains that lookup into the string overload,
 * which turns the banner's link into a series index for SummonTopPagePretask.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace UIControllerBaseWithBanners
{
	public static class UIControllerExtensions
	{
		public static void SetBannerButtonName(this UIControllerBase controller, GameObject bannerButton, BannerInfoModel bannerModel)
		{
			bannerButton.name = string.Format("Banner_Button_{0}", bannerModel.bannerId);
		}

		public static BannerInfoModel GetBannerModelFromButton(this UIControllerBase controller, GameObject bannerButton)
		{
			// The pattern is not anchored, so the id is everything after the first Banner_Button_
			// in the name. A name without that prefix parses as 0, and a non-numeric suffix makes
			// int.Parse throw FormatException.
			Regex regex = new Regex("Banner_Button_(?<bannerId>.*)");
			Match match = regex.Match(bannerButton.name);
			string text = ((!match.Success) ? "0" : match.Groups["bannerId"].Value);
			int bannerId = int.Parse(text);
			return Singleton<DataBase>.Instance.FindModel((BannerInfoModel model) => model.bannerId == bannerId);
		}

		public static void SwitchToSummonPage(this UIControllerBase controller, string summon)
		{
			int? summonHomeSeriesIndex = null;
			// Unrecognized links, including the default passed for a missing banner, select index
			// 1, the same as the chijoukai link.
			switch (summon)
			{
			case "summon_top_page/normal":
				summonHomeSeriesIndex = 0;
				break;
			case "summon_top_page/chijoukai":
				summonHomeSeriesIndex = 1;
				break;
			case "summon_top_page/seireikai":
				summonHomeSeriesIndex = 2;
				break;
			case "summon_top_page/wanokuni":
				summonHomeSeriesIndex = 3;
				break;
			case "summon_top_page/rengoku":
				summonHomeSeriesIndex = 4;
				break;
			case "summon_top_page/tenjoukai":
				summonHomeSeriesIndex = 5;
				break;
			case "summon_top_page/menkai":
				summonHomeSeriesIndex = 6;
				break;
			case "summon_top_page/kishinkai":
				summonHomeSeriesIndex = 7;
				break;
			case "summon_top_page/event":
				summonHomeSeriesIndex = 9999;
				break;
			case "summon_top_page/medal":
				summonHomeSeriesIndex = 8888;
				break;
			default:
				summonHomeSeriesIndex = 1;
				break;
			}
			Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask(summonHomeSeriesIndex, false), null);
		}

		public static void SwitchToSummonPage(this UIControllerBase controller, GameObject bannerButton)
		{
			BannerInfoModel bannerModelFromButton = controller.GetBannerModelFromButton(bannerButton);
			// A banner that can't be found falls back to the default link and so to series index
			// 1.
			controller.SwitchToSummonPage((!(bannerModelFromButton == null)) ? bannerModelFromButton.link : "default");
		}
	}
}
