/*
 * Holds per-step tutorial data set in the inspector: ids, scene, page, API request and step kind.
 */
using UnityEngine;

public class TutorialStepBase : MonoBehaviour
{
	public int id;

	public int step_id;

	public int sub_step_id;

	public string scene;

	public string page;

	public MsgPackDataAPI api;

	public StepType type;

	public enum StepType
	{
		Story,
		Dialog,
		Battle,
		Enhance,
		Envolve,
		Summon
	}
}
