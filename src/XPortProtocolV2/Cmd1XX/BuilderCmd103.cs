/*
 * Encodes five timer slots of eight bytes each, 40 bytes in all, in slot order. Each slot holds
 * the state, start hour, start minutes, stop hour, stop minutes, day, zero-based month and years
 * since 1900.
 */
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd1XX
{
    public class BuilderCmd103:BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd103Dto)dto;

            var bytes = new List<byte>();
            // The position of each Add fixes the wire layout, so reordering or skipping one shifts
            // every later byte.
            bytes.Add((byte)typedDto.Timer1State);
            // Hours and minutes are sent exactly as given, with no range check.
            bytes.Add(typedDto.Timer1StartHour);
            bytes.Add(typedDto.Timer1StartMinutes);
            bytes.Add(typedDto.Timer1StopHour);
            bytes.Add(typedDto.Timer1StopMinutes);
            bytes.Add(typedDto.Timer1Day);
            // Months 1 to 12 are sent as 0 to 11, as in the system-time command.
            bytes.Add((byte)(typedDto.Timer1Month - 1));
            // Uses the same year rule as the system-time command: 2025 becomes 125.
            bytes.Add((byte)((typedDto.Timer1Year + 100) - 2000));

            // Slots two to five repeat the first slot's layout, starting at byte offsets 8, 16, 24
            // and 32.
            bytes.Add((byte)typedDto.Timer2State);
            bytes.Add(typedDto.Timer2StartHour);
            bytes.Add(typedDto.Timer2StartMinutes);
            bytes.Add(typedDto.Timer2StopHour);
            bytes.Add(typedDto.Timer2StopMinutes);
            bytes.Add(typedDto.Timer2Day);
            bytes.Add((byte)(typedDto.Timer2Month - 1));
            bytes.Add((byte)((typedDto.Timer2Year + 100) - 2000));

            bytes.Add((byte)typedDto.Timer3State);
            bytes.Add(typedDto.Timer3StartHour);
            bytes.Add(typedDto.Timer3StartMinutes);
            bytes.Add(typedDto.Timer3StopHour);
            bytes.Add(typedDto.Timer3StopMinutes);
            bytes.Add(typedDto.Timer3Day);
            bytes.Add((byte)(typedDto.Timer3Month - 1));
            bytes.Add((byte)((typedDto.Timer3Year + 100) - 2000));

            bytes.Add((byte)typedDto.Timer4State);
            bytes.Add(typedDto.Timer4StartHour);
            bytes.Add(typedDto.Timer4StartMinutes);
            bytes.Add(typedDto.Timer4StopHour);
            bytes.Add(typedDto.Timer4StopMinutes);
            bytes.Add(typedDto.Timer4Day);
            bytes.Add((byte)(typedDto.Timer4Month - 1));
            bytes.Add((byte)((typedDto.Timer4Year + 100) - 2000));

            bytes.Add((byte)typedDto.Timer5State);
            bytes.Add(typedDto.Timer5StartHour);
            bytes.Add(typedDto.Timer5StartMinutes);
            bytes.Add(typedDto.Timer5StopHour);
            bytes.Add(typedDto.Timer5StopMinutes);
            bytes.Add(typedDto.Timer5Day);
            bytes.Add((byte)(typedDto.Timer5Month - 1));
            bytes.Add((byte)((typedDto.Timer5Year + 100) - 2000));

            return bytes.ToArray();
        }
    }
}
