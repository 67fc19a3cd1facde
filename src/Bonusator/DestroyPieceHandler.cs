/*
 * Lets the player delete a polyomino piece by tapping it during a 5-second countdown. action hides
 * gestures, slows time almost to a stop, allows camera dragging and starts the countdown; Update
 * then runs handleRaycast each frame. end runs when a piece is deleted or the countdown finishes,
 * restoring gestures, camera and time and consuming one use if the action was consuming.
 */
using Bonusator;
using Gesturator;
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator {
	public class DestroyPieceHandler : BonusHandler
	{
		public LayerMask mask;
		public bool isActive = false;
		public CircleCamera cameraHandler;
		public GesturatorRoot gesturator;
		public TerrainGenerator generator;
		public GuiCountdown countdown;

		private bool isLastActionConsuming;
		private Transform rayStart;
		private Transform rayEnd;

		private void Start()
		{
			cameraHandler = FindObjectOfType<CircleCamera>();
			gesturator = FindObjectOfType<GesturatorRoot>();
			generator = FindObjectOfType<TerrainGenerator>();
			countdown = FindObjectOfType<GuiCountdown>();
		}

		public override void action(Bonus info, bool consume = true)
		{
			this.info = info;
			isLastActionConsuming = consume;
			gesturator.gameObject.SetActive(false);
			// Slows time to 0.002 so pieces hardly move while the player aims.
			Singleton<TimeScaler, DestroyOnLoad>.Instance.setTime(0.002f, 0.2f, false);
			cameraHandler.dragCamera = true;
			isActive = true;
			countdown.startCountdown(5, "TAP ON POLYOMINO TO DESTROY", end);
		}

		private void Update()
		{
			if (isActive) {
				handleRaycast();
			}
		}

		public void end()
		{
			gesturator.gameObject.SetActive(true);
			cameraHandler.dragCamera = false;
			TimeScaler.resetToGameTime(0.3f);

			if (isLastActionConsuming) {
				consume(1);
			}
			isActive = false;
			countdown.cancelCountdown();
		}

		private Vector3 source;
		/// <summary>
		/// A press that hits a piece records its grandparent transform as the start; later hits
		/// while held set the end, and a miss resets both. On release, a start equal to the end
		/// deletes that piece through its PartHandler and ends the bonus, so the press must last at
		/// least two frames.
		/// </summary>
		public void handleRaycast()
		{
			source = Vector3.zero;
			// A touch counts only in its Moved phase; otherwise the left mouse button is read, and
			// a zero source means no input this frame.
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved) {
				source = Input.GetTouch(0).position;
			} else if (Input.GetMouseButton(0)) {
				source = Input.mousePosition;
			}

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(source);
			if (source != Vector3.zero) {
				if (Physics.Raycast(ray, out hit, 1000, mask)) {
					if (rayStart == null) {
						rayStart = hit.collider.transform.parent.parent;
					} else if (rayStart != this) {
						rayEnd = hit.collider.transform.parent.parent;
					}
				} else {
					rayStart = transform;
					rayEnd = null;
				}
			} else {
				if (rayStart == rayEnd && rayStart != null) {
					PartHandler partHandler = rayStart.GetComponent<PartHandler>();
					partHandler.delete();
					end();
				}
				rayStart = null;
				rayEnd = null;
			}
		}
	}
}
