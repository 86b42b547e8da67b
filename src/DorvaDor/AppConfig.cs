/*
 * Holds shared constants: three start/end pairs of string keys, and the byte 20 under the name of
 * the client interface version.
 */
namespace DorvaDor
{
    public static class AppConfig
    {
        public const string EditStart = "EditStart";
        public const string EditEnd = "EditEnd";
        public const string IsBusyStart = "IsBusyStart";
        public const string IsBusyEnd = "IsBusyEnd";
        public const string Connected = "Connected";
        public const string Disconnected = "Disconnected";

        public const byte ClientInterfaceVersion = 20;
    }
}
