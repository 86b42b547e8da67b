/*
 * Decodes a measurement reply into a dictionary of display strings keyed by
 * ProtocolPropertyNameEnum. After SetData loads the array, bytes are taken in a fixed sequence
 * through Next1 and NextX. The order of the blocks below is therefore the wire layout, and moving
 * one shifts every later field. From version 18 it reads six presence flags, six 16-bit
 * temperatures, two humidities, five thermostats and six wind and rain values, 31 bytes in all.
 * Version 20 and later append six more bytes, and below version 18 this method adds nothing to
 * Result.
 */
namespace XPortProtocolV2.Cmd2XX
{
    using System.Collections.Generic;

    /// <summary>
    /// Håndtering af kommando XPCMD_RH_MEASUREMENT (200), producerer et Dictionary med Readings
    /// </summary>
    public class ParserCmd200 : ParserBase, IReadCommand
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr)
        {
            this.SetData(arr);

            // Versions are cumulative. Version 19 reads only this block, while version 20 and
            // later read it and then the block further down.
            if (protocolVersion >= 18)
            {
                // Målestationer
                this.Uint8 = this.Next1();
                // Only a byte of exactly 1 counts as present, so 0, 2 and 255 all give "0". The
                // version 20 presence bytes differ: they keep their number and show 255 as "Fejl".
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentSkib, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentKor, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentOrgel, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentVåben, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentPlan, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8 == 1 ? "1" : "0";
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentUde, this.Str);

                // Temperaturer
                this.BArr = this.NextX(2);
                // BitConverter reads the two bytes as a signed 16-bit value in host byte order. On
                // a little-endian machine 0xD2 0x00 gives 210 and 0x38 0xFF gives -200. The value
                // is then widened into the Int32 field before formatting.
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturSkib, this.Str);

                this.BArr = this.NextX(2);
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturKor, this.Str);

                this.BArr = this.NextX(2);
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturOrgel, this.Str);

                this.BArr = this.NextX(2);
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturVåben, this.Str);

                this.BArr = this.NextX(2);
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturPlan, this.Str);

                this.BArr = this.NextX(2);
                this.Int32 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int32);
                this.Result.Add(ProtocolPropertyNameEnum.TemperaturUde, this.Str);

                // Relativ Fugtighed
                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                // The decimal text of a byte contains "255" only when the value is 255. This
                // therefore swaps exactly that value for "Fejl" and leaves readings such as 25 or
                // 55 as numbers.
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.RelativFugtighedSkib, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.RelativFugtighedUde, this.Str);

                // Termostater
                this.Uint8 = this.Next1();
                // Thermostat settings are single unsigned bytes from 0 to 255, passed to the same
                // formatter as the signed 16-bit temperatures above.
                this.Str = ToFormattedTemperature(this.Uint8);
                this.Result.Add(ProtocolPropertyNameEnum.TermostatSkib, this.Str);

                this.Uint8 = this.Next1();
                this.Str = ToFormattedTemperature(this.Uint8);
                this.Result.Add(ProtocolPropertyNameEnum.TermostatKor, this.Str);

                this.Uint8 = this.Next1();
                this.Str = ToFormattedTemperature(this.Uint8);
                this.Result.Add(ProtocolPropertyNameEnum.TermostatOrgel, this.Str);

                this.Uint8 = this.Next1();
                this.Str = ToFormattedTemperature(this.Uint8);
                this.Result.Add(ProtocolPropertyNameEnum.TermostatVåbenhus, this.Str);

                this.Uint8 = this.Next1();
                this.Str = ToFormattedTemperature(this.Uint8);
                this.Result.Add(ProtocolPropertyNameEnum.TermostatGrundvarme, this.Str);

                // Windspeed og regn
                this.Uint8 = this.Next1();
                // Wind and rain values follow the same rule as humidity: 255 becomes "Fejl" and
                // anything else stays a number.
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.MeanWindspeed1, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.CurrentWindspeed1, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.Raining1, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.MeanWindspeed2, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.CurrentWindspeed2, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.Raining2, this.Str);
            }

            // This is not an else branch. A version 20 reply carries the version 18 fields first,
            // and these six bytes are read after them.
            if (protocolVersion >= 20)
            {
                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentWindSpeed0, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentWindSpeed1, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentTemperatureExtern, this.Str);

                this.BArr = this.NextX(2);
                // The value is stored in the Int16 field rather than Int32 as above, but ToInt16
                // gives the same number either way.
                this.Int16 = System.BitConverter.ToInt16(this.BArr, 0);
                this.Str = ToFormattedTemperature(this.Int16);
                this.Result.Add(ProtocolPropertyNameEnum.TemperatureExtern, this.Str);

                this.Uint8 = this.Next1();
                this.Str = this.Uint8.ToString();
                this.Str = this.Str.Replace("255", "Fejl");
                this.Result.Add(ProtocolPropertyNameEnum.SensorPresentRelativFugtighed, this.Str);
            }

            // The keys added in this method are all distinct, as Dictionary.Add requires; adding
            // the same property twice would throw ArgumentException.
            return this.Result;
        }
    }
}
