/*
 * Drives one unit card icon: sprites and labels wired in the inspector are filled from plain
 * public fields that hold rarity, attribute, battle type, stats and status flags. Each model-typed
 * property setter copies one kind of data model into those fields, and all but
 * UnitModelNotDrawTexture also swap in the unit icon texture, but no setter redraws anything.
 * Drawing happens in Init, which Update calls every frame until it finishes once; OnDisable clears
 * that flag, so a re-enabled card is redrawn on its next frame. A disable overlay is toggled
 * separately by SetEnable and SetDisable.
 */
using UnityEngine;

public class UnitBaseController : UIControllerBase
{
	public UISprite FrameSprite;
	public UISprite CardBgSprite;
	public UISprite PhaseSprite;
	public UISprite StarSprite;
	public UISprite AttrSprite;
	public UISprite BattleTypeSprite;
	public UISprite PartySprite;
	public UISprite LeaderSprite;
	public UISprite NewSprite;
	public UISprite SoldSprite;
	public UISprite LimitBreakSprite;
	public UISprite PresentSprite;
	public UITexture UnitTexture;
	public UISprite SaleFrameSprite;
    public UISprite SaleBubbleSprite;
	public UILabel LabelSaleIndex;
	public UISprite MedalSprite;
	public UILabel LabelMedalNum;
	public UISprite GoldSprite;
	public UILabel LabelGoldNum;
	public GameObject DisableSprite;
	public UILabel DisableLabel;
	public GameObject grayOutSprite;
	public UILabel grayOutReason;
	/// <summary>
	/// Picks the frame, phase icon and card background in Init; 5 and 6 both use the phase-5
	/// sprites, and any other value matches no case, leaving those sprites as they were.
	/// </summary>
	[Range(1, 5)]
	public int RareDegree = 1;
	/// <summary>
	/// Appended after a literal 0 in the star sprite name, so StarCount 4 gives card_star_s_04, or
	/// card_star_g_04 for a burst unit.
	/// </summary>
	[Range(1, 6)]
	public int StarCount = 1;
	/// <summary>
	/// These enum fields default to 0, which neither BattleType nor UnitAttribute defines, so until
	/// a setter or the inspector assigns them, Init leaves the battle-type and attribute sprites
	/// unchanged.
	/// </summary>
	public UnitBaseController.BattleType type;
	public UnitBaseController.UnitAttribute attr;
	public UnitBaseController.ShowPropertyType showType;
	/// <summary>
	/// Copied from the UnitSimpleModel by the two setters that take one.
	/// </summary>
	public string createDate;
	public string updateDate;
	/// <summary>
	/// When true, Init appends LvSuffixName to the frame sprite name and prints Level; when false,
	/// the level label is blanked.
	/// </summary>
	public bool hasLevel = true;
	/// <summary>
	/// Gates both the party badge and the leader badge in Init.
	/// </summary>
	public bool showParty = true;
	public bool attachEvent = true;
	
	public string LvSuffixName = "_lv";
	public UILabel LabelProperty;
	public UILabel LabelLevel;
	public bool isLeader = false;
	public bool isParty = false;
	public bool isBurst = false;
	public bool isInSale = false;
	public bool isSold = false;
	public bool isNew = false;
	public bool isLimitBreak = false;
	public bool isInPresent = false;
	
	public string Name;
	public string ShortName;
	public string JobName;
	public string TeamName;
	public int Cost = 0;
	public int Level = 0;
	public int Def = 0;
	public int Atk = 0;
	public int Hp = 0;
	public int LimitBreakLevel = 0;
	/// <summary>
	/// SaleMedal and SaleGold are written to their labels on every Init, but those labels are only
	/// visible while isInSale is true.
	/// </summary>
	public int SaleMedal = 0;
	public int SaleGold = 0;
	public int SalePoint = 0;
	/// <summary>
	/// Shown in LabelSaleIndex while the card is on sale, if that label is assigned.
	/// </summary>
	public int SaleIdx = 0;
	/// <summary>
	/// Sprite names set in the inspector; Init chooses one frame, card background and phase icon
	/// per rarity, one battle-type sprite and one attribute sprite.
	/// </summary>
	public string Phase1FrameSpriteName;
	public string Phase2FrameSpriteName;
	public string Phase3FrameSpriteName;
	public string Phase4FrameSpriteName;
	public string Phase5FrameSpriteName;
	
