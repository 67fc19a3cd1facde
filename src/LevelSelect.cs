/*
 * Runs the level-select menu. It builds one card per configured level in a horizontal strip, pages
 * the strip to the selected level and tints MenuBackground with that level's two colours, easing
 * while the strip settles and blending neighbours while the user drags. A second panel lists store
 * bonus products beside a fixed column of slot buttons, and clicking a bonus puts it into the
 * hovered slot. init builds all of this once, on the first show, and every later method relies on
 * the mb, buttons and bonuses it fills in.
 */
using System.Collections.Generic;
using UnityEngine;
using Levels.App;
using UnityEngine.Advertisements;
using Beldera.JSONBase;
using Beldera.Persist;
using Services;
using UnityEngine.UI;
using AdvancedInspector;

public class LevelSelect : MonoBehaviour {
    [SerializeField]
	public LevelInfo[] levels;

	public bool isActive = false;

	public GameObject levelPrefab;

	public GameObject bonusPrefab;

	public RectTransform levelContainer;

	public RectTransform bonusContainer;	

	/// <summary>
	/// Index into levels of the page being shown; showLevel keeps it within 0..levels.Length-1.
	/// </summary>
	public int selected = 0;

	/// <summary>
	/// Set and cleared by LevelSelectDraggingHandler; while true, Update leaves the strip's
	/// position to the ScrollRect.
	/// </summary>
	public bool dragging = false;

	public ScrollRect levelScroll;

	MenuBackground mb;

	MenuOperations mo;

	public Button prev;

	public Button next;

	public Transform buttonsRoot;

	public GameObject buttonPrefab;

	public Transform buttonAdd;

	public int bonusCategory = 1;

	public int buttonCount = 3;

	public int buttonOffset = 119;

	public LevelSelectState state;

	BonusButtonMenu[] buttons;

	/// <summary>
	/// Index into buttons of the slot that the next clicked bonus fills.
	/// </summary>
	public int buttonHovered = 0;

	/// <summary>
	/// Bonus rows keyed by store item id, so a slot's id looks up its row.
	/// </summary>
	Dictionary<int, LevelSelectBonus> bonuses;

	/// <summary>
	/// Target x for levelContainer: minus the selected index times the card width.
	/// </summary>
	float containerTargetPosition;
    /// <summary>
	/// Start this instance.
	/// 打开选关面板时调用
	/// </summary>
	void Start() {
        Debug.Log("dbg---LevelSelect---Start-");
		show();
		// This runs after show(), whose init() creates the buttons array, so buttonCount must be
		// at least 1.
		buttons[0].hovered = true;
	}

	void OnDestroy() {
	}

	bool initalized;

