namespace DorvaDor.Services.Session
{
    public interface ISessionService
    {
        void SetUserType(UserTypeEnum userType,string frindlyUserType);

        UserTypeEnum GetUserType();

        string GetFrindlyUserType();

        void SetInterfaceVerison(byte interfaceVersion);

        byte GetInterfaceVerison();

        void Reset();
    }
}
