namespace DorvaDor.Services.Session
{
    public class SessionService : ISessionService
    {
        private UserTypeEnum _userType;
        private string _userFrindlyType;
        private byte _interfaceVersion;
        public SessionService()
        {
        }

        public void SetUserType(UserTypeEnum userType, string userFrindlyType)
        {
            _userType = userType;
            _userFrindlyType = userFrindlyType;
        }

        public UserTypeEnum GetUserType()
        {
            return _userType;
        }

        public string GetFrindlyUserType() => _userFrindlyType;

        public void SetInterfaceVerison(byte interfaceVersion)
        {
            _interfaceVersion = interfaceVersion;
        }

        public byte GetInterfaceVerison() => _interfaceVersion;
        
        public void Reset()
        {
            _userType = UserTypeEnum.None;
            _userFrindlyType = "";
            _interfaceVersion = 0;
        }
    }
}
