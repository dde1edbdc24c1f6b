/*
 * Response wrapping a SerifListModel, like SerifListRes.
 */
using System;

[Serializable]
public class TutorialSerifListRes : BaseMsgPackDataRes
{
    public SerifListModel serifList;
}
