// Stand-in for the Redmine.Net.Api library (client of the Redmine issue tracker): the object types the bug
// reporter fills in (Issue, Upload, Project, IdentifiableName).
using System;
using System.Collections.Generic;

namespace Redmine.Net.Api.Types
{
    /// <summary>Anything the tracker numbers.</summary>
    public abstract class Identifiable
    {
        public int Id { get; set; }
    }

    /// <summary>A numbered object with a display name (used for references such as an issue's project).</summary>
    public class IdentifiableName : Identifiable
    {
        public string Name { get; set; }

        public IdentifiableName() { }

        public IdentifiableName(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString() { return "[" + Id + "] " + Name; }
    }

    public class Project : IdentifiableName
    {
        public string Identifier { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A file sent with UploadFile; its Token links it to the issue that lists it in Uploads.</summary>
    public class Upload
    {
        public string Token { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public string ContentType { get; set; }
    }

    public class Issue : Identifiable
    {
        public IdentifiableName Project { get; set; }
        public IdentifiableName Status { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public IList<Upload> Uploads { get; set; }
        public DateTime? CreatedOn { get; set; }

        public override string ToString() { return "#" + Id + ": " + Subject; }
    }
}