	public string Phase1CardBgSpriteName;
	public string Phase2CardBgSpriteName;
	public string Phase3CardBgSpriteName;
	public string Phase4CardBgSpriteName;
	public string Phase5CardBgSpriteName;
	
	public string Phase1IconSpriteName;
	public string Phase2IconSpriteName;
	public string Phase3IconSpriteName;
	public string Phase4IconSpriteName;
	public string Phase5IconSpriteName;
	
	public string BattleTypeMagicSpriteName;
	public string BattleTypeFarSpriteName;
	public string BattleTypeNearSpriteName;
	public string BattleTypeRecoverySpriteName;
	
	public string AttrDarkSpriteName;
	public string AttrFireSpriteName;
	public string AttrLightSpriteName;
	public string AttrWaterSpriteName;
	public string AttrWindSpriteName;
	
	/// <summary>
	/// Holds every ShowPropertyType member in declaration order; being static, it is shared by all
	/// cards, and Awake's check skips it because that check reads only instance fields.
	/// </summary>
	public static UnitBaseController.ShowPropertyType[] DisplayProperties = new UnitBaseController.ShowPropertyType[]
	{
		UnitBaseController.ShowPropertyType.Name,
		UnitBaseController.ShowPropertyType.Cost,
		UnitBaseController.ShowPropertyType.Def,
		UnitBaseController.ShowPropertyType.Atk,
		UnitBaseController.ShowPropertyType.Hp,
		UnitBaseController.ShowPropertyType.Limitbreak,
		UnitBaseController.ShowPropertyType.JobName,
		UnitBaseController.ShowPropertyType.TeamName
	};
	
	/// <summary>
	/// False until Init has run to its end; Update keeps calling Init while it stays false, and
	/// OnDisable resets it.
	/// </summary>
	private bool _init = false;
	private UnitSimpleModel _unitModel;
	private PresentReceiveModel _presentReceiveModel;
	private UnitMstModel _unitMstModel;
	private PartyUnitModel _partyModel;
	private UnitDetailModel _collectionModel;
	/// <summary>
	/// Numbered from 1 so the integer attribute from a model casts straight to a member; 0 or
	/// anything above 5 matches no case in Init.
	/// </summary>
	public enum UnitAttribute
	{
		Fire = 1,
		Water,
		Wind,
		Light,
		Dark
	}
	
	/// <summary>
	/// Also numbered from 1, matching the integer battleType the model setters cast from.
	/// </summary>
	public enum BattleType
	{
		Near = 1,
		Far,
		Magic,
		Recovery
	}
	
	public enum ShowPropertyType
	{
		Name,
		Cost,
		Def,
		Atk,
		Hp,
		Limitbreak,
		JobName,
		TeamName
	}
	
	/// <summary>
	/// Logs each public instance field of the runtime type whose value is null; value-type fields
	/// such as ints, bools and enums can never be null, so only object and string fields are ever
	/// reported.
	/// </summary>
	private void Awake()
	{
		System.Type type = base.GetType();
		System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
		System.Reflection.FieldInfo[] array = fields;
		for (int i = 0; i < array.Length; i++)
		{
			System.Reflection.FieldInfo fieldInfo = array[i];
			if (fieldInfo.GetValue(this) == null)
			{
				UnityEngine.Debug.Log("Some properties on the inspector is missing! Field name=" + fieldInfo.Name);
			}
		}
	}
	
	/// <summary>
	/// Draws lazily; if Init throws partway through, _init stays false and the draw is retried on
	/// the next frame.
	/// </summary>
	private void Update()
	{
		if (!this._init)
		{
			this.Init();
		}
	}
	
	/// <summary>
	/// Forces a full redraw the next time the card is enabled and updated.
	/// </summary>
	private void OnDisable()
	{
		this._init = false;
	}
	
