/*
 * Turns the version from a new BuildVersionInfo into one display string.
 */
using System;

namespace DorvaDor.Services.BuildVersion
{
    public class BuildVersionService : IBuildVersionService
    {
        public string Get()
        {
            Version version = new BuildVersionInfo().BuildVersion;

            return $"Version {version.Major}.{version.Minor}.{version.Build} (build {version.Revision})";

        }
    }
}
