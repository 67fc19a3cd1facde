/*
 * Shows one modal dialog at a time and queues further requests until the current one has faded
 * out. Showing and hiding only set target values, and Update eases overlay alpha and window scale
 * toward them on unscaled time while active. Pressing a button hides the dialog and runs its
 * callback. Once the overlay is nearly transparent, the manager goes inactive and opens the next
 * queued dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

namespace Confirmator
{
    public class ConfirmationManager : MonoBehaviour
    {
        public CanvasGroup overlay;
        /// <summary>
        /// Target overlay alpha, 1 while shown and 0 while fading out. The button handlers treat 0
        /// as already answered.
        /// </summary>
        private float overlayOpacity;
        public RectTransform window;
        private Vector3 windowScale = Vector3.zero;

        public TMP_Text header;
        public TMP_Text text;
        public TMP_Text cancelText;
        public TMP_Text confirmText;
        public TMP_Text okText;

        public RectTransform cofirm;
        public RectTransform ok;
        public RectTransform cancel;

        public float animationSpeed;

        protected Queue<Confirmation> que = new Queue<Confirmation>();
        /// <summary>
        /// True from showing a dialog until its fade completes. Confirm queues requests while it is
        /// set.
        /// </summary>
        public bool isActive;
        protected Action successAction;
        protected Action cancelAction;

        /// <summary>
        /// Assigned in OnEnable, so the most recently enabled manager receives static callers such
        /// as Info.Show.
        /// </summary>
        public static ConfirmationManager instance;

        public void OnEnable()
        {
            instance = this;
        }

        public void Start()
        {
            que = new Queue<Confirmation>();
            // A full step snaps overlay and window to their zero targets, which hides the dialog
            // at startup and clears isActive.
            animateWindow(1f);
        }

        void Update()
        {
            if (isActive)
            {
                // A fixed fraction per frame gives an ease-out. At 0.16 the alpha covers 16% of
                // the remaining gap each frame and never exactly arrives.
                animateWindow(Time.unscaledDeltaTime * animationSpeed);
            }
        }

        protected void animateWindow(float speed)
        {
            if (overlayOpacity >= 1)
                overlay.gameObject.SetActive(true);

            overlay.alpha = Mathf.Lerp(overlay.alpha, overlayOpacity, speed);
            window.localScale = Vector3.Lerp(window.localScale, windowScale, speed);

            // The 0.05 cutoff ends a fade that the lerp alone would never finish. A queued dialog
            // opens in the same frame.
            if (overlay.alpha < 0.05f && overlayOpacity == 0)
            {
                overlay.gameObject.SetActive(false);
                isActive = false;

                if (que.Count != 0)
                {
                    showConfirm(que.Dequeue());
                }
            }
        }

        public void Confirm(string header, string text, string cancelText, string confirmText, Action successCallback, Action cancelCallback)
        {
            this.Confirm(new Confirmation()
            {
                header = header,
                text = text,
                cancelText = cancelText,
                confirmText = confirmText,
                successCallback = successCallback,
                cancelCallback = cancelCallback,
            });
        }

        public void Info(string header, string text, string buttonText, Action buttonCallback = null)
        {
            this.Confirm(new Confirmation()
            {
                header = header,
                text = text,
                cancelText = string.Empty,
                confirmText = buttonText,
                successCallback = buttonCallback,
                cancelCallback = null,
            });
        }

        /// <summary>
        /// Shows the dialog at once if none is active, otherwise queues it in request order.
        /// </summary>
        public void Confirm(Confirmation c)
        {
            if (!isActive)
            {
                showConfirm(c);
            }
            else
            {
                que.Enqueue(c);
            }
        }

        protected void showConfirm(Confirmation c)
        {
            header.SetTranslatedText(c.header);
            text.SetTranslatedText(c.text);
            confirmText.SetTranslatedText(c.confirmText);
            cancelText.SetTranslatedText(c.cancelText);
            okText.SetTranslatedText(c.confirmText);
            successAction = c.successCallback;
            cancelAction = c.cancelCallback;

            // A null cancel callback selects the single OK button, as Info requests do. Otherwise
            // the confirm and cancel pair is shown.
            cancel.gameObject.SetActive(cancelAction != null);
            cofirm.gameObject.SetActive(cancelAction != null);
            ok.gameObject.SetActive(cancelAction == null);

            showConfirm();
        }

        /// <summary>
        /// Shows the dialog as it is set up in the scene, with these button actions.
        /// </summary>
        protected void showConfirm(Action successCallback, Action cancelCallback)
        {
            successAction = successCallback;
            cancelAction = cancelCallback;
            showConfirm();
        }

        /// <summary>
        /// Keeps this dialog drawn over its siblings for as long as it is shown.
        /// </summary>
        protected IEnumerator PermanteFocus()
        {
            // The do-while raises the dialog once even when started while inactive.
            do
            {
                transform.SetAsLastSibling();
                yield return null;
            } while (isActive);
        }

        protected void showConfirm()
        {
            isActive = true;
            overlayOpacity = 1;
            windowScale = Vector3.one;
        }

        protected void hideConfirm()
        {
            overlayOpacity = 0;
            // The window shrinks toward half size, not zero, and the next dialog grows from
            // wherever the fade stopped.
            windowScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        /// <summary>
        /// A press while the dialog already fades out does nothing, so each dialog answers once.
        /// </summary>
        public void confirmHitted()
        {
            if (overlayOpacity == 0)
                return;
            // Hiding first keeps isActive true, so a dialog opened by the callback is queued until
            // this one fades.
            hideConfirm();

            if (successAction != null)
            {
                successAction();
            }
        }

        public void cancelHitted()
        {
            if (overlayOpacity == 0)
                return;
            hideConfirm();

            if (cancelAction != null)
            {
                cancelAction();
            }
        }
    }

    /// <summary>
    /// Describes one dialog. The button text properties turn null into an empty string before it
    /// reaches the labels.
    /// </summary>
    public struct Confirmation
    {
        public string header;
        public string text;

        private string _cancelText;
        private string _confrimText;

        public string cancelText { get { return _cancelText != null ? _cancelText : string.Empty; } set { _cancelText = value; } }
        public string confirmText { get { return _confrimText != null ? _confrimText : string.Empty; } set { _confrimText = value; } }

        public Action successCallback;
        public Action cancelCallback;
    }
}
