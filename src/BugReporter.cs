/*
 * Gathers bug, feedback and game-event reports from the running game and hands them off for
 * upload. ReportBugFeedbackBackground is the main path. It fixes one timestamp and builds a title
 * from the type's prefix plus, unless anonymous, the Steam persona name and ID. It then copies the
 * log into the per-report temp folder, adds a screenshot and save for in-game bugs or the newest
 * save file otherwise, and passes the files to BackgroundBugReportManager.StartReport.
 * ReportBugFeedback and Report form a direct path that zips through Compress and sends through
 * Redmine within the same coroutine. Callbacks let the caller hide its GUI around the screenshot
 * and learn when the report was handed off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;

/// <summary>
/// Pairs a report type with the title prefix used for it. ReportBugFeedbackBackground looks entries
/// up with First, which throws when a type has no entry.
/// </summary>
[Serializable]
public class ReportTypeInfo
{
    public BugReporter.ReportType Report;
    public string TitlePrefix;
}

public class BugReporter : MonoBehaviour {
    public enum ReportType {
        Bug,
        Feedback,
        GameStarted,
        GameFinished
    }

    /// <summary>
    /// Output name shared by every report on the direct path.
    /// </summary>
    public string ZipFile = "OutReport.zip";
    public KeyCode Key;
    public CustomLogger Logger;
    public SwitchPhaseManager SaveManager;
    public ZipTest Compress;
    public RedmineTest Redmine;
    public BackgroundBugReportManager BackgroundBugReporter;
    public List<ReportTypeInfo> ReportTypes;

    public static readonly string feedbackTitle = "[FEEDBACK]";
    public static readonly string bugTitle = "[BUG]";
    public static readonly string anonymousTitle = "Anonymous";
    /// <summary>
    /// Relative names used only by the direct path. The background path takes its names from
    /// BackgroundBugReportManager.
    /// </summary>
    public static readonly string screenFileName = "ScreenshotTest.png";
    public static readonly string saveFileName = "SaveTest.save";

    private void Awake(){
        TestPaths();
    }

    [ContextMenu("Test Report")]
    void TestReport() {
        StartCoroutine(Report());
    }

    /// <summary>
    /// Test report triggered by Key and by the context menu. It gathers a screenshot, log and save,
    /// waits two end-of-frame points before compressing, and sends through RedmineTest.
    /// </summary>
    private IEnumerator Report(){
        Application.CaptureScreenshot(screenFileName);
        Logger.WriteLogFile();
        SaveManager.SaveGameToFile(saveFileName);
        yield return new WaitForEndOfFrame(); //screen
        yield return new WaitForEndOfFrame(); //GUI
        
        Compress.CompressFiles(new string[] { screenFileName, saveFileName, Logger.LogFileName }, ZipFile);
        Redmine.SendTestBugReport(ZipFile);
    }

    public void ReportBugFeedback(bool feedback, bool anonymous, string description, Action onBeforeScreenshot, Action onAfterScreenshot, Action onFinished) {
        StartCoroutine(ReportBugFeedbackInternal(feedback, anonymous, description, onBeforeScreenshot, onAfterScreenshot, onFinished));
    }

    private IEnumerator ReportBugFeedbackInternal(bool feedback, bool anonymous, string description, Action onBeforeScreenshot, Action onAfterScreenshot, Action onFinished) {
        // For a non-anonymous bug with Steam initialized, the title is [BUG], a space, then the
        // persona name; otherwise the name part is Anonymous.
        StringBuilder title = new StringBuilder(128);
        title.Append(feedback ? feedbackTitle : bugTitle);
        title.Append(" ");
        if (SteamManager.Initialized && !anonymous) {
            title.Append(SteamFriends.GetPersonaName());
        }
        else {
            title.Append(anonymousTitle);
        }

        Logger.WriteLogFile();
        // Only bugs reported outside the main menu get a screenshot and a save. Feedback and menu
        // bugs send just the log.
        if (!feedback && Singleton<LevelManager>.Instance.CurrentLevelType != LevelManager.LevelType.MainMenu) //Bug in Game
        {
            // The GUI is hidden and two frame ends pass before capturing, so the screenshot shows
            // the game without the overlay. Two more pass before the GUI is shown again.
            onBeforeScreenshot(); //Hide GUI
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI
            Application.CaptureScreenshot(screenFileName);
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI
            onAfterScreenshot(); //Show again GUI
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI

            try
            {
                SaveManager.SaveGameToFile(saveFileName);
                Compress.CompressFiles(new string[] { screenFileName, saveFileName, Logger.LogFileName }, ZipFile);
                onFinished();
            }
            catch(System.Exception e)
            {
                Debug.LogError("Can't send bug report, error: " + e.Message);
            }   
        }
        else //Feedback or Bug in menu
        {
            try
            {
                Compress.CompressFiles(new string[] { Logger.LogFileName }, ZipFile);
            }
            catch(System.Exception e)
            {
                Debug.LogError("Can't send bug report, error: " + e.Message);

                onFinished();
            }
        }

        try
        {
            Redmine.SendIssue(title.ToString(), description.ToString(), ZipFile);
            onFinished();
        }
        catch(System.Exception e)
        {
            Debug.LogError("Can't send bug report, error: " + e.Message);

            onFinished();
        }
    }

    public void ReportBugFeedbackBackground(ReportType reportType, bool anonymous, string description) {
        // No-op callbacks for callers with no GUI to hide or notify.
        Action dummy = () => { };
        ReportBugFeedbackBackground(reportType, anonymous, description, dummy, dummy, dummy);
    }

    public void ReportBugFeedbackBackground(ReportType reportType, bool anonymous, string description, Action onBeforeScreenshot, Action onAfterScreenshot, Action onFinished) {
        StartCoroutine(ReportBugFeedbackBackgroundInternal(reportType, anonymous, description, onBeforeScreenshot, onAfterScreenshot, onFinished));
    }

    /// <summary>
    /// Opens the file for reading with no sharing allowed. Any failure, including a missing file,
    /// counts as locked, so true can also mean the file does not exist yet.
    /// </summary>
    private bool IsFileLocked(FileInfo file) {
        FileStream stream = null;

        try {
            stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
        }
        catch (Exception) {
            //the file is unavailable because it is:
            //still being written to
            //or being processed by another thread
            //or does not exist (has already been processed)
            return true;
        }
        finally {
            if (stream != null)
                stream.Close();
        }

        return false;
    }

    private IEnumerator ReportBugFeedbackBackgroundInternal(ReportType reportType, bool anonymous, string description, Action onBeforeScreenshot, Action onAfterScreenshot, Action onFinished) {
        //Prepare bug report
        DateTime bugTime = DateTime.Now;
        BackgroundBugReporter.CheckDirectoryExists(bugTime);

        StringBuilder title = new StringBuilder(128);
        // With prefix [BUG], the title becomes [BUG], a space, the persona name, a space and the
        // Steam ID; it ends in Anonymous instead when anonymous is set or Steam is not
        // initialized.
        ReportTypeInfo reportInfo = ReportTypes.First(t => t.Report == reportType);
        title.Append(reportInfo.TitlePrefix);
        title.Append(" ");
        if (SteamManager.Initialized && !anonymous) {
            title.Append(SteamFriends.GetPersonaName() + " " + SteamUser.GetSteamID().ToString());
        }
        else {
            title.Append(anonymousTitle);
        }

        //Save log
        Logger.WriteLogFile();
        // The log is copied rather than moved, so the logger's own file stays in place.
        File.Copy(Logger.LogFileName, BackgroundBugReporter.GetLogFileName(bugTime));

        //Get screenshot and save game, if needed
        if (reportType == ReportType.Bug && Singleton<LevelManager>.Instance.CurrentLevelType != LevelManager.LevelType.MainMenu) //Bug in Game
        {
            onBeforeScreenshot(); //Hide GUI
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI
            // The capture path is anchored to the parent of the data folder. The poll below checks
            // the same file through its relative path.
            Application.CaptureScreenshot(Application.dataPath + "/../" + BackgroundBugReporter.GetScreenFileName(bugTime));
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI
            onAfterScreenshot(); //Show again GUI
            yield return new WaitForEndOfFrame(); //screen
            yield return new WaitForEndOfFrame(); //GUI

            SaveManager.SaveGameToFile(BackgroundBugReporter.GetSaveFileName(bugTime));

            // Polls each frame until the screenshot can be opened exclusively, which also waits
            // for the file to appear, so it is neither half-written nor missing when zipped.
            yield return new WaitUntil(() => !IsFileLocked(new FileInfo(BackgroundBugReporter.GetScreenFileName(bugTime))));

            BackgroundBugReporter.StartReport(new string[] {
                BackgroundBugReporter.GetScreenFileName(bugTime),
                BackgroundBugReporter.GetSaveFileName(bugTime),
                BackgroundBugReporter.GetLogFileName(bugTime)
            }, title.ToString(), description, bugTime, reportType);
        }
        else if (reportType == ReportType.GameStarted ||
                 reportType == ReportType.GameFinished) //Start or finish game event
        {
            // Game start and finish events carry only the log.
            BackgroundBugReporter.StartReport(new string[] {
                BackgroundBugReporter.GetLogFileName(bugTime)
            }, title.ToString(), description, bugTime, reportType);
        }
        else //Feedback or Bug in menu
        {
            // Picks the most recently written .save file in the working folder. f.Name is the bare
            // name, which File.Copy resolves against that same folder.
            var lastSaveFile = (new DirectoryInfo("."))
                               .GetFiles("*.save")
                               .OrderByDescending(f => f.LastWriteTime)
                               .Select(f => f.Name)
                               .FirstOrDefault();

            if (lastSaveFile != null)
            {
                File.Copy(lastSaveFile, BackgroundBugReporter.GetSaveFileName(bugTime));

                BackgroundBugReporter.StartReport(new string[] {
                    BackgroundBugReporter.GetSaveFileName(bugTime),
                    BackgroundBugReporter.GetLogFileName(bugTime)
                }, title.ToString(), description, bugTime, reportType);
            }
            else
            {
                BackgroundBugReporter.StartReport(new string[] {
                    BackgroundBugReporter.GetLogFileName(bugTime)
                }, title.ToString(), description, bugTime, reportType);
            }
        }

        // onFinished runs once the background report has started, before its upload completes.
        onFinished();
    }

    private void Update() {
        // Pressing Key sends a test report through the direct path.
        if (Input.GetKeyDown(Key)) {
            StartCoroutine(Report());
        }
    }

    [ContextMenu("Test Path")]
    void TestPaths() {
        Debug.Log("Persistent Data: " + Application.persistentDataPath);
        Debug.Log("Data: " + Application.dataPath);
    }
}