	void Update() {
		if (isActive) {
			// Position is rounded for the check so the lerp stops once it is within half a unit of the
			// target instead of creeping forever.
			if (Mathf.Round(levelContainer.anchoredPosition.x) != containerTargetPosition && !dragging) {
				levelContainer.anchoredPosition = new Vector3(Mathf.Lerp(levelContainer.anchoredPosition.x, containerTargetPosition, Time.deltaTime * 5), 0f, 0f);
				// Re-sent during the slide so the background returns to the selected level's
				// colours after a drag blend.
				mb.setColor1(levels[selected].background1);
				mb.setColor2(levels[selected].background2);
			}
			
			if (dragging) {
				// horizontalNormalizedPosition 0..1 times the last page index gives a fractional page;
				// e.g. 0.5 with 4 levels gives 1.5, and the fraction blends the colours of the two
				// nearest levels.
				float tsel = levelScroll.horizontalNormalizedPosition * (levels.Length - 1);
				// Clamping keeps min and max valid when the scroll position goes outside 0..1.
				int min = Mathf.Clamp((int)tsel, 0, levels.Length - 1);
				int max = Mathf.Clamp(Mathf.CeilToInt(tsel), 0, levels.Length - 1);
				mb.setColor1(Color.Lerp(levels[min].background1, levels[max].background1, tsel % 1f));
				mb.setColor2(Color.Lerp(levels[min].background2, levels[max].background2, tsel % 1f));
			}
		}
	}
	/// <summary>
	///设置选关场景界面的初始显示
	///加载关卡图文
	/// </summary>
	void init() {
        // The guard keeps repeated show() calls from instantiating a second set of cards and
        // slots.
        if (!initalized) {
			mb = FindObjectOfType<MenuBackground>();
			mo = FindObjectOfType<MenuOperations>();

			// Card i sits at i times the prefab width, so paging to level n means moving the
			// container to -n times that width.
			for (int i = 0; i < levels.Length; i++) {
				GameObject level = Instantiate(levelPrefab);
				level.GetComponentInChildren<Text>().text = levels[i].name;
				level.GetComponentInChildren<Image>().sprite = levels[i].image;
				Button button = level.GetComponentInChildren<Image>().GetComponent<Button>();
				// Every card calls select() without its own index, so it opens the bonus panel for
				// the level already selected.
				button.onClick.AddListener(()=> {
					select();
				});
				level.transform.SetParent(levelContainer);
				level.transform.localPosition = new Vector3(i * levelPrefab.transform.GetComponent<RectTransform>().sizeDelta.x, 0f, 0f);
				level.transform.localScale = Vector3.one;
			}
			initalized = true;
            //-----------bonus---------------------
            Store.StoreManager stm = Store.StoreManager.Instance;
            
            var items = stm.getCategoryById(bonusCategory).childrens;
			int j = 0;
			bonuses = new Dictionary<int, LevelSelectBonus>();
			foreach (Store.Item item in items) {
				// Only products whose productType is BonusProduct become rows. Each row stacks
				// downward by the prefab height plus a 20-unit gap.
				if (item is Store.Product && ((Store.Product)item).productType.Equals("BonusProduct")) {
					var preb = Instantiate(bonusPrefab);
					var lsb = preb.GetComponent<LevelSelectBonus>();
					lsb.levelName.text = item.name;
					preb.transform.Find("Image").GetComponent<Image>().sprite = item.icon;
					preb.transform.SetParent(bonusContainer);
					preb.transform.localPosition = new Vector3(0, -j * (20 + bonusPrefab.transform.GetComponent<RectTransform>().sizeDelta.y), 0);
					preb.transform.localScale = Vector3.one;
					lsb.id = item.id;
					// Dictionary.Add throws if two products share an id.
					bonuses.Add(item.id, lsb);
					preb.GetComponent<Button>().onClick.AddListener(() => {
						bonusClick(lsb);
					});
					j++;
				}
			}

			buttons = new BonusButtonMenu[buttonCount];
			for (int i = 0; i < buttonCount; i++) {
				var prefab = Instantiate(buttonPrefab);
				prefab.transform.SetParent(buttonsRoot);
				// With 3 slots and an offset of 119, the slots sit at 0, -119 and -238, and
				// buttonAdd sits just below them at -357.
				prefab.transform.localPosition = new Vector3(0, -i * buttonOffset, 0);
				prefab.transform.localScale = Vector3.one;
				var bbm = prefab.GetComponent<BonusButtonMenu>(); 
				buttons[i] = bbm;
				prefab.GetComponent<Button>().onClick.AddListener(() => {
					activateButton(bbm);
				});
			}

			buttonAdd.localPosition = new Vector3(0, -buttonCount * buttonOffset, 0);

			restoreSelected();

			hoverSelected();


		}
	}

	public void show() {
        Debug.Log("dbg---LevelSelect---show-");
        init();
		mb.setColor1(levels[selected].background1);
		mb.setColor2(levels[selected].background2);
		isActive = true;
		showLevel(selected);
	}

	public void hide() {
		isActive = false;
		mb.resetBackground();
	}

	public void showNext() {
        Debug.Log("dbg---LevelSelect---showNext-");
        showLevel(selected+1);
	}
	public void showPrev() {
		showLevel(selected-1);
	}

