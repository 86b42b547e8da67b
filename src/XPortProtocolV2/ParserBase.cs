/*
 * Shared cursor and formatting helpers for command readers: SetData loads a payload and rewinds,
 * Next1 and NextX walk through it, and Result collects the output.
 */
using System;
using System.Collections.Generic;


namespace XPortProtocolV2
{
    public class ParserBase
    {
        protected void SetData(byte[] dataArr)
        {
            DataArr = dataArr;
            Idx = 0;
        }
        protected byte Next1()
        {
            return DataArr[Idx++];
        }

        protected byte[] NextX(byte count = 2)
        {
            var arr = new byte[count];
            for (var i = 0; i < count; i++)
            {
                arr[i] = DataArr[Idx++];
            }
            return arr;
        }

        /// <summary>
        /// A short argument binds to this overload. -32768 gives "Fejl", -32767 gives "Bat Lav",
        /// and 215 gives "21,5" under da-DK.
        /// </summary>
        protected string ToFormattedTemperature(int int32)
        {
            if(int32 == Int16.MinValue)
            {
                return "Fejl";
            }
            if (int32 == (Int16.MinValue + 1))
            {
                return "Bat Lav"; 
            }
            
            return (int32/10d).ToString("00.0",AppConfig.GetCulture());
        }
        /// <summary>
        /// The unsigned overloads have no marker values: 65535 gives "6553,5".
        /// </summary>
        protected string ToFormattedTemperature(ushort uint16)
        {
            return (uint16 / 10d).ToString("00.0", AppConfig.GetCulture());
        }
        protected string ToFormattedTemperature(byte uint8)
        {
            return (uint8 / 10d).ToString("00.0", AppConfig.GetCulture());
        }

        /// <summary>
        /// Index 0 is the least significant bit: IsBitTrue(0x80, 7) is true.
        /// </summary>
        protected bool IsBitTrue(byte uint8, byte idx)
        {
            var mask = (byte)(1 << idx);
            return (uint8 & mask) != 0;

        }

        protected Dictionary<ProtocolPropertyNameEnum, string> Result = new Dictionary<ProtocolPropertyNameEnum, string>();
        /// <summary>
        /// Idx is a byte, so Next1 and NextX can address only the first 256 payload bytes.
        /// </summary>
        public byte Idx;
        public byte[] DataArr;
        protected byte Uint8;
        protected byte[] BArr;
        protected ushort Uint16;
        protected Int16 Int16;
        protected Int32 Int32;
        protected string Str;

    }
}
