/*
 * Response wrapping one story title entry.
 */
using System;

[Serializable]
public class StoryTitleRes : BaseMsgPackDataRes
{
    public StoryMstModel storyTitle;
}
