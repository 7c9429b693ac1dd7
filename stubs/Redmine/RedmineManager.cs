// Stand-in for the Redmine.Net.Api library (client of the Redmine issue tracker): RedmineManager keeps the
// tracker in a local folder instead of a server (no network). The folder is RedmineManager.StoreFolder,
// else the REDMINE_STORE_DIR environment variable, else <temp>/redmine-store. Layout:
//   projects.xml           projects (one "Bug reports" project, id 1, is made when the file is missing)
//   uploads/<token>.bin    uploaded bytes
//   issues/<id>.xml        one file per created issue, listing its uploads by token
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Redmine.Net.Api.Types;

namespace Redmine.Net.Api
{
    /// <summary>Raised when the tracker refuses a request (missing key, invalid issue, unknown type).</summary>
    public class RedmineException : Exception
    {
        public RedmineException(string message) : base(message) { }
    }

    public class RedmineManager
    {
        private static readonly object storeLock = new object();

        /// <summary>Folder holding the tracker; null means the environment variable or the temp default.</summary>
        public static string StoreFolder { get; set; }

        public static string ResolvedStoreFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(StoreFolder)) return StoreFolder;
                string env = Environment.GetEnvironmentVariable("REDMINE_STORE_DIR");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(Path.GetTempPath(), "redmine-store");
            }
        }

        public string Host { get; private set; }
        public string ApiKey { get; private set; }

        public RedmineManager(string host, string apiKey)
        {
            if (string.IsNullOrEmpty(host)) throw new RedmineException("The host is empty.");
            Host = host;
            ApiKey = apiKey;
        }

        private void CheckKey()
        {
            if (string.IsNullOrEmpty(ApiKey)) throw new RedmineException("401 Unauthorized: no API key.");
        }

        private static string Dir(string sub)
        {
            string dir = sub == null ? ResolvedStoreFolder : Path.Combine(ResolvedStoreFolder, sub);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Stores the bytes and returns an Upload carrying the token to attach it with.</summary>
        public Upload UploadFile(byte[] data)
        {
            CheckKey();
            if (data == null) throw new ArgumentNullException("data");
            lock (storeLock)
            {
                // In this stub the token is a fresh random GUID and the bytes stay in a local
                // file. The library sends the bytes to the server, which issues the token.
                string token = Guid.NewGuid().ToString("N");
                File.WriteAllBytes(Path.Combine(Dir("uploads"), token + ".bin"), data);
                return new Upload { Token = token };
            }
        }

        /// <summary>Lists Project or Issue objects. For issues "status_id" (open default, "*" any, or an id) and
        /// "project_id" filter the list.</summary>
        public List<T> GetObjects<T>(NameValueCollection parameters) where T : class, new()
        {
            CheckKey();
            lock (storeLock)
            {
                // This stub lists only projects and issues and throws RedmineException for any
                // other type. The library can list many more object types from the server.
                if (typeof(T) == typeof(Project)) return LoadProjects().Cast<T>().ToList();
                if (typeof(T) == typeof(Issue)) return LoadIssues(parameters).Cast<T>().ToList();
            }
            throw new RedmineException("Listing " + typeof(T).Name + " is not supported.");
        }

        /// <summary>Creates an Issue (the only type the bug reporter creates); sets and returns its new Id.</summary>
        public T CreateObject<T>(T obj) where T : class, new()
        {
            CheckKey();
            var issue = obj as Issue;
            if (issue == null) throw new RedmineException("Creating " + typeof(T).Name + " is not supported.");
            if (issue.Project == null) throw new RedmineException("422 Unprocessable Entity: Project cannot be blank.");
            if (string.IsNullOrEmpty(issue.Subject)) throw new RedmineException("422 Unprocessable Entity: Subject cannot be blank.");
            lock (storeLock)
            {
                Project project = LoadProjects().FirstOrDefault(p => p.Id == issue.Project.Id);
                if (project == null) throw new RedmineException("422 Unprocessable Entity: Project is invalid.");
                if (issue.Uploads != null)
                    foreach (var u in issue.Uploads)
                        if (u == null || string.IsNullOrEmpty(u.Token) || !File.Exists(Path.Combine(Dir("uploads"), u.Token + ".bin")))
                            throw new RedmineException("422 Unprocessable Entity: Attachment token is invalid.");

                string issuesDir = Dir("issues");
                int id = 1 + Directory.GetFiles(issuesDir, "*.xml")
                    .Select(f => { int n; return int.TryParse(Path.GetFileNameWithoutExtension(f), out n) ? n : 0; })
                    .DefaultIfEmpty(0).Max();
                // The id is one more than the highest numbered issue file, and project, status
                // ("New", id 1) and creation time are overwritten here. The library takes these
                // from the server's reply.
                issue.Id = id;
                issue.Project = new IdentifiableName(project.Id, project.Name);
                issue.Status = new IdentifiableName(1, "New");
                issue.CreatedOn = DateTime.UtcNow;
                IssueToXml(issue).Save(Path.Combine(issuesDir, id + ".xml"));
                // Returns the same object, changed in place, whereas the library returns a new
                // object read from the server's reply.
                return obj;
            }
        }

        private List<Project> LoadProjects()
        {
            string file = Path.Combine(Dir(null), "projects.xml");
            if (!File.Exists(file))
            {
                new XDocument(new XElement("projects",
                    new XElement("project", new XElement("id", 1), new XElement("name", "Bug reports"),
                        new XElement("identifier", "bug-reports"), new XElement("description", "")))).Save(file);
            }
            return XDocument.Load(file).Root.Elements("project").Select(e => new Project
            {
                Id = (int)e.Element("id"),
                Name = (string)e.Element("name"),
                Identifier = (string)e.Element("identifier"),
                Description = (string)e.Element("description"),
            }).ToList();
        }

        private List<Issue> LoadIssues(NameValueCollection parameters)
        {
            string status = parameters == null ? null : parameters["status_id"];
            string projectId = parameters == null ? null : parameters["project_id"];
            var list = new List<Issue>();
            foreach (string file in Directory.GetFiles(Dir("issues"), "*.xml"))
            {
                Issue issue = IssueFromXml(XDocument.Load(file).Root);
                // An issue counts as closed here only when its status is named Closed; the tracker
                // itself decides by whether the status is marked as closed.
                bool closed = issue.Status != null && issue.Status.Name == "Closed";
                if (status == null || status == "open") { if (closed) continue; }
                else if (status == "closed") { if (!closed) continue; }
                else if (status != "*" && (issue.Status == null || issue.Status.Id.ToString(CultureInfo.InvariantCulture) != status)) continue;
                if (projectId != null && (issue.Project == null || issue.Project.Id.ToString(CultureInfo.InvariantCulture) != projectId)) continue;
                list.Add(issue);
            }
            list.Sort((a, b) => b.Id.CompareTo(a.Id)); // newest first, as the tracker lists them
            return list;
        }

        private static XElement Ref(string name, IdentifiableName r)
        {
            return r == null ? null : new XElement(name, new XAttribute("id", r.Id), new XAttribute("name", r.Name ?? ""));
        }

        private static IdentifiableName ReadRef(XElement e)
        {
            return e == null ? null : new IdentifiableName((int)e.Attribute("id"), (string)e.Attribute("name"));
        }

        private XDocument IssueToXml(Issue issue)
        {
            var uploads = new XElement("uploads", new XAttribute("type", "array"));
            if (issue.Uploads != null)
                foreach (var u in issue.Uploads)
                    uploads.Add(new XElement("upload",
                        new XElement("token", u.Token),
                        new XElement("filename", u.FileName ?? ""),
                        new XElement("description", u.Description ?? ""),
                        new XElement("content_type", u.ContentType ?? "")));
            return new XDocument(new XElement("issue",
                new XElement("id", issue.Id),
                Ref("project", issue.Project),
                Ref("status", issue.Status),
                new XElement("subject", issue.Subject ?? ""),
                new XElement("description", issue.Description ?? ""),
                new XElement("created_on", issue.CreatedOn.Value.ToString("o", CultureInfo.InvariantCulture)),
                new XElement("host", Host),
                uploads));
        }

        private static Issue IssueFromXml(XElement e)
        {
            var created = (string)e.Element("created_on");
            return new Issue
            {
                Id = (int)e.Element("id"),
                Project = ReadRef(e.Element("project")),
                Status = ReadRef(e.Element("status")),
                Subject = (string)e.Element("subject"),
                Description = (string)e.Element("description"),
                CreatedOn = created == null ? (DateTime?)null : DateTime.Parse(created, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                Uploads = e.Element("uploads") == null ? new List<Upload>() : e.Element("uploads").Elements("upload").Select(u => new Upload
                {
                    Token = (string)u.Element("token"),
                    FileName = (string)u.Element("filename"),
                    Description = (string)u.Element("description"),
                    ContentType = (string)u.Element("content_type"),
                }).ToList(),
            };
        }
    }
}
