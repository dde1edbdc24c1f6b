/*
 * Searches for partners in one of four contexts, each setter putting its own path before
 * "/search_partners" and adding that context's ids, and returns a PartnerListRes.
 */
using System;
using UnityEngine;

public class SearchPartnerRequest: MsgPackDataAPIRetryable {

	public SearchPartnerRequest(): base() {

	}

	/// <summary>
	/// Hides the base Url, so every setter here builds on this fixed path, e.g. SetMassId(5) gives
	/// "/mass/search_partners?mass_id=5".
	/// </summary>
	new public string Url { get { return "/search_partners"; }}

    public void SetQuestId(int questId, int questStepId) {
        setUrl("/battle" + Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId);
	}

    public void SetMassId(int massId) {
        setUrl("/mass" + Url + "?mass_id=" + massId);
    }

    public void SetDayQuestId(int questId, int questStepId) {
        // The second argument is sent as day_quest_difficulty, not as a step id.
        setUrl("/day_quest" + Url + "?day_quest_id=" + questId + "&day_quest_difficulty=" + questStepId);
    }

    public void SetCompetitionQuestId(int questId) {
        setUrl("/competition" + Url + "?competition_quest_id=" + questId);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PartnerListRes>((res) => onSuccess((M)(object)res));
    }

}