	/// <summary>
	/// Pushes every field into the UI; it needs FrameSprite, PhaseSprite, StarSprite, LabelLevel,
	/// LabelProperty and the badge, medal and gold widgets to be assigned, while CardBgSprite,
	/// SaleBubbleSprite and LabelSaleIndex may be left empty.
	/// </summary>
	public void Init()
	{
		switch (this.RareDegree)
		{
		case 1:
			this.FrameSprite.spriteName = this.Phase1FrameSpriteName;
			this.PhaseSprite.spriteName = this.Phase1IconSpriteName;
			// The card background is optional: it changes only when both the sprite and its name
			// for this rarity are set.
			if (this.Phase1CardBgSpriteName != null && this.CardBgSprite != null)
			{
				this.CardBgSprite.spriteName = this.Phase1CardBgSpriteName;
			}
			break;
		case 2:
			this.FrameSprite.spriteName = this.Phase2FrameSpriteName;
			this.PhaseSprite.spriteName = this.Phase2IconSpriteName;
			if (this.Phase2CardBgSpriteName != null && this.CardBgSprite != null)
			{
				this.CardBgSprite.spriteName = this.Phase2CardBgSpriteName;
			}
			break;
		case 3:
			this.FrameSprite.spriteName = this.Phase3FrameSpriteName;
			this.PhaseSprite.spriteName = this.Phase3IconSpriteName;
			if (this.Phase3CardBgSpriteName != null && this.CardBgSprite != null)
			{
				this.CardBgSprite.spriteName = this.Phase3CardBgSpriteName;
			}
			break;
		case 4:
			this.FrameSprite.spriteName = this.Phase4FrameSpriteName;
			this.PhaseSprite.spriteName = this.Phase4IconSpriteName;
			if (this.Phase4CardBgSpriteName != null && this.CardBgSprite != null)
			{
				this.CardBgSprite.spriteName = this.Phase4CardBgSpriteName;
			}
			break;
		case 5:
		// Rarity 6 reuses the phase-5 frame, icon and background.
		case 6:
			this.FrameSprite.spriteName = this.Phase5FrameSpriteName;
			this.PhaseSprite.spriteName = this.Phase5IconSpriteName;
			if (this.Phase5CardBgSpriteName != null && this.CardBgSprite != null)
			{
				this.CardBgSprite.spriteName = this.Phase5CardBgSpriteName;
			}
			break;
		}
		if (this.hasLevel)
		{
			// The switch above rewrites the frame name first for rarities 1 to 6, so the suffix is
			// added once per Init: rarity 2 yields Phase2FrameSpriteName followed by _lv.
			this.FrameSprite.spriteName += this.LvSuffixName;
			this.LabelLevel.text = this.Level.ToString();
		}
		else
		{
			this.LabelLevel.text = string.Empty;
		}
		switch (this.attr)
		{
		case UnitBaseController.UnitAttribute.Dark:
			this.AttrSprite.spriteName = this.AttrDarkSpriteName;
			break;
		case UnitBaseController.UnitAttribute.Fire:
			this.AttrSprite.spriteName = this.AttrFireSpriteName;
			break;
		case UnitBaseController.UnitAttribute.Light:
			this.AttrSprite.spriteName = this.AttrLightSpriteName;
			break;
		case UnitBaseController.UnitAttribute.Water:
			this.AttrSprite.spriteName = this.AttrWaterSpriteName;
			break;
		case UnitBaseController.UnitAttribute.Wind:
			this.AttrSprite.spriteName = this.AttrWindSpriteName;
			break;
		}
		switch (this.type)
		{
		case UnitBaseController.BattleType.Magic:
			this.BattleTypeSprite.spriteName = this.BattleTypeMagicSpriteName;
			break;
		case UnitBaseController.BattleType.Far:
			this.BattleTypeSprite.spriteName = this.BattleTypeFarSpriteName;
			break;
		case UnitBaseController.BattleType.Near:
			this.BattleTypeSprite.spriteName = this.BattleTypeNearSpriteName;
			break;
		case UnitBaseController.BattleType.Recovery:
			this.BattleTypeSprite.spriteName = this.BattleTypeRecoverySpriteName;
			break;
		}
		// Burst units get the g star set plus a visible phase icon with its Card_Animation child
		// active; others get the s star set and a hidden phase icon.
		if (this.isBurst)
		{
			this.StarSprite.spriteName = "card_star_g_0" + this.StarCount;
			this.PhaseSprite.enabled = true;
			this.PhaseSprite.transform.FindChild("Card_Animation").gameObject.SetActive(true);
		}
		else
		{
			this.StarSprite.spriteName = "card_star_s_0" + this.StarCount;
			this.PhaseSprite.enabled = false;
			// In the non-burst branch the child is deactivated only if it exists.
			if (this.PhaseSprite.transform.FindChild("Card_Animation"))
			{
				this.PhaseSprite.transform.FindChild("Card_Animation").gameObject.SetActive(false);
			}
		}
		// Only one property is shown at a time; every model setter resets showType to Name, so
		// another choice must be set after the model and before Init.
		switch (this.showType)
		{
		case UnitBaseController.ShowPropertyType.Atk:
			// Recovery units show Atk through the refill template instead of the attack template;
			// both insert the number with string.Format.
			if (this.type == UnitBaseController.BattleType.Recovery)
			{
				this.LabelProperty.text = string.Format(Daldatra.Localization.getText("text_refill_level_count"), this.Atk);
			}
			else
			{
				this.LabelProperty.text = string.Format(Daldatra.Localization.getText("text_attack_level_count"), this.Atk);
			}
			break;
		case UnitBaseController.ShowPropertyType.Def:
			this.LabelProperty.text = string.Format(Daldatra.Localization.getText("text_defense_level_count"), this.Def);
			break;
		case UnitBaseController.ShowPropertyType.Hp:
			// Hp is joined to the localized title with a space rather than formatted into a
			// template.
			this.LabelProperty.text = Daldatra.Localization.getText("text_title_hp") + " " + this.Hp;
			break;
		case UnitBaseController.ShowPropertyType.Cost:
			this.LabelProperty.text = string.Format(Daldatra.Localization.getText("text_cost_count"), this.Cost);
			break;
		case UnitBaseController.ShowPropertyType.Name:
			// ShortName wins whenever it is non-empty, so a stale ShortName left by an earlier
			// setter is shown instead of Name.
			if (!string.IsNullOrEmpty(this.ShortName))
			{
				this.LabelProperty.text = this.ShortName;
			}
			else
			{
				this.LabelProperty.text = this.Name;
			}
			break;
		case UnitBaseController.ShowPropertyType.Limitbreak:
			// The localized prefix is followed directly by the level with no separator, so level 2
			// gives the prefix and then 2.
			this.LabelProperty.text = Daldatra.Localization.getText("text_13_684") + this.LimitBreakLevel;
			break;
		case UnitBaseController.ShowPropertyType.JobName:
			this.LabelProperty.text = this.JobName;
			break;
		case UnitBaseController.ShowPropertyType.TeamName:
			this.LabelProperty.text = this.TeamName;
			break;
		}
		// A leader in the party shows only the leader badge, a plain member shows only the party
		// badge, and showParty false hides both.
		if (this.isParty && !this.isLeader && this.showParty)
		{
			this.PartySprite.enabled = true;
		}
		else
		{
			this.PartySprite.enabled = false;
		}
		if (this.isLeader && this.showParty)
		{
			this.LeaderSprite.enabled = true;
		}
		else
		{
			this.LeaderSprite.enabled = false;
		}
		if (this.isNew)
		{
			this.NewSprite.enabled = true;
		}
		else
		{
			this.NewSprite.enabled = false;
		}
		if (this.isSold)
		{
			this.SoldSprite.enabled = true;
		}
		else
		{
			this.SoldSprite.enabled = false;
		}
		if (this.isLimitBreak)
		{
			this.LimitBreakSprite.enabled = true;
		}
		else
		{
			this.LimitBreakSprite.enabled = false;
		}
		if (this.isInPresent)
		{
			this.PresentSprite.enabled = true;
		}
		else
		{
			this.PresentSprite.enabled = false;
		}
		// SaleBubbleSprite and LabelSaleIndex are null-checked, but the frame, medal and gold
		// widgets are used directly.
		if (this.isInSale)
		{
			this.SaleFrameSprite.enabled = true;
			if (this.SaleBubbleSprite != null)
			{
				this.SaleBubbleSprite.enabled = true;
			}
			if (this.LabelSaleIndex != null)
			{
			    this.LabelSaleIndex.enabled = true;
			    this.LabelSaleIndex.text = this.SaleIdx.ToString();
            }
			this.MedalSprite.enabled = true;
			this.LabelMedalNum.enabled = true;
			this.GoldSprite.enabled = true;
			this.LabelGoldNum.enabled = true;
		}
		else
		{
			this.SaleFrameSprite.enabled = false;
		    if (this.SaleBubbleSprite != null)
		    {
				this.SaleBubbleSprite.enabled = false;
            }
			if (this.LabelSaleIndex != null)
			{
				this.LabelSaleIndex.enabled = false;
			}
			this.MedalSprite.enabled = false;
			this.LabelMedalNum.enabled = false;
			this.GoldSprite.enabled = false;
			this.LabelGoldNum.enabled = false;
		}
		// Label texts are refreshed even when the sale widgets are hidden, so they are already
		// correct if isInSale later turns on.
		this.LabelMedalNum.text = this.SaleMedal.ToString();
		this.LabelGoldNum.text = this.SaleGold.ToString();
		// Set last, so only a complete draw stops Update from calling Init again.
		this._init = true;
	}
	
