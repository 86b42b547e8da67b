using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd100:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var data = (BuilderCmd100Dto) dto;

            var data2 = new List<byte>();
            data2.Add((byte)(data.TermostatSkib*10)); // Achtung here a multiplier is needed
            data2.Add((byte)(data.TermostatKor*10));
            data2.Add((byte)(data.TermostatOrgel * 10));
            data2.Add((byte)(data.TermostatVåbenhus * 10));
            data2.Add((byte)(data.TermostatGrundvarme * 10));
            
            return data2.ToArray();
        }
    }

    public class BuilderCmd100Dto : BuilderCmdBaseDto
    {
        public double TermostatSkib { get; set; }
        public double TermostatKor { get; set; }
        public double TermostatOrgel { get; set; }
        public double TermostatVåbenhus { get; set; }
        public double TermostatGrundvarme { get; set; }
        public BuilderCmd100Dto()
        {
            Command = CommandIdEnum.WriteTemperature;
        }
    }
}
