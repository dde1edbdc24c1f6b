/*
 * Response wrapping tutorial config.
 */
using System;

[Serializable]
public class TutorialConfigRes : BaseMsgPackDataRes
{
    public TutorialConfigModel tutorialConfig;
}
