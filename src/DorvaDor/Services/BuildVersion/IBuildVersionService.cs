/*
 * Contract for a service that returns the build version as display text.
 */
namespace DorvaDor.Services.BuildVersion
{
    public interface IBuildVersionService
    {
        string Get();

    }
}
