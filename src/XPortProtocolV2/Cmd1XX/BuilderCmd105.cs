namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>Bygger kommando 105, som benyttes til at sætte målestationens konfiguration</summary>
    public class BuilderCmd105 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd105Dto)dto;
            var bytes = new List<byte>();

            // Kirkenavn
            var kirkeNavnArr = this.EncodeFixedLengthString(typedDto.Kirkenavn, 24);
            bytes.AddRange(kirkeNavnArr);

            // Heat timer
            bytes.Add(typedDto.HeatingTime);

            // Buffer timer
            bytes.Add(typedDto.BufferTime);

            // Pulse integer
            bytes.Add(typedDto.PulseCountSize);

            // Pulse tæller for Skib, Kor og Orgel - helvejr
            bytes.Add(typedDto.PulseCountHigh);

            // Pulse tæller for Våben og Pladskarrus
            bytes.Add(typedDto.PulseCountLow1);

            // Pulse tæller for Udeføler
            bytes.Add(typedDto.PulseCountLow2);

            // Pulse tæller for Pladskarrus orgel
            bytes.Add(typedDto.PulseCountPlanovn);

            // Ekstern kalender
            bytes.Add(typedDto.UseExternalCalendar ? (byte)1 : (byte)0);

            // Udluftning aktiv
            bytes.Add(typedDto.VentilationEnabled ? (byte)1 : (byte)0);

            // Display Selection
            bytes.Add((byte)typedDto.DisplaySelection);

            // Anlæg log skal logge windspeed og regn
            bytes.Add(typedDto.LogEnabled ? (byte)1 : (byte)0);

            // Windspeed limit 1
            bytes.Add(typedDto.MeanWindspeed1);

            // Windspeed limit 2
            bytes.Add(typedDto.CurrentWindspeedLimit);

            // Log-interval
            bytes.Add(typedDto.LogInterval);

            return bytes.ToArray();
        }
    }
}
