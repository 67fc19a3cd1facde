/*
 * Shows one popup at a time in a single window kept in the static instance, fading an overlay in
 * and scaling the window up. A request made while a popup is active is queued, unless trace is
 * set. With trace, the current content slides aside and is pushed onto a back stack, and Back (or
 * Escape) slides it back. Hide empties that stack and animates out, and then HideEnd shows the
 * next queued request. The window height fits the content plus the header up to maxSize, and
 * taller content turns on scrolling and the mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;

namespace Popup
{
	public class PopupWindow : MonoBehaviour 
    {
        public enum Direction
        {
            Left,
            Right
        }
        [HideInInspector]
		public static PopupWindow instance;
		public ValAnimator animator;
        public Transform header;
        public TMPro.TMP_Text headerText;
		public Transform content;
		public ScrollRect scrollingArea;
        public Transform window;
        public CanvasGroup overlay;
        public GameObject backButton;
        public GameObject loader;
        public Button[] closeButtons;
        public Mask mask;
        public float maxSize = Screen.height - 100;
        public int defaultWitdh = 670;
        public float headerSize = 100;
        public float animationDuration = 1;
        [System.NonSerialized]
        public static bool isActive;
        [System.NonSerialized]
        public static bool isAnimating;
        /// <summary>
        /// The popup now shown; Hide sets it to null, which changes how the next width is chosen.
        /// </summary>
        private PopupContent actual;
        /// <summary>
        /// Live content object under the content transform: a clone of the requested prefab, or the
        /// object itself when useAsReference is set.
        /// </summary>
        private GameObject actualContent;
        /// <summary>
        /// Requests made while a popup was active without trace; HideEnd shows them one per hide.
        /// </summary>
        readonly Queue<PopupContent> queue = new Queue<PopupContent>();
        /// <summary>
        /// Previous popups that Back can return to, newest on top.
        /// </summary>
        readonly Stack<PopupContent> stackTrace = new Stack<PopupContent>();
        private bool hiding;

        private void OnEnable()
        {
            // Only the first enabled instance becomes the shared window; any later one returns
            // here without registering its close buttons.
            if(instance != null && instance != this)
                return;
            instance = this;
		    window.localScale = Vector3.one * 0.8f;
			overlay.transform.GetComponent<CanvasGroup>().alpha = 0;
			if(animator == null)
			{
                Debug.LogWarning("#PopupWindow# Missing animator to animate window");
			}
            for (int i = 0; i < closeButtons.Length; i++)
            {
                closeButtons[i].onClick.AddListener(Hide);
            }
		}
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }
		public void ShowPopup(GameObject content, string header = "", bool allowScroll = true, System.Action<GameObject> afterLoad = null, bool trace = false, bool useAsReference = false, int width = 0, bool removeLastFromTrace = false)
		{
			// Width is chosen in order: a non-zero argument, then the current popup's width, then
			// defaultWitdh. Example: passing 0 while a 500-wide popup is shown gives 500.
			width = width != 0 ? width : actual == null ? defaultWitdh : actual.width;
			ShowPopup(new PopupContent(content, header, allowScroll, afterLoad, useAsReference, width), trace, removeLastFromTrace);
		}	
        public void Back()
        {
            if(stackTrace.Count > 0)
            {
                var popup = stackTrace.Pop();
                // The popped content slides back in from the left, and the current content slides
                // out and is destroyed.
                ShowInTrace(popup, true);
                if(stackTrace.Count == 0 && backButton != null)
                {
                    backButton.SetActive(false);
                }
            }
            else
            {
                Hide();
            }
        }
        public void ShowPopup(PopupContent popup, bool trace = false, bool removeLastFromTrace = false)
        {
            if(isActive)
            {
                if(trace)
                {
                    // With removeLastFromTrace the current popup is not pushed, and its content is
                    // destroyed after it slides out instead of only being hidden.
                    if(!removeLastFromTrace)
                    {
                        stackTrace.Push(actual);
                    }
                    ShowInTrace(popup, false, removeLastFromTrace);
                    if(backButton != null)
                    {
                        backButton.SetActive(true);
                    }
                }
                else
                {
                    // isActive stays true during the hide animation, so requests made then are
                    // queued as well.
                    queue.Enqueue(popup);
                }
            }
            else
            {
                if(backButton != null)
                {
                    backButton.SetActive(false);
                }
                Show(popup);
            }
        }

        private void ShowInTrace(PopupContent popup, bool fromTrace = false, bool removeLast = false)
        {
            PopupContent old = actual;
            actual = popup;
            SetMask(true);
            // Cleared by the animation callbacks below once the slide ends.
            isAnimating = true; 
            if(fromTrace)
            {
                actual.content.SetActive(true);
                headerText.text = popup.header;
                if(actual.afterLoad != null)
                {
                    // The traced content was wrapped in a container, so afterLoad gets the
                    // container's first child, the object it got originally.
                    actual.afterLoad(actual.content.transform.GetChild(0).gameObject);
                }
                animator.addAnimation(actual.content.transform, new ValueAnimator.Anchors(new Vector2(0, 1), new Vector2(1, 1)), 0.3f, null, 0, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
                animator.addAnimation(old.content.transform, new ValueAnimator.Anchors(new Vector2(1, 1), new Vector2(2, 1)), 0.3f, () =>
                {
                    Destroy(old.content);
                    SetMask(scrollingArea.vertical);
                    isAnimating = false;
                }, 1, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
                 actualContent = popup.content;
            }
            else
            {
                // The old content is wrapped once in a full-width "tracedContent" RectTransform so
                // its anchors can slide it as one unit. old.content now points to the wrapper, and
                // the stack holds the same PopupContent object, so Back later restores the
                // wrapper.
                if(old.content.name != "tracedContent")
                {
                    var tracedContent = new GameObject("tracedContent", typeof(RectTransform));
                    var rTransform = (RectTransform)tracedContent.transform;

                    rTransform.SetParent(content.parent);
                    rTransform.localScale = Vector3.one;
                    rTransform.offsetMin = Vector2.zero;
                    rTransform.offsetMax = Vector2.zero;
                    rTransform.pivot = new Vector2(0, 1);
                    rTransform.sizeDelta = ((RectTransform)content).sizeDelta;
                    rTransform.anchorMin = new Vector2(0, 1);
                    rTransform.anchorMax = new Vector2(1, 1);
                    old.content.transform.SetParent(rTransform);
                    old.content = rTransform.gameObject;
                }
                // Slides the old content one width to the left, to anchors -1..0, then destroys it
                // or only hides it so Back can show it again.
                animator.addAnimation(old.content.transform, new ValueAnimator.Anchors(new Vector2(-1, 1), new Vector2(0, 1)), 0.3f, () =>
                {
                    if(removeLast)
                        Destroy(old.content);
                    else
                        old.content.SetActive(false);
                    
                    SetMask(scrollingArea.vertical);
                    isAnimating = false;
                }, 1, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);

                // Keeps the header text already translated for display, so the back path can
                // assign it without translating again.
                old.header = headerText.text;

                ((RectTransform)content).anchorMin = new Vector2(1,1);
                ((RectTransform)content).anchorMax = new Vector2(2,1);

                // Before this, the content holder is parked one width to the right, at anchors
                // 1..2, so the new content can slide in.
                languageExtension.SetTranslatedText(headerText, popup.header);

                if(popup.useAsReference)
                {
                    actualContent = popup.content;
                    var tr = actualContent.transform;
                    tr.SetParent(content);
                    tr.position = Vector3.zero;
                    tr.localScale = Vector3.one;
                }
                else
                {
                    actualContent = Instantiate(popup.content, content);
                }
                // From here on, content refers to the live object rather than the prefab, so the
                // stack and Hide destroy the right object.
                popup.content = actualContent;
                if(popup.afterLoad != null)
                {
                    popup.afterLoad(actualContent);
                }

                // Slides the new content from 1..2 into 0..1 over the same 0.3 seconds as the old
                // one slides out.
                animator.addAnimation(content, new ValueAnimator.Anchors(new Vector2(0, 1), new Vector2(1, 1)), 0.3f, null, 0, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
            }

            var sizeDelta = actualContent.GetComponent<RectTransform>().sizeDelta;
            ((RectTransform)content).sizeDelta = sizeDelta;

            Vector2 size;
            // Example: content 600 high with header 100 and maxSize 980 gives a 700-high window
            // without scrolling, while content 900 gives 980 with scrolling.
            if(sizeDelta.y + headerSize < maxSize)
            {
                size = new Vector2(popup.width, sizeDelta.y + headerSize);
                SetScroll(false);
                // The mask stays on for the slide even without scrolling; the animation callbacks
                // then set it to match scrollingArea.vertical.
                SetMask(true);
            }
            else
            {
                size = new Vector2(popup.width, maxSize);
                SetScroll(true);
            }


            animator.addAnimation(window, new ValueAnimator.Size(size), 0.3f, null, 0, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
        }
        private void SetScroll(bool scroll)
        {
            // Masking follows scrolling: clipping is on only when the content can scroll.
            scrollingArea.vertical = scroll;
            SetMask(scroll);
        }
        private void SetMask(bool enabled)
        {
            mask.enabled = enabled;
            mask.graphic.enabled = enabled;
        }

        private void Show(PopupContent popup)
        {
            // Set first, so any ShowPopup made from afterLoad or during the fade-in is queued.
            isActive = true;
            isAnimating = true;
            actual = popup;
			overlay.gameObject.SetActive(true);
            overlay.alpha = 0;
			overlay.interactable = true;
			animator.addAnimation(overlay.transform, new ValueAnimator.GroupOpacity(1), animationDuration, ()=>
			{
				overlay.alpha = 1;
			    window.localScale = Vector3.one;
                isAnimating = false;
			}, 1, AnimatorCurve.EaseOut, TimeType.RealTime);
		    window.localScale = Vector3.one;

			// Removes the content left over from the previous popup, which HideEnd does not
			// destroy.
			Destroy(actualContent);

            languageExtension.SetTranslatedText(headerText, popup.header);
            if(popup.useAsReference)
            {
                actualContent = popup.content;
                var tr = actualContent.transform;
                tr.SetParent(content);
                tr.position = Vector3.zero;
                tr.localScale = Vector3.one;
            }
            else
            {
                actualContent = Instantiate(popup.content, content);
            }
            popup.content = actualContent;

            var sizeDelta = actualContent.GetComponent<RectTransform>().sizeDelta;
            ((RectTransform)content).sizeDelta = sizeDelta;

            // Unlike the trace path, content plus header exactly equal to maxSize still counts as
            // fitting here and does not scroll.
            if(sizeDelta.y + headerSize <= maxSize)
            {
                ((RectTransform)window).sizeDelta = new Vector2(popup.width, sizeDelta.y + headerSize);
                SetScroll(false);
            }
            else
            {
                ((RectTransform)window).sizeDelta = new Vector2(popup.width, maxSize);
                SetScroll(true);
            }
            window.gameObject.SetActive(true);
			// The window starts at 0.8 scale and grows to full size while the overlay fades in.
			window.localScale = Vector3.one * 0.8f;
            animator.addAnimation(window, new ValueAnimator.Scale(Vector3.one), animationDuration, null, 0, AnimatorCurve.EaseOut, TimeType.RealTime);
            // afterLoad runs last, after the content has been placed and sized.
            if(popup.afterLoad != null)
            {
                popup.afterLoad(actualContent);
            }
        }

		public void Hide()
		{
            // Stacked content is destroyed even during a hide already in progress, so a second
            // Hide call still clears the stack.
            while(stackTrace.Count > 0)
            {
                var popup = stackTrace.Pop();
                Destroy(popup.content);
            }

            
            // Stops a second fade-out from starting while one is still running.
            if(hiding)
            {
                return;
            }

            loader.SetActive(false);
            hiding = true;
			overlay.interactable = false;
			actual = null;
			animator.addAnimation(overlay.transform, new ValueAnimator.GroupOpacity(0), animationDuration, null, 0, AnimatorCurve.EaseOut, TimeType.RealTime);
            animator.addAnimation(window, new ValueAnimator.Scale(Vector3.one * 0.8f), animationDuration, () =>
            {	
                // The window closes only when the scale-out ends, so isActive stays true until
                // then.
                HideEnd();				
			}, 1, AnimatorCurve.EaseOut, TimeType.RealTime);
		}
        /// <summary>
        /// Runs once the scale-out finishes; isActive stays true until then, so requests during the
        /// hide are queued, and the first one queued shows now.
        /// </summary>
        void HideEnd()
        {
            hiding = false;
            window.gameObject.SetActive(false);
			overlay.gameObject.SetActive(false);
            isActive = false;
            if(queue.Count > 0)
            {
                // isActive is false again at this point, so ShowPopup takes the direct Show path.
                ShowPopup(queue.Dequeue());
            }
        }
	}
	/// <summary>
	/// Holds one popup request. content first holds the prefab or referenced object, and is then
	/// replaced by the live object and, when traced, by its wrapper.
	/// </summary>
	public class PopupContent
	{
		public string header;
		public GameObject content;
		public bool allowScroll;
		public System.Action<GameObject> afterLoad;
		public bool useAsReference;
        public int width;
		public PopupContent(GameObject content, string header = "", bool allowScroll = true, System.Action<GameObject> afterLoad = null, bool useAsReference = false, int width = 0)
		{

			this.content = content;
			this.header = header;
			this.allowScroll = allowScroll;
			this.afterLoad = afterLoad;
			this.useAsReference = useAsReference;
            this.width = width;
		}
	}
}