	//加载关卡背景，显示选定关卡。
	public void showLevel(int id) {
        // With 4 levels, showLevel(5) selects 3, so showNext on the last page stays there.
        selected = Mathf.Clamp(id,0,levels.Length-1);
		containerTargetPosition = -selected * levelPrefab.transform.GetComponent<RectTransform>().sizeDelta.x;
        
        prev.interactable = selected > 0;
		next.interactable = selected < levels.Length - 1;
        mb.setColor1(levels[selected].background1);
		mb.setColor2(levels[selected].background2);
	}
	public void back() {
		// From the level page it jumps the bonus clip to its end, queues the show clip backwards
		// from its end, and hides. From the bonus panel it plays the bonus clip with 1f, the
		// reverse of select's -1f, and returns to the level state.
		if (state == LevelSelectState.level) {
            Debug.Log("dbg---LevelSelect---back-");
            Animation an = GetComponent<Animation>();
            an["menuLevelSelectBonus"].speed = 1;
            an["menuLevelSelectBonus"].time = an["menuLevelSelectBonus"].length;
            an.Play("menuLevelSelectBonus");
            var animState = an.PlayQueued("menuLevelSelectShow");
            animState.speed = -1;
            animState.time = an["menuLevelSelectShow"].length;
            hide();
		} else if (state == LevelSelectState.bonuses) {
            Debug.Log("dbg---LevelSelect---back-2");
            mo.playAnim(GetComponent<Animation>(), "menuLevelSelectBonus", 1f);
			state = LevelSelectState.level;
		}
	}
	public void select() {
		if (state == LevelSelectState.level) {
			mo.playAnim(GetComponent<Animation>(), "menuLevelSelectBonus", -1f);
			state = LevelSelectState.bonuses;
		}
	}

	public void activateButton(BonusButtonMenu button) {
		// Resets every row first, so only rows assigned to a slot stay hovered before the clicked
		// slot's row is enlarged.
		hoverSelected();
		for (int i = 0; i < buttons.Length; i++) {
			if (button == buttons[i]) {
				buttonHovered = i;
				buttons[i].hovered = true;
				// An id of -1 marks an empty slot, which has no row.
				if (buttons[i].id != -1) {
					bonuses[buttons[i].id].plusSize = 1.5f;
				}
			} else {
				buttons[i].hovered = false;
			}
		}
	}

	public void bonusClick(LevelSelectBonus bonus) {
		for (int i = 0; i < buttons.Length; i++) {
			// A bonus sits in at most one slot, so any slot already holding it is emptied before
			// it fills the hovered slot.
			if (buttons[i].id == bonus.id) {
				buttons[i].empty();
			}
		}
		buttons[buttonHovered].id = bonus.id;
		// Hover moves to the next slot, wrapping, only if that slot is empty. With 3 slots and
		// slot 2 hovered, it goes to 0 when slot 0 is empty and stays on 2 otherwise.
		buttonHovered = buttons[(buttonHovered + 1) % buttonCount].id != -1 ? buttonHovered : (buttonHovered + 1) % buttonCount;
		activateButton(buttons[buttonHovered]);
	}

	public void addBonus(LevelSelectBonus bonus) {
	
	}

	/// <summary>
	/// Each non-empty slot's id must be a key of bonuses, or the lookup throws.
	/// </summary>
	public void hoverSelected() {
		foreach (var item in bonuses.Values) {
			item.hovered = false;
			item.plusSize = 1f;
		}
		for (int i = 0; i < buttons.Length; i++) {
			if(buttons[i].id != -1)
				bonuses[buttons[i].id].hovered = true;
		}
	}

	private int[] parseSelected() {
		int[] selected = new int[buttonCount];
		for (int i = 0; i < buttons.Length; i++) {
			selected[i] = buttons[i].id;
		}
		return selected;
	}

	private void restoreSelected() {
		
	}

    //跳转到关卡场景
	public void play() {
        // The loader gets the selected level's first background colour before loading its
        // levelName.
        Singleton<Levels.LevelLoader>.Instance.setColor(levels[selected].background1);
		Singleton<Levels.LevelLoader>.Instance.loadLevel(levels[selected].levelName);
	}
}
