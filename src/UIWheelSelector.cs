/*
 * Turns a horizontally snapping ScrollRect into a rotating wheel. Scroll changes rotate
 * rotationCenter and recolor icons by their angle. Once the scroll settles near the snap helper's
 * target page, OnChange reports that page's index, counted from the right end, so index 0 sits at
 * normalized position 1. updateWheel re-enables the component on each scroll change, and Update
 * disables it after invoking, so polling only runs while the wheel moves.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

	public class UIWheelSelector : MonoBehaviour, IEndDragHandler, IBeginDragHandler {

		public ScrollRect moveSource;
		private ScrollRectSnapHelper helper;
		public Transform rotationCenter;
		public float rotationRange;
		public float rotationOffset;
		public SVGImporter.SVGImage[] icons;
		public Gradient color = new Gradient();
		private Transform[] iconsTr;
		private float[] angles;
		private float stepSize;
		public OnWheelChange OnChange;
		public int lastUpdatedFrame;
		public bool forceUpdate;
		
		// Use this for initialization
		void Start () {
			
			helper = moveSource.GetComponent<ScrollRectSnapHelper>();
			// Normalized width of one page; with 4 screens each page spans 0.25.
			stepSize = 1f / helper.NumberOfScreens;
			
			iconsTr = new Transform[icons.Length];
			angles = new float[icons.Length];

			for (int i = 0; i < icons.Length; i++) {
				iconsTr[i] = icons[i].transform;
			}
			
			moveSource.onValueChanged.AddListener(updateWheel);
			// Draws the initial state; forceUpdate then makes the first Update report the page
			// even though lastInvokedPos already starts at 0.
			updateWheel(Vector2.zero);

			forceUpdate = true;
		}

		void OnEnable() {
		}

		public void ForceUpdate() {
			forceUpdate = true;
			Update();
		}

		private void updateWheel(Vector2 v) {
			rotationCenter.eulerAngles = new Vector3(0, 0, (moveSource.horizontalNormalizedPosition * rotationRange + rotationOffset));
			// Page position measured from the right end, used to fade icons more than three pages
			// away to the gradient's start.
			float position = (1f - moveSource.horizontalNormalizedPosition) / stepSize;
			
			for (int i = 0; i < iconsTr.Length; i++) {
				
				// Resets each icon's rotation so icons stay upright while the parent turns.
				iconsTr[i].rotation = Quaternion.identity;
				// 1 when the icon is level with the center on its left, 0 when level on its right,
				// and in between otherwise.
				angles[i] = (180 - Vector2.Angle(new Vector2(1,0), new Vector2(-iconsTr[i].position.x + rotationCenter.position.x, iconsTr[i].position.y - rotationCenter.position.y)))/180;
		
				icons[i].color = color.Evaluate(Mathf.Abs(i - position) > 3 ? 0 : angles[i]);
			}
			
			lastUpdatedFrame = Time.frameCount;
			enabled = true;
		}

		void end() {
			Debug.Log("ending");
		}

		private int lastInvokedPos = 0;
		public bool moving = false;
		
		void Update() {
			if (moveSource == null || helper == null)
				return;
			
			// The clamp matters at normalized position 0: with 4 screens the division gives 4,
			// which becomes the last index 3.
			int sourcePos = Mathf.Min((int)((1f - moveSource.horizontalNormalizedPosition) / stepSize), helper.NumberOfScreens - 1);
			
			// && binds tighter than ||, so forceUpdate alone triggers a call. Otherwise the user
			// must not be dragging, the page must differ from the last report, and the scroll must
			// be within half a page of the helper's target.
			if (!moving && lastInvokedPos != sourcePos && Mathf.Abs(helper.desiredPos - moveSource.horizontalNormalizedPosition) < stepSize * 0.5  || forceUpdate) {
				Debug.Log("invoking  " + sourcePos);
				OnChange.Invoke(sourcePos);
				lastInvokedPos = sourcePos;
				// Stops polling until the next scroll change re-enables the component.
				enabled = false;
				forceUpdate = false;
			}
		}

		public void validatePosition(int position) {
			// Converts a wheel index back into the helper's reversed screen numbering.
			helper.setScreen(helper.NumberOfScreens - position - 1);
		}

		public void OnEndDrag(PointerEventData eventData) {
			moving = false;
		}

		public void OnBeginDrag(PointerEventData eventData) {
			moving = true;
		}
	}
	
	[System.Serializable]
	public class OnWheelChange : UnityEvent<int>
	{
	}
