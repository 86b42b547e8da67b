/*
 * Encodes five thermostat setpoints as tenths of a degree, one byte each in a fixed order.
 */
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd100:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd100Dto) dto;

            var bytes = new List<byte>();
            // The value is multiplied by ten and then truncated: 21.5 gives 215 and 21.57 also
            // gives 215, so only values from 0 to 25.5 fit in one byte.
            bytes.Add((byte)(typedDto.TermostatSkib*10)); // Achtung here a multiplier is needed
            bytes.Add((byte)(typedDto.TermostatKor*10));
            bytes.Add((byte)(typedDto.TermostatOrgel * 10));
            bytes.Add((byte)(typedDto.TermostatVåbenhus * 10));
            bytes.Add((byte)(typedDto.TermostatGrundvarme * 10));
            
            return bytes.ToArray();
        }
    }

    public class BuilderCmd100Dto : BuilderCmdBaseDto
    {
        public double TermostatSkib { get; set; }
        public double TermostatKor { get; set; }
        public double TermostatOrgel { get; set; }
        public double TermostatVåbenhus { get; set; }
        public double TermostatGrundvarme { get; set; }
        /// <summary>
        /// Fixes Command so Builder routes this DTO to BuilderCmd100.
        /// </summary>
        public BuilderCmd100Dto()
        {
            Command = CommandIdEnum.WriteTemperature;
        }
    }
}
