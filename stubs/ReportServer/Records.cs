// Replacement for the bug-report server's stored data: testers, categories, reports (with votes) and screenshots.
using System;
using System.Collections.Generic;

namespace ReportServer
{
    /// <summary>A device allowed through the tester access check.</summary>
    public class StoredTester
    {
        public int Id;
        public string DeviceId;
        public string Description;
        /// <summary>Device name as the last login sent it.</summary>
        public string Name;
        public bool LoggedIn;
        public DateTime LastSeen;

        public StoredTester Copy() { return (StoredTester)MemberwiseClone(); }
    }

    public class StoredCategory
    {
        public int Id;
        public string Name;
    }

    /// <summary>A report, or a comment on one when ParentId is not 0.</summary>
    public class StoredReport
    {
        public int Id;
        public int ParentId;
        public int Category;
        public string Name, Text, Author, Version, Data;
        /// <summary>Set for reports sent through /debug/report/ by a logged-in tester.</summary>
        public string DeviceId;
        public int TesterId;
        public DateTime Date;
        public bool Important;
        public string Status = Server.NewStatus;
        /// <summary>Names of the authors whose last vote was 1, in the order they voted.</summary>
        public List<string> Voters = new List<string>();
        public List<int> Screenshots = new List<int>();

        public StoredReport Copy()
        {
            var copy = (StoredReport)MemberwiseClone();
            copy.Voters = new List<string>(Voters);
            copy.Screenshots = new List<int>(Screenshots);
            return copy;
        }
    }

    public class StoredScreenshot
    {
        public int Id;
        public string ContentType;
        public byte[] Data;
    }
}
