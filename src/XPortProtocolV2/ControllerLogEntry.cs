/*
 * Turns the payload of one controller log record into display strings. The base class keeps the
 * record header fields, the Data payload and a private read cursor. Each subclass's Parse reads
 * fields in sequence through Next and NextX, so the order of its statements is the byte layout of
 * that record type. Temperatures are signed tenths of a degree formatted with the da-DK culture;
 * other fields are shown as plain decimal numbers.
 */
using System;

namespace XPortProtocolV2
{
    public class ControllerLogEntryV1
    {
        /// <summary>
        /// Read position in Data; Next and NextX advance it, and only Reset sets it back to zero.
        /// </summary>
        private int _idx;

        public byte CheckSum { get; set; }
        public byte Length { get; set; }
        public byte LogId { get; set; }
        public DateTime Syncron { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// Throws IndexOutOfRangeException once the cursor passes the end of Data.
        /// </summary>
        protected byte Next()
        {
            return Data[_idx++];
        }
        /// <summary>
        /// Copies count bytes, two by default, and advances the cursor by the same count.
        /// </summary>
        protected byte[] NextX(int count = 2)
        {
            var arr = new byte[count];
            for (var i = 0; i < count; i++)
            {
                arr[i] = Data[_idx++];
            }
            return arr;
        }

        protected void Reset()
        {
            _idx = 0;
        }

        /// <summary>
        /// short.MinValue marks a failed reading and becomes "Fejl". Any other value is in tenths:
        /// 215 gives "21,5" and -5 gives "-00,5" under da-DK.
        /// </summary>
        protected string ToFormattedTemperature(short int16)
        {
            if (int16 == short.MinValue)
            {
                return "Fejl";
                
            }
            return (int16 / 10d).ToString("00.0", AppConfig.GetCulture());
        }
        protected string ParseAsTwoByteTemperature()
        {
            // BitConverter reads the two bytes in the platform's byte order, which is
            // little-endian on common platforms: bytes D7 00 give 215.
            var int16 = BitConverter.ToInt16(NextX(), 0);
            return ToFormattedTemperature(int16);
        }
        protected string ParseAsTwoByteNumber()
        {
            // Uses the same two-byte read but shows the result as a whole number: bytes 2C 01 give
            // "300".
            return BitConverter.ToInt16(NextX(), 0).ToString("0", AppConfig.GetCulture());
        }
        /// <summary>
        /// Index 0 is the least significant bit: IsBitTrue(0x05, 2) is true.
        /// </summary>
        protected bool IsBitTrue(byte uint8, byte idx)
        {
            var mask = (byte) (1 << idx);
            return (uint8 & mask) != 0;
        }
        
    }

    public class Environment2ControllerLogEntryV1 : ControllerLogEntryV1
    {
        public string TemperaturSkib { get; set; }
        public string TemperaturKor { get; set; }
        public string TemperaturOrgel { get; set; }
        public string TemperaturVåben { get; set; }
        public string TemperaturPlan { get; set; }
        public string TemperaturUde { get; set; }
        public string TemperaturEkstern { get; set; }
        //Fugtighed
        public string RelativFugtighedSkib { get; set; }
        public string RelativFugtighedUde { get; set; }
        public string RelativFugtighedEkstern { get; set; }
        //Vind
        public string Vindhastighed1 { get; set; }
        public string Vindhastighed2 { get; set; }

        /// <summary>
        /// Layout: seven two-byte temperatures, then inside, outside and external humidity and two
        /// wind speeds as single bytes, 19 bytes in all.
        /// </summary>
        public void Parse()
        {
            TemperaturSkib = ParseAsTwoByteTemperature();
            TemperaturKor = ParseAsTwoByteTemperature();
            TemperaturOrgel = ParseAsTwoByteTemperature();
            TemperaturVåben = ParseAsTwoByteTemperature();
            TemperaturPlan = ParseAsTwoByteTemperature();
            TemperaturUde = ParseAsTwoByteTemperature();
            TemperaturEkstern = ParseAsTwoByteTemperature();
            RelativFugtighedSkib = Next().ToString();
            RelativFugtighedUde = Next().ToString();
            RelativFugtighedEkstern = Next().ToString();
            Vindhastighed1 = Next().ToString();
            Vindhastighed2 = Next().ToString();
            
        }
    }
    public class EnvironmentControllerLogEntryV1 : ControllerLogEntryV1
    {
        public string TemperaturSkib { get; set; }
        public string TemperaturKor { get; set; }
        public string TemperaturOrgel { get; set; }
        public string TemperaturVåben { get; set; }
        public string TemperaturPlan { get; set; }
        public string TemperaturUde { get; set; }
        //Fugtighed
        public string RelativFugtighedSkib { get; set; }
        public string RelativFugtighedUde { get; set; }
        //Vind
        public string Vindhastighed1 { get; set; }
        public string Vindhastighed2 { get; set; }

        /// <summary>
        /// Layout: six two-byte temperatures, then two humidity bytes and two wind bytes, 16 bytes
        /// in all. That is one temperature and one humidity fewer than the log id 5 record.
        /// </summary>
        public void Parse()
        {
            TemperaturSkib = ParseAsTwoByteTemperature();
            TemperaturKor = ParseAsTwoByteTemperature();
            TemperaturOrgel = ParseAsTwoByteTemperature();
            TemperaturVåben = ParseAsTwoByteTemperature();
            TemperaturPlan = ParseAsTwoByteTemperature();
            TemperaturUde = ParseAsTwoByteTemperature();
            RelativFugtighedSkib = Next().ToString();
            RelativFugtighedUde = Next().ToString();
            Vindhastighed1 = Next().ToString();
            Vindhastighed2 = Next().ToString();
        }
    }
    public class SysModeControllerLogEntryV1 : ControllerLogEntryV1
    {
        /// <summary>
        /// Mode codes for the first payload byte; code 0, and any other value not listed, falls
        /// back to "Off".
        /// </summary>
        const byte Grundvarme = 1;
        const byte Orgelvarme = 2;
        const byte Varmelav = 3;
        const byte Varmehøj = 4;
        const byte Udluftning = 5;

        public string SysMode { get; set; }
        public string SystemControl { get; set; }
        public string T { get; set; }
        public string Ts { get; set; }

        public void Parse()
        {
            SysMode = "Off";
            var sysmode = Next();
            if (sysmode == Grundvarme) SysMode = "Grundvarme";
            if (sysmode == Orgelvarme) SysMode = "Orgelvarme";
            if (sysmode == Varmelav) SysMode = "Varmelav";
            if (sysmode == Varmehøj) SysMode = "Varmehøj";
            if (sysmode == Udluftning) SysMode = "Udluftning";
            
            var syscon = Next();
            // Only 1 means automatic control; every other value, including unknown ones, shows as
            // "MANUEL".
            SystemControl = syscon == 1 ? "AUTO" : "MANUEL";

            // The mode and control bytes are followed by two temperatures, 6 bytes in all.
            T = ParseAsTwoByteTemperature();
            Ts = ParseAsTwoByteTemperature();

            
        }
    }

    public class ErrorControllerLogEntryV1 : ControllerLogEntryV1
    {
        public string ErrorId { get; set; }
        public string Argument0 { get; set; }
        public string Argument1 { get; set; }
        public string Argument2 { get; set; }
        public string Argument3 { get; set; }

        public void Parse()
        {
            // Five single bytes, the error id then four arguments, each shown as a decimal number.
            ErrorId = Next().ToString();
            Argument0 = Next().ToString();
            Argument1 = Next().ToString();
            Argument2 = Next().ToString();
            Argument3 = Next().ToString();
        }
    }
}
