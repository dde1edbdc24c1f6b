/*
 * Fills the popup list on the same object with distance-range labels built from ranking reward
 * entries, and keeps a label-to-entry map so the chosen entry can be looked up. InitPopupList
 * clears and rebuilds both the items and the map, hooks the change callback, then starts a
 * coroutine that sets canShow after half a second. GetSelectedModel turns the label from
 * GetCurrentValue back into its entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIPopupList))]
    public class PopupListController : MonoBehaviour
    {
		UIPopupList mList;
		Dictionary<string, EventQuestRankingRewardListModel> popupListDataMap = new Dictionary<string, EventQuestRankingRewardListModel>();

		EventQuestRankingPageController controller;

		bool canShow = false;			// ½é´ü²½°ÌÃÖ¤«¤é°ÜÆ°Over¥¹¥Ô¡¼¥É¤Ç°ÜÆ°¤·¤¿»þ¤ËÍ¥½°¥È¥Ã¥×½é´ü²½¤µ¤ì¤Ê¤¤¤è¤¦¤Ë

		bool initialize = true;
		string firstLabel = string.Empty;

		public void AddToDictionnary(string label, EventQuestRankingRewardListModel value) {
			// Dictionary.Add throws on a repeated label, such as two entries whose distances are
			// both zero and so both give an empty label.
			popupListDataMap.Add(label, value);
		}

		public void InitPopupList (RealtimeRankingModel rankingData, EventQuestRankingPageController c){

			bool isFirst = true;

			controller = c;

			mList = this.GetComponent<UIPopupList>();
			if(mList != null){
				mList.items.Clear();
				popupListDataMap.Clear();
				if (rankingData.rankingRewardList != null) {
					foreach (EventQuestRankingRewardListModel model in rankingData.rankingRewardList) {
						string label = this.GetLabel(model);

						AddToDictionnary(label, model);

						mList.items.Add(label);

						if (isFirst) {
							firstLabel = label;
							isFirst = false;
						}
					}

					mList.value = string.Empty;
					EventDelegate.Add(mList.onChange, new EventDelegate.Callback(OnChangePopupList));
				}
			}
			
			StartCoroutine(InitPop(0.5f));
		}
		
		private IEnumerator InitPop(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			canShow = true;
			OnChangePopupList();
		}

		public string GetLabel(EventQuestRankingRewardListModel rrlm) {

			string result;

			// Example: lower 100 and upper 500 give "100m ~ 500m"; lower 100 alone gives "100m ~";
			// both zero give an empty label.
			if (rrlm.lowerDistance != 0 && rrlm.upperDistance != 0) {
				result = rrlm.lowerDistance + "m ~ " + rrlm.upperDistance + "m";
			} else if(rrlm.lowerDistance != 0){
				result = rrlm.lowerDistance + "m ~";
			} else if(rrlm.upperDistance != 0){
				result = "~ " + rrlm.upperDistance + "m";
			} else {
				result = string.Empty;
			}

			return result;
		}

		public string GetCurrentValue() {
			// The first call returns firstLabel whatever is selected, because initialize is
			// cleared only here.
			if (UIPopupList.current == null || initialize) {
				initialize = false;
				return firstLabel;
			}
			return UIPopupList.current.value;
		}

		public EventQuestRankingRewardListModel GetSelectedModel() {
			
			EventQuestRankingRewardListModel value;

			try {
				// A label missing from the map, such as the empty value set during init, yields
				// null instead of throwing.
				value = popupListDataMap[GetCurrentValue()];
			}
			catch(KeyNotFoundException) {
				// Å¬ÀÚÛòÂÌ¤¬¸«¤Ä¤«¤é¤º¤Ë½é´ü²½²òÊü¤µ¤ì¤ë»þ¤Ç¤¹Í§Íß¤µ¤ó
				value = null;
			}
			return value;
		}

		public void OnChangePopupList() {
			// Changes are ignored until InitPop has waited and set canShow.
			if(!canShow)return;
		}
    }
