/*
 * Gives the assembly version of the assembly that defines the runtime type.
 */
using System;

namespace DorvaDor.Services.BuildVersion
{
    public class BuildVersionInfo
    {
        public Version BuildVersion => GetType().Assembly.GetName().Version;
    }
}
