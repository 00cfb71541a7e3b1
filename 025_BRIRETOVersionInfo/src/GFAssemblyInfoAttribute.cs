/*
 * Assembly-level attribute holding a build hash and the build's user and machine names, set once
 * by the constructor and printed as three labeled lines.
 */
using System;

namespace BRIRETO.VersionInfo
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class GFAssemblyInfoAttribute : Attribute
    {
        public string UserName { get; }

        public string MachineName { get; }

        public string BuildHash { get; }

        public GFAssemblyInfoAttribute(string buildHash, string buildUserName, string buildMachineName)
        {
            this.BuildHash = buildHash;
            this.UserName = buildUserName;
            this.MachineName = buildMachineName;
        }

        public override string ToString()
        {
            // Null values print as empty text, since string concatenation treats null as empty.
            return "User: " + UserName + Environment.NewLine
                 + "Machine: " + MachineName + Environment.NewLine
                 + "Build hash: " + BuildHash;
        }
    }
}
