/*
 * Keeps bug and feedback reports on disk, zips their attachments and uploads them to the issue
 * tracker at RedmineHost, resuming any that were interrupted. DoReport handles a new report in
 * these steps: it adds an IssueReport to Issues, writes the title and description as JSON under
 * Reports/, zips the files from the report's ReportsTemp_ folder through a worker job, deletes the
 * sources and retries the upload until it succeeds. When the main menu loads, GetIssuesFromFiles
 * rebuilds entries from leftover temp folders and zips. DoRestoreReport then resumes each entry
 * from the stage its State records. The Processing flag on each issue keeps two coroutines from
 * working the same issue at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;

public class BackgroundBugReportManager : MonoBehaviour {
    /// <summary>
    /// Shared list of known reports. DoReport and GetIssuesFromFiles add entries, and entries are
    /// removed once uploaded. Issue names serve as keys in the duplicate checks.
    /// </summary>
    public List<IssueReport> Issues;
    public string RedmineHost;
    public string RedmineApiKey;
    public CustomLogger Logger;

    public static readonly string BugsRelativePath = "./Reports/";
    public static readonly string BugsTempRelativePathFormat = "./ReportsTemp_{0}/";
    public static readonly string BugsTempRelativeSearchPattern = "ReportsTemp_*";
    public static readonly string BugAttachmentFilter = "*.zip";
    /// <summary>
    /// Group 3 captures the word characters after ReportsTemp_, so a folder path ending in
    /// ReportsTemp_abc yields the issue name abc.
    /// </summary>
    public static readonly string BugTempFileNameRegex = @"(.*)(ReportsTemp_)(\w+)(\\?)";
    /// <summary>
    /// Group 3 captures the word characters between bug_ and .zip, so a path ending in bug_abc.zip
    /// yields abc, matching the temp folder name.
    /// </summary>
    public static readonly string BugFileNameRegex = @"(.*)(bug_)(\w+)(\.zip)(\\?)";
    public static readonly string BugTempSaveFileName = "SaveFile.save";
    public static readonly string BugTempScreenFileName = "Screenshot.png";
    public static readonly string BugTempLogFileName = "LogFile.txt";
    public static readonly string BugAttachmentExtension = ".zip";
    public static readonly string BugDescriptionExtension = ".txt";
    public static readonly string BugFileNameFormat = "bug_{0}";

    public static readonly string DefaultBugTitle = "[BUG] Anonymous";
    public static readonly string DefaultBugDescription = "NO_DESCRIPTION";
    public static readonly int MaxLengthTitle = 100;
    public static readonly int MaxLengthDescription = 2000;

    /// <summary>
    /// Recovery runs only when the main menu loads. Every issue is handed to RestoreReport, and
    /// those already Processing return at once, so uploads in flight are not started twice.
    /// </summary>
    void OnLevelLoaded() {
        if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.MainMenu) {
            GetIssuesFromFiles();
            Issues.ForEach(i => RestoreReport(i));
        }
    }

    private void GetIssuesFromFiles() {
        // Temp folders are scanned first and marked NotStarted, meaning their files still need
        // zipping. If a zip with the same name also exists, the later duplicate check skips it,
        // and the zip is rebuilt from the temp files.
        string[] dirs = Directory.GetDirectories(".", BugsTempRelativeSearchPattern);
        foreach (string tempDir in dirs)
        {
            string issueName = Regex.Match(tempDir, BugTempFileNameRegex).Groups[3].Value;
            IssueReport issue = new IssueReport() { State = IssueReport.IssueReportState.NotStarted };
            issue.IssueName = issueName;
            issue.Processing = false;
            // An issue already in the list keeps its existing entry and state, so a running report
            // or one that failed earlier this session is not added twice.
            if (Issues.FirstOrDefault(i => i.IssueName == issueName) == null) {
                Issues.Add(issue);
            }
        }

        if (Directory.Exists(BugsRelativePath))
        {
            string[] compressedFiles = Directory.GetFiles(BugsRelativePath, BugAttachmentFilter);
            foreach (string file in compressedFiles)
            {
                string issueName = Regex.Match(file, BugFileNameRegex).Groups[3].Value;
                // A zip without a temp folder was already compressed, so only the upload remains.
                IssueReport issue = new IssueReport() { State = IssueReport.IssueReportState.Compressed };
                issue.IssueName = issueName;
                issue.Processing = false;
                if (Issues.FirstOrDefault(i => i.IssueName == issueName) == null) {
                    Issues.Add(issue);
                }
            }
        }
    }

    /// <summary>
    /// True while any issue other than the GameStarted and GameFinished event reports is being
    /// worked on.
    /// </summary>
    public bool IsReporting() {
        return Issues.FirstOrDefault(i => i.Processing && 
               i.ReportType != BugReporter.ReportType.GameStarted &&
               i.ReportType != BugReporter.ReportType.GameFinished) != null;
    }

    public void StartReport(string[] files, string title, string description, DateTime currentTime, BugReporter.ReportType reportType) {
        StartCoroutine(DoReport(files, title, description, currentTime, reportType));           
    }

    /// <summary>
    /// Creates Reports/ and the temp folder for bugTime. Both must exist before files are copied or
    /// written into them.
    /// </summary>
    public void CheckDirectoryExists(DateTime bugTime) {
        if (!Directory.Exists(BugsRelativePath)) {
            Directory.CreateDirectory(BugsRelativePath);
        }

        if (!Directory.Exists(string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)))) {
            Directory.CreateDirectory(string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)));
        }
    }

    /// <summary>
    /// The three path helpers derive the temp folder from bugTime's stamp. Callers must therefore
    /// pass the same DateTime for every file of one report, as BugReporter does with its single
    /// captured bugTime.
    /// </summary>
    public string GetSaveFileName(DateTime bugTime) {
        return string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)) + BugTempSaveFileName;
    }

    public string GetScreenFileName(DateTime bugTime) {
        return string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)) + BugTempScreenFileName;
    }

    public string GetLogFileName(DateTime bugTime) {
        return string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)) + BugTempLogFileName;
    }

    private IEnumerator DoReport(string[] files, string title, string description, DateTime bugTime, BugReporter.ReportType reportType) {
        CheckDirectoryExists(bugTime);

        IssueReport report = new IssueReport();
        // The report is added and marked Processing before any file work, so IsReporting sees it
        // at once and a restore started meanwhile leaves it alone.
        Issues.Add(report);
        report.ReportType = reportType;
        report.State = IssueReport.IssueReportState.NotStarted;
        string issueName = Utils.GetStringifiedDate(bugTime);
        string fileName = string.Format(BugFileNameFormat, issueName);
        report.IssueName = issueName;
        report.Processing = true;

        string attachmentFileName = fileName + BugAttachmentExtension;
        string titleDescFileName = fileName + BugDescriptionExtension;

        //SAVE Description
        TitleDescriptionJsonScheme titleDescFile = new TitleDescriptionJsonScheme() {
            Title = title,
            Description = description
        };
        string titleDescJson = JsonUtility.ToJson(titleDescFile);
        try
        {
            // The text is written before compressing so an interrupted report can later be resumed
            // with its title and description. If the write fails, the entry stays in Issues but is
            // not processed further in this run.
            File.WriteAllText(BugsRelativePath + titleDescFileName, titleDescJson);
        }
        catch (Exception e)
        {
            Debug.Log("Error on saving description in json" + fileName + ": " + e.Message);
            report.Processing = false;
            yield break;
        }

        //COMPRESS files
        report.State = IssueReport.IssueReportState.Compressing;
        CompressTaskMT compressTask = new CompressTaskMT();
        compressTask.CompressFiles(files, BugsRelativePath + attachmentFileName);

        // The compression job is awaited here, and its Error fields are read only after it is
        // done.
        yield return compressTask.WaitFor();

        if (compressTask.Error)
        {
            Debug.Log("Error on compressing files in bug " + fileName + ": " + compressTask.ErrorMessage);
            // The entry stays in Issues with state Compressing and its temp files intact, so the
            // next main-menu restore zips it again.
            report.Processing = false;
            yield break;
        }
        report.State = IssueReport.IssueReportState.Compressed;

        foreach (string curFile in files)
        {
            File.Delete(curFile);
        }
        // Directory.Delete without the recursive flag throws if anything remains, so files must
        // name every file placed in the temp folder.
        Directory.Delete(string.Format(BugsTempRelativePathFormat, Utils.GetStringifiedDate(bugTime)));

        report.State = IssueReport.IssueReportState.Reporting;
        ReportBugTaskMT reportTask = null;
        // Each attempt uses a new task. A failure waits ten seconds and tries again with no limit,
        // so the coroutine ends only after a successful send.
        do
        {
            reportTask = new ReportBugTaskMT();
            reportTask.SendIssue(RedmineHost, RedmineApiKey,
                title,
                description,
                BugsRelativePath + attachmentFileName);

            yield return reportTask.WaitFor();

            if (reportTask.Error)
            {
                Debug.Log("Error on sending report of bug " + fileName + ": " + reportTask.ErrorMessage);
                yield return new WaitForSeconds(10);
            }
        } while (reportTask.Error);
        report.State = IssueReport.IssueReportState.Reported;

        report.Processing = false;
        // The entry and both files are removed after success, so GetIssuesFromFiles will not find
        // this report again.
        Issues.Remove(report);

        File.Delete(BugsRelativePath + attachmentFileName);
        File.Delete(BugsRelativePath + titleDescFileName);
        Debug.Log("Bug " + fileName + " successfully reported");
    }

    public void RestoreReport(IssueReport report) {
        StartCoroutine(DoRestoreReport(report));
    }

    /// <summary>
    /// Resumes a report from its State. NotStarted or Compressing redo the zip from the temp folder
    /// and fall through as Compressed; Compressed or Reporting go on to the upload.
    /// </summary>
    private IEnumerator DoRestoreReport(IssueReport report)
    {
        if (report.Processing) yield break;
        report.Processing = true;

        string fileName = string.Format(BugFileNameFormat, report.IssueName);
        string attachmentFileName = fileName + BugAttachmentExtension;

        //COMPRESS files (if needed)
        if (report.State == IssueReport.IssueReportState.NotStarted ||
            report.State == IssueReport.IssueReportState.Compressing)
        {
            string tempDir = string.Format(BugsTempRelativePathFormat, report.IssueName);
            // Every file in the temp folder is zipped, because a restored issue carries only its
            // name and state, not a file list.
            string[] filesToCompress = Directory.GetFiles(tempDir);   

            report.State = IssueReport.IssueReportState.Compressing;
            CompressTaskMT compressTask = new CompressTaskMT();
            compressTask.CompressFiles(filesToCompress, BugsRelativePath + attachmentFileName);

            yield return compressTask.WaitFor();

            if (compressTask.Error)
            {
                Debug.Log("Error on compressing files in bug " + fileName + ": " + compressTask.ErrorMessage);
                report.Processing = false;
                yield break;
            }
            report.State = IssueReport.IssueReportState.Compressed;

            foreach (string curFile in filesToCompress)
            {
                File.Delete(curFile);
            }
            Directory.Delete(tempDir);
        }

        //READ Title and Description
        if (report.State == IssueReport.IssueReportState.Compressed ||
            report.State == IssueReport.IssueReportState.Reporting)
        {
            string titleDescFileName = fileName + BugDescriptionExtension;
            string title = DefaultBugTitle;
            // The defaults apply when the JSON file is missing or cannot be parsed into an object.
            string description = DefaultBugDescription;
            if (File.Exists(BugsRelativePath + titleDescFileName)) {
                string titleDescText = File.ReadAllText(BugsRelativePath + titleDescFileName);
                TitleDescriptionJsonScheme titleDescJson = JsonUtility.FromJson<TitleDescriptionJsonScheme>(titleDescText);
                if (titleDescJson != null) {
                    title = titleDescJson.Title;
                    if (title.Length > MaxLengthTitle) {
                        // Remove keeps only the characters before the given index, so a
                        // 150-character title keeps its first 99. A description over 2000
                        // characters is likewise cut to 1999.
                        title = title.Remove(MaxLengthTitle - 1);
                    }
                    description = titleDescJson.Description;
                    if (description.Length > MaxLengthDescription) {
                        description = description.Remove(MaxLengthDescription - 1);
                    }
                }
            }
            
            report.State = IssueReport.IssueReportState.Reporting;
            ReportBugTaskMT reportTask = null;
            // Same loop as DoReport: a new task per attempt, with a ten-second wait after each
            // failure and no retry limit.
            do
            {
                reportTask = new ReportBugTaskMT();
                reportTask.SendIssue(RedmineHost, RedmineApiKey,
                    title,
                    description,
                    BugsRelativePath + attachmentFileName);

                yield return reportTask.WaitFor();

                if (reportTask.Error)
                {
                    Debug.Log("Error on sending report of bug " + fileName + ": " + reportTask.ErrorMessage);
                    yield return new WaitForSeconds(10);
                }
            } while (reportTask.Error);
            report.State = IssueReport.IssueReportState.Reported;

            report.Processing = true;
            // The entry, zip and JSON file are removed after success, so the report is not found
            // again on a later scan.
            Issues.Remove(report);

            File.Delete(BugsRelativePath + attachmentFileName);
            File.Delete(BugsRelativePath + titleDescFileName);

            Debug.Log("Bug " + fileName + " successfully reported");
        }
    }    
}
