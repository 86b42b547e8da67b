/*
 * From version 18 on, reads the station clock as five bytes: minute, hour, day, month and year. It
 * stores the time as SystemTime text using AppConfig's format and culture.
 */
namespace XPortProtocolV2.Cmd2XX
{
    using System;
    using System.Collections.Generic;

    public class ParserCmd201 : ParserBase, IReadCommand
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr)
        {
            this.SetData(arr);

            if (protocolVersion >= 18)
            {
                // Læs tid
                var minute = this.Next1();
                var hour = this.Next1();
                var day = this.Next1();
                var month = this.Next1();
                var year = this.Next1();

                // Reverses BuilderCmd106's encoding, so year byte 124 becomes 2024 and month byte
                // 0 becomes January. DateTime throws ArgumentOutOfRangeException for a day of 0 or
                // a month byte above 11.
                var time = new DateTime(year - 100 + 2000, month + 1, day, hour, minute, 0, DateTimeKind.Local);
                this.Result.Add(ProtocolPropertyNameEnum.SystemTime, time.ToString(AppConfig.DateTimeString, AppConfig.GetCulture()));
            }

            return this.Result;
        }
    }
}
