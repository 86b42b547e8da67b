/*
 * Packs the five status switches of a BuilderCmd102Dto into a single payload byte, with one bit
 * per switch at a fixed position.
 */
using System;
using System.Collections.Generic;
using XPortProtocolV2.Extensions;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd102:BuilderBase, IWriteCommand
    {
        /// <summary>
        /// Bit positions within the status byte, as numbered by the SetBit extension; positions 2
        /// to 4 are never set.
        /// </summary>
        const byte StatusAnlægIndex = 0;
        const byte StatusEffektIndex = 1;
        const byte StatusUdluftningIndex = 5;
        const byte StatusOrgelIndex = 6;
        const byte StatusGrundvarmeIndex = 7;

        public byte[] Build(BuilderCmdBaseDto  dto)
        {
            var typedDto = (BuilderCmd102Dto)dto;

            var bytes = new List<byte>();

            // A one-element array that starts at zero, so the SetBit extension can work on it; the
            // system and power bits need no else branch because they start clear.
            var status1 = new Byte[1];

            if (typedDto.Anlæg == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusAnlægIndex, true);
            }
            if (typedDto.HøjLavEffekt == BuilderCmd102Dto.EffektEnum.Høj)
            {
                status1.SetBit(StatusEffektIndex, true);
            }
            if (typedDto.Udluftning == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusUdluftningIndex, true);
            }
            else
            {
                status1.SetBit(StatusUdluftningIndex, false);
            }
            if (typedDto.Orgel == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusOrgelIndex, true);
            }
            else
            {
                status1.SetBit(StatusOrgelIndex, false);
            }
            if (typedDto.Grundvarme == BuilderCmd102Dto.TændSlukEnum.Tænd)
            {
                status1.SetBit(StatusGrundvarmeIndex, true);
            }
            else
            {
                status1.SetBit(StatusGrundvarmeIndex, false);
            }


            // Example: system on, high power, organ on and the rest off sets positions 0, 1 and 6
            // only.
            bytes.Add(status1[0]);
            

            return bytes.ToArray();
        }
    }

    public class BuilderCmd102Dto : BuilderCmdBaseDto
    {
        public TændSlukEnum Anlæg { get; set; }
        public EffektEnum HøjLavEffekt { get; set; }
        public TændSlukEnum Udluftning { get; set; }
        public TændSlukEnum Orgel{ get; set; }
        public TændSlukEnum Grundvarme { get; set; }
        /// <summary>
        /// Tænd is the first member and so the enum default, which means a new DTO reads as all
        /// switches on with high power until its properties are set.
        /// </summary>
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
