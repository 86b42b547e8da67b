/*
 * Byte-valued user types from Guest (1) up to God (5), with None as 0.
 */
namespace DorvaDor
{
    public enum UserTypeEnum : byte
    {
        None = 0,
        God = 5,
        SysAdmin = 4,
        Admin = 3,
        Organist = 2,
        Guest = 1
    }
}
