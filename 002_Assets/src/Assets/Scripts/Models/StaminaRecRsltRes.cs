/*
 * Response wrapping a stamina recovery result.
 */
using System;

[Serializable]
public class StaminaRecRsltRes : BaseMsgPackDataRes
{
    public StaminaRecRsltModel staminaRecRslt;
}
