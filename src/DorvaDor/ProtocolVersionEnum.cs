/*
 * Byte-sized protocol versions whose values equal the version number, with None as 0.
 */
namespace DorvaDor
{
    public enum ProtocolVersionEnum : byte
    {
        None = 0,
        Protocol13 = 13,
        Protocol14 = 14,
        Protocol15 = 15,
        Protocol16 = 16
    }
}
