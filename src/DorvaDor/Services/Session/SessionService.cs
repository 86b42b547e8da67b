/*
 * Stores per-session values that callers set and read back unchanged: the user type with a display
 * name, and the controller interface version. The temperature view reads both.
 */
namespace DorvaDor.Services.Session
{
    public class SessionService : ISessionService
    {
        private UserTypeEnum _userType;
        private string _userFriendlyType;
        private byte _interfaceVersion;
        public SessionService()
        {
        }

        public void SetUserType(UserTypeEnum userType, string userFriendlyType)
        {
            _userType = userType;
            _userFriendlyType = userFriendlyType;
        }

        public UserTypeEnum GetUserType()
        {
            return _userType;
        }

        public string GetFriendlyUserType() => _userFriendlyType;

        public void SetInterfaceVersion(byte interfaceVersion)
        {
            _interfaceVersion = interfaceVersion;
        }

        public byte GetInterfaceVersion() => _interfaceVersion;
        
        /// <summary>
        /// After Reset the version is 0, which is below every version check in the temperature
        /// view, so none of its labels are set.
        /// </summary>
        public void Reset()
        {
            _userType = UserTypeEnum.None;
            _userFriendlyType = "";
            _interfaceVersion = 0;
        }
    }
}
