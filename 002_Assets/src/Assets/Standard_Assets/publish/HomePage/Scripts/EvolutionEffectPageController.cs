/*
 * Builds an evolution result screen each time the page is enabled, after calling the base class's
 * atlas and label setup. ShowEvolveResult reads the selected-unit model and places the unit's dot
 * prefab under UnitParentTrans. It then turns on the background for the unit's attribute and the
 * star transition for its rarity. It fills one material slot per consumed material unit, with
 * sprite names from GetSpriteName. Without a selected-unit model it switches straight to the unit
 * detail page, which StopEvolveEffect also does after hiding the effect.
 */
using System;
using UnityEngine;

public class EvolutionEffectPageController : UIControllerBase
{
    /// <summary>
    /// One background object per attribute code, 1 to 5, in the order fire, water, wind, light,
    /// dark, as ShowEvolveResult maps them.
    /// </summary>
    [Serializable]
    public class AttributeBackground
    {
        public GameObject attributeFire;

        public GameObject attributeWater;

        public GameObject attributeWind;

        public GameObject attributeLight;

        public GameObject attributeDark;
    }

    /// <summary>
    /// Star transition objects chosen by the rarity the unit now has; for example, rarity 3
    /// activates star2to3.
    /// </summary>
    [Serializable]
    public class RareStar
    {
        public GameObject star1to2;

        public GameObject star2to3;

        public GameObject star3to4;

        public GameObject star4to5;

        public GameObject star5to6;
    }

    public GameObject Effect;

    public Transform UnitParentTrans;

    public EvolutionEffectPageController.AttributeBackground attributeBG;

    public EvolutionEffectPageController.RareStar rareStar;

    /// <summary>
    /// materialSprite and materialObject are parallel arrays indexed by the same slot counter, so
    /// entry i of each belongs to the same slot.
    /// </summary>
    public UISprite[] materialSprite;

    public GameObject[] materialObject;

    private void OnEnable()
    {
        base.SetAtlasTexture(false);
        base.SetLabelText(false);
        this.ShowEvolveResult();
    }

    private void ShowEvolveResult()
    {
        UnitSelectedModel model = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        if (model != null)
        {
            GameObject gameObject = NGUITools.AddChild(this.UnitParentTrans.gameObject, model.dotUnit);
            GameObjectUtility.Reset(gameObject);
            // Attribute codes outside 1 to 5 activate no background.
            int attribute = model.unitModel.unitMst.attribute;
            if (attribute != 1)
            {
                if (attribute != 2)
                {
                    if (attribute != 3)
                    {
                        if (attribute != 4)
                        {
                            if (attribute == 5)
                            {
                                this.attributeBG.attributeDark.SetActive(true);
                            }
                        }
                        else
                        {
                            this.attributeBG.attributeLight.SetActive(true);
                        }
                    }
                    else
                    {
                        this.attributeBG.attributeWind.SetActive(true);
                    }
                }
                else
                {
                    this.attributeBG.attributeWater.SetActive(true);
                }
            }
            else
            {
                this.attributeBG.attributeFire.SetActive(true);
            }
            // Only rarities 2 to 6 have a transition; rarity 1 or anything above 6 shows no stars.
            int rarity = model.unitModel.unitMst.rarity;
            switch (rarity)
            {
                case 2:
                    this.rareStar.star1to2.SetActive(true);
                    break;
                case 3:
                    this.rareStar.star2to3.SetActive(true);
                    break;
                case 4:
                    this.rareStar.star3to4.SetActive(true);
                    break;
                case 5:
                    this.rareStar.star4to5.SetActive(true);
                    break;
                case 6:
                    this.rareStar.star5to6.SetActive(true);
                    break;
            }
            // Hides every slot first so that only the slots filled below are visible.
            GameObject[] array = this.materialObject;
            for (int i = 0; i < array.Length; i++)
            {
                GameObject gameObject2 = array[i];
                gameObject2.SetActive(false);
            }
            // Running slot index shared across all material entries.
            int num = 0;
            UnitEvolutionDetailModel model2 = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
            // The materials come from UnitEvolutionDetailModel, a different model from the
            // selected-unit model used above.
            UnitEvolutionMaterialDataModel[] unitLostEvolutionMaterial = model2.unitData.unitMst.unitLostEvolutionMaterial;
            foreach (UnitEvolutionMaterialDataModel unitEvolutionMaterialDataModel in unitLostEvolutionMaterial)
            {
                // Each entry fills one slot per unit it needs. An entry with num 2 followed by one
                // with num 1 fills slots 0, 1 and 2. Both slot arrays must hold at least the total
                // of all num values, or the indexing throws.
                for (int k = 0; k < unitEvolutionMaterialDataModel.num; k++)
                {
                    int attribute2 = unitEvolutionMaterialDataModel.evolutionMaterialMst.attribute;
                    int rarity2 = unitEvolutionMaterialDataModel.evolutionMaterialMst.rarity;
                    string spriteName = this.GetSpriteName(attribute2, rarity2);
                    this.materialSprite[num].spriteName = spriteName;
                    this.materialObject[num].SetActive(true);
                    num++;
                }
            }
            this.Effect.SetActive(true);
        }
        else
        {
            // The same page switch that StopEvolveEffect makes.
            Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(), null);
        }
    }

    /// <summary>
    /// Joins an attribute prefix to a rarity digit, with rarity 3 to 6 mapping to "1" to "4". For
    /// example, attribute 2 with rarity 5 gives "water_3". An unmatched attribute leaves out the
    /// prefix, and an unmatched rarity leaves out the digit.
    /// </summary>
    public string GetSpriteName(int materialAttribute, int materialrarity)
    {
        string text = string.Empty;
        switch (materialAttribute)
        {
            case 1:
                text += "fire_";
                break;
            case 2:
                text += "water_";
                break;
            case 3:
                text += "wind_";
                break;
            case 4:
                text += "bright_";
                break;
            case 5:
                text += "dark_";
                break;
        }
        switch (materialrarity)
        {
            case 3:
                text += "1";
                break;
            case 4:
                text += "2";
                break;
            case 5:
                text += "3";
                break;
            case 6:
                text += "4";
                break;
        }
        return text;
    }

    public void StopEvolveEffect()
    {
        // Hides the effect before leaving for the unit detail page, using the same arguments as
        // the fallback in ShowEvolveResult.
        this.Effect.SetActive(false);
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(), null);
    }
}
