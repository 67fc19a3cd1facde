/*
 * Shows one report in full: its decoded text, author, colored status, numbered screenshot links
 * and the reports filed under it as comments. ShowReport fills the fixed fields at once and
 * rebuilds the screenshot list. It then asks the Debugger for reports keyed by this report's id
 * and lists each one as a comment with a vote toggle, as the category list does. Reload re-runs
 * ShowReport with the remembered report one second after a vote. ShowAdd opens the add window as a
 * reply tied to that report's id.
 */
using Beldera.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Linq;
using Popup;
using RestSharp.Contrib;
namespace Beldera.Gameserver.Debugger{

public class UIReportDetail : MonoBehaviour
{
    public TMP_Text description;
    public TMP_Text author;
    public TMP_Text status;
    public UIListViewer comments;
    public UIListViewer screenshots;
    public UIReportAdd addWindow;
    public ScreenshotViewer screenshotViewer;
    /// <summary>
    /// The report on screen; Reload and ShowAdd need ShowReport to have set it.
    /// </summary>
    Report actual;
    public void ShowReport(Report report)
    {
        actual = report;
        description.SetText(HttpUtility.HtmlDecode(report.text));
        author.SetText(report.author);
        status.SetTranslatedText( report.status);
        status.color = report.GetStatusColor();
        screenshots.Empty();
        // Screenshots are labelled img1, img2 and so on in list order; a null list leaves the
        // cleared list empty.
        int i = 1;
        if(report.screenshots!=null)
        foreach (string scr in report.screenshots)
        {
            // Each link captures its own screenshot string and opens the viewer popup on it.
            screenshots.Add("img" + (i++), () => PopupWindow.instance.ShowPopup(screenshotViewer.gameObject, "Screenshot", true, obj =>
              {
                  ScreenshotViewer scrView = obj.GetComponent<ScreenshotViewer>();
                  scrView.ShowScreenshot(scr);
              }, true, false, 0, false));
        }
        // This is the same query as the category view, but it passes this report's id and category
        // 0, and each answer is shown as a comment.
        Debugger.Instance.GetReports((result) =>
        {
            comments.Empty();
            foreach (Report comment in result.reports)
            {
                Report report1 = report;
                Report comment1 = comment;
                // The comment text is HTML-decoded and prefixed by the author's name in bold rich
                // text.
                comments.Add("<b>" + comment1.author + ": </b>" + HttpUtility.HtmlDecode(comment1.text), comment1.votes.Length.ToString(),
                             () =>
                             {
                                 int vote = 0;
                                 // The same toggle as in the category list: 0 if the local user
                                 // already voted, otherwise 1.
                                 if (comment1.votes.Contains(GameserverManager.LocalUser.name))
                                 {
                                     vote = 0;
                                 }
                                 else
                                 {
                                     vote = 1;
                                 }
                                 Debugger.Instance.VoteForReport(comment1.id, GameserverManager.LocalUser.name, vote);
                                 // Invoke finds Reload by name one second later, and Reload
                                 // rebuilds the whole detail view.
                                 Invoke("Reload",1);
                             });
            }
            comments.AutoResize();
        }, report.id, 0);
    }

    void Reload()
    {
        ShowReport(actual);
    }
    public void ShowAdd()
    {
        PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add comment", true, obj =>
              {
                  UIReportAdd addReport = obj.GetComponent<UIReportAdd>();
                  addReport.subreport = actual.id;
                  // The reply title is set from the report name and locked, so the player cannot
                  // edit it.
                  addReport.nameField.text ="Reply to "+actual.name;
                  addReport.nameField.interactable = false;
              }, true, false, 0, false);
    }
}
}
