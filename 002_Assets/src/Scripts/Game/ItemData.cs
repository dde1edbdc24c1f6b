/*
 * Serializable drop entry: item type, id, image name and drop chance.
 */
using UnityEngine;

[System.Serializable]
public class ItemData {
	public int dropItemMstId;
	public ItemType type;
	public int id;
	public string unitImg;
	[Range(0f, 1f)]
	public float dropRate;
}
