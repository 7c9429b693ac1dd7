/*
 * Works with a Redmine server through RedmineManager, using host and ApiKey. Test logs every issue
 * of any status to the Unity console, then uploads a file and creates an issue with it attached.
 * SendTestBugReport and SendIssue repeat the upload-and-create steps for a given attachment, and
 * SendIssue also takes the title and description from the caller. Each method builds its own
 * manager.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Redmine.Net.Api;
using Redmine.Net.Api.Types;
using UnityEngine;

public class RedmineTest : MonoBehaviour
{
    public string host = "http://redmine.example/projects/nantucket-public/issues.xml";
    public static readonly string ApiKey = "YOUR_REDMINE_API_KEY";
    public string filename = @"C:\Nantucket\Main\SaveTest.zip";

    [ContextMenu("Test!")]
    void Test()
    {
        RedmineManager redmineManager = new RedmineManager(host, ApiKey);

        // A status_id of "*" asks for issues in every status, not only open ones.
        NameValueCollection parameters = new NameValueCollection
        {
            { "status_id", "*" }
        };
        var issues = redmineManager.GetObjects<Issue>(parameters);

        foreach (var issue in issues)
        {
            Debug.Log("#" + issue.Id + ": " + issue.Subject);
        }


        byte[] bytes = File.ReadAllBytes(filename);
        // The returned Upload is attached only when the issue is created below, and the fields set
        // on it describe the attachment there.
        var upload = redmineManager.UploadFile(bytes);

        upload.FileName = "SaveTest.zip";
        upload.Description = "File uploaded from Rest";
        // The content type is fixed to zip whatever the file holds.
        upload.ContentType = "application/zip";

        IList<Upload> uploads = new List<Upload>();
        uploads.Add(upload);

        var projects = redmineManager.GetObjects<Project>(new NameValueCollection());
        // The issue goes to the first project the key can see. If there is none, project is null.
        var project = projects.FirstOrDefault();

        var issue2 = new Issue
        {
            Project = project,
            Subject = "Bug Report Test",
            Description = "Bug Report Test Description",
            Uploads = uploads
        };
        redmineManager.CreateObject(issue2);
    }

    public void SendTestBugReport(string attachment)
    {
        RedmineManager redmineManager = new RedmineManager(host, ApiKey);

        byte[] bytes = File.ReadAllBytes(attachment);
        var upload = redmineManager.UploadFile(bytes);

        // The path exactly as passed in becomes the attachment's file name.
        upload.FileName = attachment;
        upload.Description = "File uploaded from Rest";
        upload.ContentType = "application/zip";

        IList<Upload> uploads = new List<Upload>();
        uploads.Add(upload);

        var projects = redmineManager.GetObjects<Project>(new NameValueCollection());
        var project = projects.FirstOrDefault();

        var issue2 = new Issue
        {
            Project = project,
            Subject = "Bug Report Test with Attachment",
            Description = "This is a Bug Report Test Description from Rest API",
            Uploads = uploads
        };
        redmineManager.CreateObject(issue2);
    }

    /// <summary>
    /// Same steps as SendTestBugReport, with the subject and description from the caller. A missing
    /// file makes File.ReadAllBytes throw before anything is uploaded.
    /// </summary>
    public void SendIssue(string title, string description, string attachmentFileName)
    {
        RedmineManager redmineManager = new RedmineManager(host, ApiKey);

        byte[] bytes = File.ReadAllBytes(attachmentFileName);
        var upload = redmineManager.UploadFile(bytes);

        upload.FileName = attachmentFileName;
        upload.Description = "File uploaded from Rest";
        upload.ContentType = "application/zip";

        IList<Upload> uploads = new List<Upload>();
        uploads.Add(upload);

        var projects = redmineManager.GetObjects<Project>(new NameValueCollection());
        var project = projects.FirstOrDefault();

        var issue2 = new Issue
        {
            Project = project,
            Subject = title,
            Description = description,
            Uploads = uploads
        };
        redmineManager.CreateObject(issue2);
    }
}
