/*
 * Builds a scrollable list of the player's evolution materials, with one cloned row for each entry
 * in the UserEvolutionMaterialDataModel taken from the DataBase singleton. OnEnable loads the
 * model and applies the static PageSettings once, then resets it to DEFAULT_SETTINGS. The
 * evolution button therefore shows only if a caller sets EVOLUTION_SETTINGS just before each
 * enable. Rows are built later, by Update on the first frame after enabling, because OnDisable
 * clears _init. The buttons lead to the evolution base selection page or the unit sale page.
 */
using UnityEngine;

public class EvolutionMaterialPageController : UIControllerBase
{
	public const int DEFAULT_SETTINGS = 0;
	public const int EVOLUTION_SETTINGS = 1;

	public GameObject EvolutionButton;
	public GameObject SaleButton;

	public Camera NGUICamera;

	public GameObject UIGrid;

	public GameObject MaterialBase;

	private int SelectedMaterialId;

	/// <summary>
	/// Filled in OnEnable and read by Init, so Init relies on OnEnable having run first in the same
	/// enable cycle.
	/// </summary>
	private UserEvolutionMaterialDataModel list;
	/// <summary>
	/// Stays false until Init has built the rows; OnDisable clears it so every re-enable rebuilds
	/// the list.
	/// </summary>
	private bool _init;

	/// <summary>
	/// Set by whoever opens this page before it is enabled; OnEnable reads it once and then resets
	/// it.
	/// </summary>
	public static int PageSettings;

	void Awake()
	{
		// A root-level template is replaced by a copy under the grid, because Init clones rows as
		// siblings of the template and destroys every sibling except it.
		if (MaterialBase.transform.parent == null)
		{
			MaterialBase = NGUITools.AddChild(UIGrid.gameObject, MaterialBase);
		}
		if (EvolutionButton != null)
		{
			RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked");
		}
		if (SaleButton != null)
		{
			RegistUIButton(SaleButton, "OnSaleButtonClicked");
		}
	}

	void Start()
	{
	}

	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();

		// Without a template there is nothing to build, so the model is not loaded and
		// PageSettings is not reset.
		if (MaterialBase == null)
		{
			return;
		}
		list = Singleton<DataBase>.Instance.GetModel<UserEvolutionMaterialDataModel>();

		switch (PageSettings)
		{
			case EVOLUTION_SETTINGS:
				EvolutionButton.SetActive(true);
				// In evolution mode the Escape native button also leads to the evolution base
				// selection page.
				RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnEvolutionButtonClicked);

				break;

			default:
				EvolutionButton.SetActive(false);
				break;
		}

		PageSettings = DEFAULT_SETTINGS;
	}

	void OnDisable()
	{
		_init = false;
	}

	void Update()
	{

		// 初期設定
		if (!_init)
		{
			Init();
		}
	}

	void Init()
	{

		_init = true;
		// 初期設定
		// エボリューション素材
		foreach (Transform tf in MaterialBase.transform.parent)
		{
			// Skipping the template keeps it available as the clone source.
			if (tf.gameObject != MaterialBase)
			{
				Destroy(tf.gameObject);
			}
		}

		// エボリューション素材
		for (int i = 0, max = list.userEvolutionMaterialData.Length; i < max; i++) {
			GameObject gameObject = NGUITools.AddChild(MaterialBase.transform.parent.gameObject, MaterialBase);

			if (gameObject != null)
			{
				EvolutionMaterialBaseController controller = gameObject.GetComponent<EvolutionMaterialBaseController>();
				controller.materiaData = list.userEvolutionMaterialData[i];

				// img is used as a format string, and the material's master id is inserted into it
				// to form the sprite name.
				controller.materialBckground.GetComponent<UISprite>().spriteName = string.Format(controller.materiaData.img, controller.materiaData.evolutionMaterialMstId);

				string color;
				// The count picks the colour tag, for example num 30 gives "[ffd11b]30/255[-]".
				// Zero uses the first colour, 1 to 254 the second, and 255 or above (or a negative
				// count) the third.
				if (controller.materiaData.num == 0)
				{
					color = "ffffff";
				}
				else if (controller.materiaData.num > 0 && controller.materiaData.num < 255)
				{
					color = "ffd11b";
				}
				else
				{
					color = "ff0000";
				}

				controller.noteLabel.text = string.Format("[{0}]{1}/255[-]",color,  controller.materiaData.num);
				controller.nameLabel.text = string.Format("{0}", controller.materiaData.name);

				// The template is hidden at the end of Init, so clones made in later builds start
				// inactive and each row is switched on here.
				gameObject.SetActive(true);
			}
		}

		UIGrid.GetComponent<UIGrid>().repositionNow = true;
		MaterialBase.SetActive(false);
		// If the grid's parent has a draggable panel, its scroll position is reset after the
		// rebuild.
		UIDraggablePanel panel = UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
		if (panel != null)
		{
			panel.ResetPosition();

		}

	}

	public void OnEvolutionButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
	}
	public void OnSaleButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask(), null);
	}
}
