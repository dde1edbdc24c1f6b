/*
 * Shows one materia card: image, a level or name label, an equipped mark and the sale selection
 * state. Callers set the public data fields and then call Init to draw them.
 */
using UnityEngine;

/// <summary>
/// マテリア一枚の表示(マテリア一覧、売却、ユニット詳細の装備欄)
/// </summary>
public class MaterialBaseController : MonoBehaviour
{
	public enum ShowPropertyType
	{
		Level,
		Name,
	}

	/// <summary>
	/// The two label modes in display order, Level first.
	/// </summary>
	public static ShowPropertyType[] DisplayProperties = new ShowPropertyType[]
	{
		ShowPropertyType.Level,
		ShowPropertyType.Name,
	};

	public UITexture MateriaTexture;
	public UILabel LabelProperty;
	public UISprite EquipSprite;
	public UISprite SaleFrameSprite;
	public UILabel LabelSaleIndex;
	public GameObject grayOut;
	public UILabel grayOutReason;

	public MateriaData materiaData;
	public ShowPropertyType showType;
	public bool isInSale;
	public int SaleIdx;

	public void Init()
	{
		// Without data nothing is drawn and the card keeps its previous look.
		if (materiaData == null)
		{
			return;
		}
		TextureModel texture = TextureListModel.GetTextureModel("item/material", materiaData.img + ".jpg", true);
		if (texture != null)
		{
			// A missing texture leaves the previous image in place.
			MateriaTexture.mainTexture = texture.Texture;
		}
		switch (showType)
		{
		case ShowPropertyType.Level:
			// Level 3 of max 10 reads "Lv3/10".
			LabelProperty.text = string.Format("Lv{0}/{1}", materiaData.level, materiaData.maxLevel);
			break;
		case ShowPropertyType.Name:
			LabelProperty.text = materiaData.name;
			break;
		}
		EquipSprite.enabled = materiaData.status == MaterialPageController.STATUS_EQUIP;
		SaleFrameSprite.enabled = isInSale;
		LabelSaleIndex.enabled = isInSale;
		// The index text is set even when hidden, so it is already right if sale mode is turned on
		// later.
		LabelSaleIndex.text = SaleIdx.ToString();
	}
}
