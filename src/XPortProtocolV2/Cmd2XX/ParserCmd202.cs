/*
 * From version 18 on, turns four status bytes into readable state strings, inspecting each byte
 * bit by bit through IsBitTrue. The first byte gives the plant level and three on/off outputs, and
 * the second gives one more on/off flag. The third gives a system mode and the fourth the log
 * buffer fill.
 */
namespace XPortProtocolV2.Cmd2XX
{
    using System.Collections.Generic;

    public class ParserCmd202 : ParserBase, IReadCommand
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr)
        {
            this.SetData(arr);

            if (protocolVersion >= 18)
            {
                // Status på anlæg
                var status1 = this.Next1();

                // Status på ventilation
                if (!IsBitTrue(status1, 0))
                {
                    // When bit 0 is clear the plant is off and bit 1 is ignored. When bit 0 is
                    // set, bit 1 gives "LAV" if clear or "HØJ" if set, so exactly one value is
                    // added.
                    this.Result.Add(ProtocolPropertyNameEnum.StatusSmrStatusAnlæg, "OFF");
                }
                else if (IsBitTrue(status1, 0))
                {
                    if (!IsBitTrue(status1, 1))
                        this.Result.Add(ProtocolPropertyNameEnum.StatusSmrStatusAnlæg, "LAV");

                    if (IsBitTrue(status1, 1))
                        this.Result.Add(ProtocolPropertyNameEnum.StatusSmrStatusAnlæg, "HØJ");
                }

                // Statusudskrifter
                this.Str = IsBitTrue(status1, 5) ? "ON" : "OFF";
                // Bits 5, 6 and 7 each give "ON" when set and "OFF" when clear.
                this.Result.Add(ProtocolPropertyNameEnum.StatusVentilationOnOffState, this.Str);

                this.Str = IsBitTrue(status1, 6) ? "ON" : "OFF";
                this.Result.Add(ProtocolPropertyNameEnum.StatusOrgelvarmeOnOffState, this.Str);

                this.Str = IsBitTrue(status1, 7) ? "ON" : "OFF";
                this.Result.Add(ProtocolPropertyNameEnum.StatusGrundvarmeOnOffState, this.Str);

                // Status 2
                var status2 = this.Next1();

                this.Str = IsBitTrue(status2, 0) ? "ON" : "OFF";
                this.Result.Add(ProtocolPropertyNameEnum.StatusSmeVentilationOnOffState, this.Str);

                // Status 3
                var status3 = this.Next1();
                var mode = "";

                // Bit 4 only changes the text for Grundvarme and Udluftning, where it appends "
                // Aktiv"; the other modes ignore it.
                var extraBitIsActive = IsBitTrue(status3, 4);
                // Bits 0 to 2 form a mode code, written here as bit 2, bit 1, bit 0: 000 is OFF,
                // 001 Grundvarme, 010 Orgelvarme, 011 Varme Lav, 100 Varme Høj and 101 Udluftning.
                // Codes 110 and 111 match no branch, so mode stays the empty string.
                if (!IsBitTrue(status3, 0) && !IsBitTrue(status3, 1) && !IsBitTrue(status3, 2))
                {
                    mode = "OFF";
                }
                else if (IsBitTrue(status3, 0) && !IsBitTrue(status3, 1) && !IsBitTrue(status3, 2))
                {
                    mode = "Grundvarme";
                    if (extraBitIsActive) mode += " Aktiv";
                }
                else if (!IsBitTrue(status3, 0) && IsBitTrue(status3, 1) && !IsBitTrue(status3, 2))
                {
                    mode = "Orgelvarme";
                }
                else if (IsBitTrue(status3, 0) && IsBitTrue(status3, 1) && !IsBitTrue(status3, 2))
                {
                    mode = "Varme Lav";
                }
                else if (!IsBitTrue(status3, 0) && !IsBitTrue(status3, 1) && IsBitTrue(status3, 2))
                {
                    mode = "Varme Høj";
                }
                else if (IsBitTrue(status3, 0) && !IsBitTrue(status3, 1) && IsBitTrue(status3, 2))
                {
                    mode = "Udluftning";
                    if (extraBitIsActive) mode += " Aktiv";
                }

                this.Result.Add(ProtocolPropertyNameEnum.StatusSeSystemMode, mode);

                // Status 4
                var status4 = this.Next1();

                // The fourth byte is stored as its decimal number, such as "37", with no scaling
                // and no check for 255.
                this.Result.Add(ProtocolPropertyNameEnum.StatusLogBufferUsageInPercent, status4.ToString());
            }

            return this.Result;
        }
    }
}
