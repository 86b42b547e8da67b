using System;
using System.Collections.Generic;
using XPortProtocolV2.Extensions;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd102:BuilderBase, IWriteCommand
    {
        const byte StatusAnlægIndex = 0;
        const byte StatusEffektIndex = 1;
        const byte StatusUdluftningIndex = 5;
        const byte StatusOrgelIndex = 6;
        const byte StatusGrundvarmeIndex = 7;

        public byte[] Build(BuilderCmdBaseDto  dto)
        {
            var data = (BuilderCmd102Dto)dto;

            var data2 = new List<byte>();

            var status1 = new Byte[1];

            if (data.Anlæg == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusAnlægIndex, true);
            }
            if (data.HøjLavEffekt == BuilderCmd102Dto.EffektEnum.Høj)
            {
                status1.SetBit(StatusEffektIndex, true);
            }
            if (data.Udluftning == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusUdluftningIndex, true);
            }
            else
            {
                status1.SetBit(StatusUdluftningIndex, false);
            }
            if (data.Orgel == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusOrgelIndex, true);
            }
            else
            {
                status1.SetBit(StatusOrgelIndex, false);
            }
            if (data.Grundvarme == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusGrundvarmeIndex, true);
            }
            else
            {
                status1.SetBit(StatusGrundvarmeIndex, false);
            }


            data2.Add(status1[0]);
            

            return data2.ToArray();
        }
    }

    public class BuilderCmd102Dto : BuilderCmdBaseDto
    {
        public TændSlukEnum Anlæg { get; set; }
        public EffektEnum HøjLavEffekt { get; set; }
        public TændSlukEnum Udluftning { get; set; }
        public TændSlukEnum Orgel{ get; set; }
        public TændSlukEnum Grundvarme { get; set; }
        public enum TændSlukEnum
        {
            Tænd,
            Sluk
        }
        public enum EffektEnum
        {
            Høj,
            Lav
        }
        public BuilderCmd102Dto()
        {
            Command = CommandIdEnum.WriteStatus;
        }
    }
}
