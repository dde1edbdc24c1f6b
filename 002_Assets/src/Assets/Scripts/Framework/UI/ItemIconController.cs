using UnityEngine;

// An item's icon: units (category 1) and materia (8, 88) by their downloaded picture, other items by sprite.
public class ItemIconController : MonoBehaviour
{
	public UITexture ItemTexture;
	public UISprite ItemSprite;
	public GameObject GetIcon;

	public int CategoryId;
	public int ObjectId;
	public string CardImg;
	public string SpriteName;
	// 1: already obtained.
	public int isGet;

	public void Init()
	{
		TextureModel texture = null;
		if (!string.IsNullOrEmpty(CardImg))
		{
			if (CategoryId == 1)
			{
				texture = TextureListModel.GetTextureModel("unit/icon", CardImg + ".png", true);
			}
			else if (CategoryId == 8 || CategoryId == 88)
			{
				texture = TextureListModel.GetTextureModel("item/material", CardImg + ".jpg", true);
			}
		}
		ItemTexture.gameObject.SetActive(texture != null);
		ItemSprite.gameObject.SetActive(texture == null);
		if (texture != null)
		{
			ItemTexture.mainTexture = texture.Texture;
		}
		else
		{
			ItemSprite.spriteName = string.IsNullOrEmpty(SpriteName) ? "item_icon_" + CategoryId : SpriteName;
		}
		GetIcon.SetActive(isGet == 1);
	}

	// Raises the icon's widgets over others by depth.
	public void addDepth(int depth)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.depth += depth;
		}
	}
}
