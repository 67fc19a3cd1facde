/*
 * Binds the scene's BonusButtons to three fixed bonus ids, looked up from the BonusManager found
 * at Start. Each bound button receives the bonus icon, its current count and a click listener that
 * runs the bonus action. updateCounts refreshes the labels later.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Bonusator
{
    public class BonusButtonConnector : MonoBehaviour
    {
        public BonusButton[] buttons;

        public Bonus[] bonuses = null;
        public BonusManager bm;
        private void Start()
        {
            bm = FindObjectOfType<BonusManager>();
            initButtons();
        }

        public void initButtons()
        {
            int i = 0;
            // Button i gets ids[i]. Any buttons beyond the third are left unbound by the break
            // below.
            var ids = new int[] { 17, 19, 21 };

            bonuses = new Bonus[ids.Length];

            foreach (var b in buttons)
            {

                if (i < ids.Length)
                {
                    bonuses[i] = bm.getBonusById(ids[i]);
                    // The per-iteration local lets each lambda capture its own bonus rather than
                    // the shared counter i.
                    var tempB = bonuses[i];
                    b.button.onClick.AddListener(() => { tempB.action(); });
                    b.setIcon(bonuses[i].icon);
                    b.setCount(bonuses[i].getCount());
                }
                else
                {
                    break;
                }
                i++;
            }
        }

        public void updateCounts()
        {
            // Needs initButtons to have run first, since it reads bonuses by the same index as
            // buttons; only the bound buttons are counted.
            for (int i = 0; i < bonuses.Length && i < buttons.Length; i++)
            {
                buttons[i].setCount(bonuses[i].getCount());
            }
        }
    }
}
