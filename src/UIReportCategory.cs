/*
 * Lists the top-level reports of one category and tints each entry by status, and a vote by the
 * local user overrides the server status. Clicking an entry opens a popup where UIReportDetail
 * shows that report.
 */
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.UI;
using Popup;
using UnityEngine;

public class UIReportCategory : MonoBehaviour
{
    public UIListViewer reportsList;
    public UIReportDetail reportDetail;

    private int categoryId;

    /// <summary>
    /// Show all reports of this category.
    /// </summary>
    /// <param name="catId"></param>
    public void ShowReports(int catId)
    {
        categoryId = catId;
        // Requests 0 for subreports and the stored category id.
        Debugger.Instance.GetReports((Reports result) =>
        {
            // Přidáno na seznam
            reportsList.Empty();
            foreach (Report report in result.reports)
            {
                // A per-iteration copy gives each click handler its own report.
                Report report1 = report;
                GameObject newGO = reportsList.Add(report.name, () =>
                {
                    PopupWindow.instance.ShowPopup(reportDetail.gameObject, report1.name, true, (GameObject obj) =>
                    {
                        UIReportDetail detail = obj.GetComponent<UIReportDetail>();
                        detail.ShowReport(report1);
                    });
                }).gameObject;

                // Setting color
                UIListItem listItem = newGO.GetComponent<UIListItem>();

                string[] statuses = { "solved", "solving", "waiting" };
                Color[] srtatusColors = { new Color(1, 1, 1, 0.25f), new Color(1, 0.5f, 0, 0.25f), new Color(0.7f, 0, 0, 0.25f) };

                int status = -1;

                if (report.status != null)
                {
                    // IndexOf gives -1 for unknown status text, and -1 leaves the background
                    // untouched.
                    status = System.Array.IndexOf(statuses, report.status);
                }

                // Votes
                if(report.votes != null)
                foreach(string vote in report.votes)
                {
                        // Votes come as "status,name"; entries that do not split into exactly two
                        // parts are skipped.
                        string[] statusParts = vote.Split(',');
                        if(statusParts.Length != 2)
                        {
                            continue;
                        }
                        // A vote by the local user replaces the status index, and the last
                        // matching vote wins; for example, status "solving" gives 1, but a vote
                        // "0,<local name>" turns it into 0 and the white tint.
                        if(statusParts[1] == GameserverManager.LocalUser.name)
                        {
                            int.TryParse(statusParts[0], out status);
                        }
                }

                if (status >= 0)
                {
                    // Every tint uses alpha 0.25, so the status color stays faint behind the item.
                    listItem.background.color = srtatusColors[status];
                }

            }
            reportsList.AutoResize();
        }, 0, categoryId);
    }
}
