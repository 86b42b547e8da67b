/*
 * Contract for session values: the user type with its display name, an interface version byte, and
 * a Reset operation.
 */
namespace DorvaDor.Services.Session
{
    public interface ISessionService
    {
        void SetUserType(UserTypeEnum userType,string friendlyUserType);

        UserTypeEnum GetUserType();

        string GetFriendlyUserType();

        void SetInterfaceVersion(byte interfaceVersion);

        byte GetInterfaceVersion();

        void Reset();
    }
}
