using UnityEngine;

// The party being edited: whose it is, which unit is being replaced, the partner shown.
public class PartyRuntimeModel : ScriptableObject
{
	public bool ShowPartner;
	public int UnitDataId;
	public int Uid;
	public bool isFriend;

	public static PartyRuntimeModel Get()
	{
		PartyRuntimeModel model = DataBase.Instance.GetModel<PartyRuntimeModel>();
		if (model == null)
		{
			model = CreateInstance<PartyRuntimeModel>();
			DataBase.Instance.SetModel(model);
		}
		return model;
	}
}
