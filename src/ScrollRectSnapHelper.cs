/*
 * Awake finds the ScrollRect and defaults the screen count. The drag handlers set a dragging flag
 * that pauses snapping. On release, OnEndDrag picks the nearest screen through setScreen. Each
 * Update then eases horizontalNormalizedPosition toward desiredPos while no drag is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal ScrollRect to one of NumberOfScreens evenly spaced screens once it is not dragged.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnapHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	public int NumberOfScreens;
	public float desiredPos;
	public float snapSpeed = 10f;
	private ScrollRect scrollRect;
	private bool dragging;

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		// Zero or a negative value means one screen per child of the scroll content.
		if (NumberOfScreens <= 0)
		{
			NumberOfScreens = scrollRect.content.childCount;
		}
	}

	void Update()
	{
		if (!dragging && !Mathf.Approximately(scrollRect.horizontalNormalizedPosition, desiredPos))
		{
			// Using unscaledDeltaTime keeps snapping going while Time.timeScale is 0. Each frame
			// covers a fraction of the remaining gap, so the motion slows as it closes in.
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, desiredPos, Time.unscaledDeltaTime * snapSpeed);
		}
	}

	public void setScreen(int screen)
	{
		// Screens map evenly onto 0..1: with 5 screens, screen 2 gives 2/4 = 0.5. The screen
		// number is not clamped.
		desiredPos = NumberOfScreens > 1 ? (float)screen / (NumberOfScreens - 1) : 0f;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		dragging = true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		dragging = false;
		// Rounds to the nearest screen: at position 0.6 with 5 screens, 0.6*4 = 2.4 rounds to 2,
		// giving desiredPos 0.5.
		setScreen(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (NumberOfScreens - 1)));
	}
}
