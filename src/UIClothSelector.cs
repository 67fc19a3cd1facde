/*
 * Drives a clothing store screen where the player picks a category, steps through its items on the
 * character and buys locked ones. setSelector loads a category's item list, preselects an item
 * that is already worn and remembers it as entryProduct. next and back move between items the
 * avatar can display, and showItemInStore updates buttons, price, lock visual and promo links.
 * Leaving a category through ResetProductInActualCategory either keeps the tried-on item, asking
 * to buy it if it is unowned and priced, or restores entryProduct. buy sends free items straight
 * to buyConfirmed and unowned priced ones through a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using Beldera.Money;
using Beldera.Persist;
using Beldera.UI;
using Beldera.Wearable2;
using PridaVia;
using Confirmator;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIClothSelector : MonoBehaviour
{
	public MenuCameraPositioner menuCamera;
	public WearableComponent character;

	public Button backButton;
	public Button nextButton;
	public Button buyButton;
	public TMP_Text headerText;
	public TMP_Text priceText;
	public UIListViewer promoLinks;

	[NonSerialized, AdvancedInspector.Inspect]
	public ClothSegment actualCategory;

	[NonSerialized, AdvancedInspector.Inspect]
	Store.Item[] actualList;
	public int selectedPosition = 0;
	Store.Product actualProduct;
	Store.Product entryProduct;

	public OnClothCategoryChange onClothCategoryChange;

	[Serializable]
	public class OnClothCategoryChange : UnityEvent<int>
	{
	}

	[SerializeField]
	public ClothSegment[] categories;
	public RectTransform lockVisual;

	public void Start() {
		backButton.onClick.AddListener(this.back);
		nextButton.onClick.AddListener(this.next);
	}

	public void Awake() {
		// Subscribes to changes of the persisted wearedId value; the handler only logs.
		Singleton<PersistData, DontDestroyOnLoad>.Instance.Subscribe(this.clothChangeLog, "wearedId");
	}

	private void clothChangeLog(Source source) {
		Debug.Log("Clothes changed");
	}

	public void setSelector(int id) {
		setSelector(id, false);
	}

	/// <summary>
	/// Ids outside the range of categories are ignored.
	/// </summary>
	public void setSelector(int id, bool withCallback) {
		if (id >= 0 && id < this.categories.Length) {
			// Before switching away, the item tried on in the previous category is settled.
			if (this.actualCategory != this.categories[id]) {
				this.ResetProductInActualCategory();
			}
			this.actualCategory = this.categories[id];
			// Moves the lock visual vertically to the category's anchor.
			this.lockVisual.anchorMax = new Vector2(this.lockVisual.anchorMax.x, this.actualCategory.anchorY);
			this.lockVisual.anchorMin = new Vector2(this.lockVisual.anchorMin.x, this.actualCategory.anchorY);
			this.menuCamera.id = this.actualCategory.cameraPositionId;
			this.actualList = this.actualCategory.category.childrens.ToArray();
			this.selectedPosition = 0;
			// set first wearedId if present
			for (int i = 0;i< this.actualList.Length; i ++) {
				for(int j = 0; j < this.character.wearedIds.Length; j ++) {
					if(this.character.wearedIds[j] == this.actualList[i].id) {
						this.selectedPosition = i;
					}
				}
			}

			if (this.actualList != null && this.actualList.Length > 0) {
				this.setItemToCharacter(this.actualList[this.selectedPosition]);
				this.showItemInStore(this.actualList[this.selectedPosition]);
				// Remembered as the item to restore if a purchase is declined later.
				this.entryProduct = (Store.Product) this.actualList[this.selectedPosition];
			} else {
				this.entryProduct = null;
			}

			if(withCallback) {
				this.onClothCategoryChange.Invoke(id);
			}
		}
	}

	public void ResetProductInActualCategory () {
		// An item counts as owned when storedCount is nonzero and as free when price parameter 0
		// is zero; only an unowned priced item leads to a buy request.
		if (actualProduct != null && actualProduct.storedCount == 0 && actualProduct.getIntParameter(0) != 0 ) {
			Store.Product productIfNotBuy = entryProduct;
			buy (
				// Set all cloths selected, only if buy request was accepted (or not nessessary).
				() => {
					character.SaveCloths();
				},
				// Restore all cloths if buy request was canceled.
				() => {
					setItemToCharacter(productIfNotBuy);
					character.SaveCloths();
				}
			);	
		} else {
			character.SaveCloths();
		}
	}

	public void next() {
		if (this.actualList != null) {
			// Searches forward for an item the avatar has a definition for; if none is found, the
			// selection stays and the current item is reapplied.
			for (int i = this.selectedPosition + 1; i < this.actualList.Length; i++) {
				if (this.character.cloth.hasItem(this.actualList[i].id)) {
					this.selectedPosition = i;
					break;
				} else {
					CLogger.LogWarningFormat<WearableComponent>("Skipping {0}, missing definition for avatar.", this.actualList[i].name);
				}
			}
			this.setItemToCharacter(this.actualList[this.selectedPosition]);
			this.showItemInStore(this.actualList[this.selectedPosition]);
		}
	}

	public void back() {
		if (this.actualList != null) {
			// Same search as next, run backwards.
			for (int i = this.selectedPosition - 1; i >= 0; i--) {
				if (this.character.cloth.hasItem(this.actualList[i].id)) {
					this.selectedPosition = i;
					break;
				} else {
					CLogger.LogWarningFormat<WearableComponent>("Skipping {0}, missing definition for avatar.", this.actualList[i].name);
				}
			}
			this.setItemToCharacter(this.actualList[this.selectedPosition]);
			this.showItemInStore(this.actualList[this.selectedPosition]);
		}
	}

	public void showItemInStore(Store.Item item) {
		// Next is disabled on the last list item and back on the first.
		this.nextButton.interactable = !(this.selectedPosition + 1 == this.actualList.Length);
		this.backButton.interactable = !(this.selectedPosition == 0);
		this.actualProduct = (Store.Product)item;
		if (this.headerText != null) {
			this.headerText.SetTranslatedText(this.actualProduct.name);
		}else{
			CLogger.LogWarningFormat<WearableComponent>("Assign header to show cloth name.");
		}
		// An item is available when it is free or owned; otherwise the buy button and the lock
		// overlay appear.
		var available = this.actualProduct.getIntParameter(0) == 0  || this.actualProduct.storedCount != 0;
		this.buyButton.gameObject.SetActive(!available);
		this.lockVisual.gameObject.SetActive(!available);

		var characterItem = character.cloth.GetItem(item.id);
		
		if(this.promoLinks != null) {
			// Rebuilt on every selection; each link reports an analytics event naming its source
			// item and then opens its url.
			this.promoLinks.Empty();
			if(characterItem != null && characterItem.promoLinks != null) {
				for(int i = 0; i < characterItem.promoLinks.Length; i++) {
					var link = characterItem.promoLinks[i];
					this.promoLinks.Add(link.icon, link.color, new Action(() => {
						var eventName = "affiliate_click";
						var data = new Dictionary<string, object>();
						data.Add("source", "cloth store");
						data.Add("type", link.icon.name);
						data.Add("url", link.url);
						data.Add("source_id", item.id);
						data.Add("source_name", actualProduct.name);
						Beldera.Gameserver.API.CustomEvent(eventName, data);
						Application.OpenURL(link.url);
					}));
				}
			}
		}

		this.priceText.SetTranslatedText("^ " + this.actualProduct.getIntParameter(0));
	}

	public void setItemToCharacter(Store.Item item) {
		if (item == null)
			return;
		if (this.character.cloth.hasItem(item.id)) {
			this.character.setItem(item.id, true);
		} else {
			CLogger.LogWarningFormat<WearableComponent>("Can't add {0}, missing definition for avatar.", item.name);
		}
	}

	public void buy() {
		this.buy(null, null);
	}

	public void buy(Action confirmed, Action canceled) {
		var product = this.actualProduct;
		// Free items skip the dialog; for owned priced items neither branch runs, so neither
		// callback fires.
		if(this.actualProduct.getIntParameter(0) == 0) {
			this.buyConfirmed(product, confirmed, canceled);
		}else if(this.actualProduct.storedCount == 0) {
			ConfirmationManager.instance.Confirm(this.actualProduct.name, "Are you sure to buy?<br>^ {0}|" + product.getIntParameter(0), "Cancel", "Buy", () => {
				this.buyConfirmed(product, confirmed, canceled);
			}, () => {
				this.buyCanceled(canceled);
			});
		}
	}

	protected void buyConfirmed(Store.Product product, Action confirmed, Action canceled) {
		// Only a successful charge marks the product owned and refreshes the display; a failed
		// charge is handled like a cancel.
		if(MoneyManager.buy (product.getIntParameter(0))) {
			product.storedCount = 1;
			this.showItemInStore(this.actualProduct);		
		
			MenuAnimatorParameterProvider.instance.Deal();
			CLogger.Log("STORE: " + product.name + " was buyed.");
			if(confirmed != null)
				confirmed.Invoke();
		}else{
			if(canceled != null)
				canceled.Invoke();
		}
	}

	protected void buyCanceled(Action canceled) {
		Debug.Log("STORE: Buying of " + this.name + " was canceled.");
		if(canceled != null)
			canceled.Invoke();
	}
}
