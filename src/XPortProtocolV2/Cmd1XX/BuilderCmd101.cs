/*
 * Encodes a DateTime as five bytes: minute, hour, day, zero-based month and years since 1900;
 * seconds are dropped.
 */
using System;
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd101:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd101Dto) dto;

            var bytes = new List<byte>();

            var minute = typedDto.SystemTime.Minute;
            var hour = typedDto.SystemTime.Hour;
            var day = typedDto.SystemTime.Date.Day;
            // January becomes 0 and December becomes 11.
            var month = (byte)(typedDto.SystemTime.Date.Month - 1);
            // Adding 100 and subtracting 2000 gives years since 1900: 2024 becomes 124, and only
            // the years 1900 to 2155 fit in the byte.
            var year = (byte)((typedDto.SystemTime.Date.Year + 100) - 2000);


            bytes.Add((byte)minute);
            bytes.Add((byte)hour);
            bytes.Add((byte)day);
            bytes.Add(month); // Minus 1 way....
            bytes.Add(year);
                        
            return bytes.ToArray();
        }
    }

    public class BuilderCmd101Dto : BuilderCmdBaseDto
    {
        public DateTime SystemTime { get; set; }
        public BuilderCmd101Dto()
        {
            Command = CommandIdEnum.WriteSystemTime;
        }
    }
}
