/*
 * From version 19 on, reads six zone labels of 8 bytes each, 48 bytes in all.
 */
namespace XPortProtocolV2.Cmd2XX
{
    using System;
    using System.Collections.Generic;

    public class ParserCmd213 : ParserBase, IReadCommand
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr)
        {
            this.SetData(arr);

            if (protocolVersion >= 19)
            {
                this.BArr = this.NextX(8);
                // Each label is decoded with CodePage865, every '*' is turned into a space, and
                // trailing spaces are trimmed. This undoes the '*' padding that EncodeString
                // writes, so "Skib****" gives "Skib". A '*' inside a label also becomes a space,
                // so "A*B" reads back as "A B".
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label1Skib, this.Str);

                this.BArr = this.NextX(8);
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label2Kor, this.Str);

                this.BArr = this.NextX(8);
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label3Orgel, this.Str);

                this.BArr = this.NextX(8);
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label4Våben, this.Str);

                this.BArr = this.NextX(8);
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label5Planovn, this.Str);

                this.BArr = this.NextX(8);
                this.Str = CodePage865.Decode(this.BArr, 0, 8).Replace("*", " ").TrimEnd();
                this.Result.Add(ProtocolPropertyNameEnum.Label6Ude, this.Str);
            }

            return this.Result;
        }
    }
}