	/// <summary>
	/// Turns off this object's LongPressTrigger once a drag starts; it stays off until OnPress
	/// reports the release.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		LongPressTrigger component = base.GetComponent<LongPressTrigger>();
		if (component)
		{
			component.enabled = false;
		}
	}
	
	/// <summary>
	/// On release, turns the LongPressTrigger back on, pairing with OnDrag.
	/// </summary>
	private void OnPress(bool pressed)
	{
		if (!pressed)
		{
			LongPressTrigger component = base.GetComponent<LongPressTrigger>();
			if (component)
			{
				component.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Fills the fields from an owned unit and loads its icon; value must not be null. Like every
	/// setter, it does not redraw: call Init afterwards if the card has already been drawn.
	/// </summary>
	public UnitSimpleModel UnitModel
	{
		get
		{
			return this._unitModel;
		}
		set
		{
			this._unitModel = value;
			this.Name = value.unitMst.name;
			this.ShortName = value.unitMst.shortName;
			this.RareDegree = value.unitMst.rarity;
			this.StarCount = value.unitMst.rarity;
			this.Level = value.unitLevel;
			this.Atk = value.attack;
			this.Def = value.defense;
			this.Hp = value.hp;
			this.LimitBreakLevel = value.limitBreakLevel;
			this.TeamName = value.unitMst.teamName;
			this.JobName = value.unitMst.jobName;
			this.Cost = value.unitMst.deckCost;
			// Without sellInfo, the sale amounts keep whatever values an earlier setter left in
			// them.
			if (value.sellInfo != null)
			{
				this.SaleMedal = value.sellInfo.medal;
				this.SaleGold = value.sellInfo.virtualMoney;
				this.SalePoint = value.sellInfo.unitGrowthPoint;
			}
			this.hasLevel = true;
			// Any evolutionLevel above 0 counts as burst; 0 or less does not.
			this.isBurst = ((value.unitMst.evolutionLevel <= 0) ? false : true);
			this.isLeader = ((value.isLeader <= 0) ? false : true);
			this.isParty = value.includeParty;
			this.isNew = value.unitMst.isNew;
			this.isSold = false;
			// Sold when the master sellInfo has any positive price part, for example a medal price
			// of 1 with the other parts at 0.
			if (value.unitMst.sellInfo != null)
			{
				if (value.unitMst.sellInfo.price.unitGrowthPoint > 0 || value.unitMst.sellInfo.price.virtualMoney > 0 || value.unitMst.sellInfo.price.medal > 0)
				{
					this.isSold = true;
				}
			}
			this.isLimitBreak = false;
			// Needs both limitBreakInfo and a positive unit id on the limit-break target.
			if (value.unitMst.limitBreakInfo != null && value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
			{
				this.isLimitBreak = true;
			}
			this.type = (UnitBaseController.BattleType)value.unitMst.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.unitMst.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			this.createDate = value.createDate;
		    this.updateDate = value.updateDate;
			// The icon comes from unit/icon plus the image name and .png; if no texture model is
			// returned, the previous texture stays.
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/icon", value.unitMst.img + ".png", true);
			if (textureModel != null)
			{
				this.UnitTexture.mainTexture = textureModel.Texture;
			}
		}
	}
	
	/// <summary>
	/// Same copy as UnitModel and shares its backing field, but leaves UnitTexture untouched.
	/// </summary>
	public UnitSimpleModel UnitModelNotDrawTexture
	{
		get
		{
			return this._unitModel;
		}
		set
		{
			this._unitModel = value;
			this.Name = value.unitMst.name;
			this.ShortName = value.unitMst.shortName;
			this.RareDegree = value.unitMst.rarity;
			this.StarCount = value.unitMst.rarity;
			this.Level = value.unitLevel;
			this.Atk = value.attack;
			this.Def = value.defense;
			this.Hp = value.hp;
			this.LimitBreakLevel = value.limitBreakLevel;
			this.TeamName = value.unitMst.teamName;
			this.JobName = value.unitMst.jobName;
			this.Cost = value.unitMst.deckCost;
			if (value.sellInfo != null)
			{
				this.SaleMedal = value.sellInfo.medal;
				this.SaleGold = value.sellInfo.virtualMoney;
				this.SalePoint = value.sellInfo.unitGrowthPoint;
			}
			this.hasLevel = true;
			this.isBurst = ((value.unitMst.evolutionLevel <= 0) ? false : true);
			this.isLeader = ((value.isLeader <= 0) ? false : true);
			this.isParty = value.includeParty;
			this.isNew = value.unitMst.isNew;
			this.isSold = false;
			if (value.unitMst.sellInfo != null)
			{
				if (value.unitMst.sellInfo.price.unitGrowthPoint > 0 || value.unitMst.sellInfo.price.virtualMoney > 0 || value.unitMst.sellInfo.price.medal > 0)
				{
					this.isSold = true;
				}
			}
			this.isLimitBreak = false;
			if (value.unitMst.limitBreakInfo != null && value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
			{
				this.isLimitBreak = true;
			}
			this.type = (UnitBaseController.BattleType)value.unitMst.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.unitMst.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			this.createDate = value.createDate;
		    this.updateDate = value.updateDate;
		}
	}
	
	/// <summary>
	/// Fills the fields for a present entry: no level is shown, and the party and leader badges are
	/// off. ShortName, JobName, TeamName, the stats and isSold are left as they were.
	/// </summary>
	public PresentReceiveModel PresentReceiveModel
	{
		get
		{
			return this._presentReceiveModel;
		}
		set
		{
			this._presentReceiveModel = value;
			this.Name = value.name;
			this.RareDegree = value.rarity;
			this.StarCount = value.rarity;
			this.hasLevel = false;
			this.isBurst = ((value.evolutionLevel <= 0) ? false : true);
			this.isLeader = false;
			this.isParty = false;
			// These integer flags count only when exactly 1; for example, 2 reads as false.
			this.isLimitBreak = (value.isLimitBreak == 1);
			this.isInPresent = (value.isPresent == 1);
			this.isNew = (value.isNew == 1);
			
			this.type = (UnitBaseController.BattleType)value.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/icon", value.img + ".png", true);
			if (textureModel != null)
			{
				this.UnitTexture.mainTexture = textureModel.Texture;
			}
		}
	}
	
	/// <summary>
	/// Fills the fields from master data alone: no level, no party or leader badges, and stats and
	/// sale amounts are left as they were.
	/// </summary>
	public UnitMstModel UnitMstModel
	{
		get
		{
			return this._unitMstModel;
		}
		set
		{
			this._unitMstModel = value;
			this.Name = value.name;
			// Because ShortName is set to the full name, the Name property always shows the full
			// name here.
			this.ShortName = value.name;
			this.JobName = value.jobName;
			this.TeamName = value.teamName;
			this.RareDegree = value.rarity;
			this.StarCount = value.rarity;
			this.hasLevel = false;
			this.isBurst = ((value.evolutionLevel <= 0) ? false : true);
			this.isLeader = false;
			this.isParty = false;
			
			this.isSold = false;
			if (value.sellInfo != null)
			{
				if (value.sellInfo.price.unitGrowthPoint > 0 || value.sellInfo.price.virtualMoney > 0 || value.sellInfo.price.medal > 0)
				{
					this.isSold = true;
				}
			}
			// Same limit-break test as the UnitSimpleModel setters, applied to the master model
			// directly.
			this.isLimitBreak = (value.limitBreakInfo != null && value.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0);
			this.isInPresent = value.isPresent;
			this.isNew = value.isNew;
			
			this.type = (UnitBaseController.BattleType)value.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/icon", value.img + ".png", true);
			if (textureModel != null)
			{
				this.UnitTexture.mainTexture = textureModel.Texture;
			}
		}
	}
	
	/// <summary>
	/// Fills the fields from a party unit; sale amounts are zeroed, and the leader and party flags
	/// are cleared even though the model is a party unit.
	/// </summary>
	public PartyUnitModel PartyModel
	{
		get
		{
			return this._partyModel;
		}
		set
		{
			this._partyModel = value;
			this.Name = value.name;
			this.ShortName = value.shortName;
			this.TeamName = value.teamName;
			this.JobName = value.jobName;
			this.RareDegree = value.rarity;
			this.StarCount = value.rarity;
			this.Level = value.unitLevel;
			this.Atk = value.attack;
			this.Def = value.defense;
			this.Hp = value.hp;
			this.LimitBreakLevel = value.limitBreakLevel;
			this.Cost = value.deckCost;
			this.SaleMedal = 0;
			this.SaleGold = 0;
			this.SalePoint = 0;
			this.hasLevel = true;
			// Unlike the other setters, burst here means evolutionLevel exactly 1, so a level of 2
			// is not burst.
			this.isBurst = ((value.evolutionLevel != 1) ? false : true);
			this.isLeader = false;
			this.isParty = false;
			this.type = (UnitBaseController.BattleType)value.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/icon", value.img + ".png", true);
			if (textureModel != null)
			{
				this.UnitTexture.mainTexture = textureModel.Texture;
			}
		}
	}
	
	/// <summary>
	/// Fills the fields from a collection entry. ShortName, JobName, TeamName, LimitBreakLevel,
	/// isBurst and the sold, new, limit-break and present flags keep their previous values.
	/// </summary>
	public UnitDetailModel CollectionModel
	{
		get
		{
			return this._collectionModel;
		}
		set
		{
			this._collectionModel = value;
			this.Name = value.name;
			this.RareDegree = value.rarity;
			this.StarCount = value.rarity;
			this.Level = value.unitLevel;
			this.Atk = value.attack;
			this.Def = value.defense;
			this.Hp = value.hp;
			this.Cost = value.deckCost;
			this.SaleMedal = 0;
			this.SaleGold = 0;
			this.SalePoint = 0;
			// Level is stored, but hasLevel false means Init blanks the level label and leaves the
			// _lv suffix off the frame.
			this.hasLevel = false;
			this.isLeader = false;
			this.isParty = false;
			this.type = (UnitBaseController.BattleType)value.battleType;
			this.attr = (UnitBaseController.UnitAttribute)value.attribute;
			this.showType = UnitBaseController.ShowPropertyType.Name;
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/icon", value.img + ".png", true);
			if (textureModel != null)
			{
				this.UnitTexture.mainTexture = textureModel.Texture;
			}
		}
	}
	
	/// <summary>
	/// Hides the disable overlay and clears its message; this works without Init and is not undone
	/// by it.
	/// </summary>
	public void SetEnable()
	{
		this.DisableLabel.text = string.Empty;
		this.DisableSprite.SetActive(false);
	}
	
	/// <summary>
	/// Shows the disable overlay with the given message; Init never resets it, so only SetEnable
	/// hides it again.
	/// </summary>
	public void SetDisable(string message)
	{
		this.DisableLabel.text = message;
		this.DisableSprite.SetActive(true);
	}
}
