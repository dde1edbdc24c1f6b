using UnityEngine;

// The opening's scenes: stepAnim are shown one after another, each for stepTime seconds or until tapped.
// The last one is destroyed when it ends, which tells the opening page (its LastAnim) that the opening is over.
public class OpController : MonoBehaviour
{
	public GameObject[] stepAnim;
	public float stepTime = 4f;

	private int current = -1;
	private float elapsed;

	private void OnEnable()
	{
		current = -1;
		Next();
	}

	private void Update()
	{
		if (current < 0 || current >= stepAnim.Length)
		{
			return;
		}
		if (stepAnim[current] == null || !stepAnim[current].activeSelf)
		{
			enabled = false;	// skipped: the page has hidden the scenes
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= stepTime)
		{
			Next();
		}
	}

	private void OnClick()
	{
		Next();
	}

	private void Next()
	{
		if (current >= 0 && current < stepAnim.Length && stepAnim[current] != null)
		{
			if (current == stepAnim.Length - 1)
			{
				Destroy(stepAnim[current]);
				current++;
				return;
			}
			stepAnim[current].SetActive(false);
		}
		current++;
		elapsed = 0f;
		if (current < stepAnim.Length && stepAnim[current] != null)
		{
			stepAnim[current].SetActive(true);
		}
	}
}
