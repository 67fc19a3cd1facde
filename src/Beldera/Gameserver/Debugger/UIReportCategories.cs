/*
 * Fills a list with the server's report categories each time the component is enabled, and
 * clicking a category opens a popup that loads that category's reports.
 */
using Beldera.UI;
using Popup;
using UnityEngine;

namespace Beldera.Gameserver.Debugger
{
    public class UIReportCategories : MonoBehaviour {

        public UIListViewer categoriesList;
        public UIReportCategory categoryDetail;

        public void OnEnable()
        {
            Debugger.Instance.GetCategories((Categories result) => {
                // Přidáno na seznam
                categoriesList.Empty();
                foreach(Category cat in result.categories)
                {
                    // A per-iteration copy gives each click handler its own category.
                    Category cat2 = cat;
                    categoriesList.Add(cat.name, ()=>
                    {
                        // The callback receives the popup object and asks its UIReportCategory to
                        // load reports for the chosen category id.
                        PopupWindow.instance.ShowPopup(categoryDetail.gameObject, cat2.name, true, (GameObject obj)=>
                        {
                            UIReportCategory rc = obj.GetComponent<UIReportCategory>();
                            rc.ShowReports(cat2.id);
                        });
                    });
                }
                categoriesList.AutoResize();
            });
        }
    }
}
