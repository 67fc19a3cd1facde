/*
 * Lists the bug reports of one category and lets the player open, vote on or add reports.
 * ShowReports remembers the category, asks the Debugger for reports and rebuilds the list inside
 * the callback. Each row gets an action that opens the detail popup and an action that toggles the
 * local user's vote. After a vote, Reload runs one second later and re-runs ShowReports with the
 * stored category. ShowAdd hands that same category to the add window, so ShowReports has to run
 * first.
 */
using Beldera.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Popup;
using System.Linq;
using PridaVia;

using RestSharp.Contrib;
namespace Beldera.Gameserver.Debugger{
public class UIReportCategory : MonoBehaviour
{

    public UIListViewer buglist;
    public UIReportDetail reportDetail;
    public UIReportAdd addWindow;
    /// <summary>
    /// Category last shown, read by Reload and ShowAdd; it is 0 until ShowReports runs.
    /// </summary>
    int actual;
    public void ShowReports(int category)
    {
        actual = category;
        Debugger.Instance.GetReports((result) =>
        {
            // The list is cleared only when the answer arrives, so the old rows stay visible until
            // then.
            buglist.Empty();
            foreach (Report report in result.reports)
            {
                // The open and vote actions read this per-iteration copy of the report.
                Report report1 = report;
                buglist.Add(report.name, report.status, report.votes.Length.ToString(), report.GetStatusColor(),
                            () => PopupWindow.instance.ShowPopup(reportDetail.gameObject, report1.name, true, obj =>
                     {
                         // The detail component is taken from the object the popup hands back, not
                         // from the reportDetail field.
                         UIReportDetail reportDetail = obj.GetComponent<UIReportDetail>();
                         reportDetail.ShowReport(report1);
                     }, true, false, 0, false),
                            () =>
                            {
                                int vote = 0;
                                // Sends 0 when the local user's name is already among the votes
                                // and 1 otherwise, so each click sends the opposite of the current
                                // state.
                                if (report1.votes.Contains(GameserverManager.LocalUser.name))
                                {
                                    vote = 0;
                                }
                                else
                                {
                                    vote = 1;
                                }
                                Debugger.Instance.VoteForReport(report1.id, GameserverManager.LocalUser.name, vote);
                                // Invoke finds Reload by its name, so renaming Reload stops the
                                // refresh.
                                Invoke("Reload", 1);
                            });
            }
            buglist.AutoResize();
        }, 0, category);
    }
    void Reload()
    {
        ShowReports(actual);
    }
    public void ShowAdd()
    {
        PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add report to {0}|" + PopupWindow.instance.headerText.text, true, obj =>
              {
                  UIReportAdd addReport = obj.GetComponent<UIReportAdd>();
                  addReport.category = actual;
              }, true, false, 0, false);
    }
}
}
