using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd103:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var data = (BuilderCmd103Dto)dto;

            var data2 = new List<byte>();
            data2.Add((byte)data.Timer1State);
            data2.Add(data.Timer1StartHour);
            data2.Add(data.Timer1StartMinutes);
            data2.Add(data.Timer1StopHour);
            data2.Add(data.Timer1StopMinutes);
            data2.Add(data.Timer1Day);
            data2.Add((byte)(data.Timer1Month - 1));
            data2.Add((byte)((data.Timer1Year + 100) - 2000));

            data2.Add((byte)data.Timer2State);
            data2.Add(data.Timer2StartHour);
            data2.Add(data.Timer2StartMinutes);
            data2.Add(data.Timer2StopHour);
            data2.Add(data.Timer2StopMinutes);
            data2.Add(data.Timer2Day);
            data2.Add((byte)(data.Timer2Month - 1));
            data2.Add((byte)((data.Timer2Year + 100) - 2000));

            data2.Add((byte)data.Timer3State);
            data2.Add(data.Timer3StartHour);
            data2.Add(data.Timer3StartMinutes);
            data2.Add(data.Timer3StopHour);
            data2.Add(data.Timer3StopMinutes);
            data2.Add(data.Timer3Day);
            data2.Add((byte)(data.Timer3Month - 1));
            data2.Add((byte)((data.Timer3Year + 100) - 2000));

            data2.Add((byte)data.Timer4State);
            data2.Add(data.Timer4StartHour);
            data2.Add(data.Timer4StartMinutes);
            data2.Add(data.Timer4StopHour);
            data2.Add(data.Timer4StopMinutes);
            data2.Add(data.Timer4Day);
            data2.Add((byte)(data.Timer4Month - 1));
            data2.Add((byte)((data.Timer4Year + 100) - 2000));

            data2.Add((byte)data.Timer5State);
            data2.Add(data.Timer5StartHour);
            data2.Add(data.Timer5StartMinutes);
            data2.Add(data.Timer5StopHour);
            data2.Add(data.Timer5StopMinutes);
            data2.Add(data.Timer5Day);
            data2.Add((byte)(data.Timer5Month - 1));
            data2.Add((byte)((data.Timer5Year + 100) - 2000));

            return data2.ToArray();
        }
    }
}
