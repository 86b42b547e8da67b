using System;
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd101:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var data1 = (BuilderCmd101Dto) dto;

            var data2 = new List<byte>();

            var minute = data1.SystemTime.Minute;
            var hour = data1.SystemTime.Hour;
            var day = data1.SystemTime.Date.Day;
            var month = (byte)(data1.SystemTime.Date.Month - 1);
            var year = (byte)((data1.SystemTime.Date.Year + 100) - 2000);


            data2.Add((byte)minute);
            data2.Add((byte)hour);
            data2.Add((byte)day);
            data2.Add((byte)month); // Minus 1 way....
            data2.Add((byte)year);
                        
            return data2.ToArray();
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
