/// <summary>
/// Story-kind tutorial step that adds nothing to the base step's fields.
/// </summary>
public class TutorialStoryStep : TutorialStepBase
{
}
