/*
 * UI wrapper for one bonus button, made of an icon, a count label and a Button found lazily among
 * its children. setCount renders the count and switches the button's interactivity and the icon's
 * opacity together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Bonusator
{
    public class BonusButton : MonoBehaviour
    {

        public UnityEngine.UI.Image icon;
        public UnityEngine.UI.Text count;

        private UnityEngine.UI.Button _button = null;

        /// <summary>
        /// The first get searches this object and its children. The setter replaces the cached
        /// reference.
        /// </summary>
        public UnityEngine.UI.Button button
        {
            get
            {
                if (_button != null)
                    return _button;
                else
                {
                    return _button = GetComponentInChildren<UnityEngine.UI.Button>();
                }
            }
            set
            {
                _button = value;
            }
        }

        public void setIcon(Sprite i)
        {
            icon.sprite = i;
        }

        public void setCount(int amount)
        {
            // setCount(3) shows "3" with a smaller rich-text "X", enables the button and sets full
            // alpha. Zero or a negative amount shows "0", disables the button and sets alpha to
            // 0.5.
            if(amount > 0)
            {
                count.text = amount + "<size=30>X</size>";
                button.interactable = true;
                var c = icon.color;
                c.a = 1f;
                icon.color = c;
            }
            else
            {
                count.text = "0<size=30>X</size>";
                button.interactable = false;
                var c = icon.color;
                c.a = 0.5f;
                icon.color = c;
            }
        }
    }
}
