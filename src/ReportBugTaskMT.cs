/*
 * Files a Redmine issue with an attachment on a background job. The public SendIssue overload
 * stores the connection and issue details and starts the job only when IsDone is true, otherwise
 * it returns false. ThreadFunction then runs the parameterless SendIssue, which reports failure
 * through Error and ErrorMessage instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Redmine.Net.Api;
using Redmine.Net.Api.Types;

public class ReportBugTaskMT : MultithreadedJob
{
    private string Host;
    private string ApiKey;
    private string Title;
    private string Description;
    private string AttachmentFileName;

    public bool Error;
    public string ErrorMessage;

    public void SendIssue()
    {
        // Reset first so that this run reports only its own result. Any exception in the steps
        // below sets it again.
        Error = false;
        try
        {
            RedmineManager redmineManager = new RedmineManager(Host, ApiKey);

            byte[] bytes = File.ReadAllBytes(AttachmentFileName);
            var upload = redmineManager.UploadFile(bytes);

            upload.FileName = AttachmentFileName;
            upload.Description = "File uploaded from Rest";
            upload.ContentType = "application/zip";

            IList<Upload> uploads = new List<Upload>();
            uploads.Add(upload);

            var projects = redmineManager.GetObjects<Project>(new NameValueCollection());
            var project = projects.FirstOrDefault();

            var issue2 = new Issue
            {
                Project = project,
                Subject = Title,
                Description = Description,
                Uploads = uploads
            };
            redmineManager.CreateObject(issue2);
        }
        catch (Exception e)
        {
            Error = true;
            // The type, message and stack trace are joined with spaces into one string.
            ErrorMessage = e.GetType() + " " + e.Message + " " + e.StackTrace;
        }
    }
    /// <summary>
    /// Task thread function
    /// </summary>
    protected override void ThreadFunction()
    {
        SendIssue();
    }

    //Send Issue
    public bool SendIssue(string host, string apiKey, string title, string description, string attachmentFileName)
    {
        if (IsDone)
        {
            // The fields are set before StartJob so the thread reads this call's values.
            Host = host;
            ApiKey = apiKey;
            Title = title;
            Description = description;
            AttachmentFileName = attachmentFileName;

            StartJob();
            return true;
        }
        return false;
    }
}
