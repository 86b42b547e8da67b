// Stand-in for the church's heating controller (a device): its state, started from a key=value settings file
// and changed by the writes it is sent, and the replies it builds from that state (interface version 20 layouts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using XPortProtocolV2;
using XPortProtocolV2.Extensions;

namespace Controller
{
    public class ControllerState
    {
        private const byte LogMarker = 201;
        private const int LogBlockLength = 1024;
        private const int LogFrameLength = 64;

        private readonly IDictionary<string, string> _settings;
        private readonly List<byte> _log = new List<byte>();
        private readonly byte _interfaceVersion;
        private readonly int _logCapacity;
        private readonly byte[] _labels;
        private readonly byte[] _modules;
        private readonly byte[] _timers;
        private readonly byte[] _configuration;
        private byte[] _thermostats;
        private byte[] _passwords;
        private byte _status;
        private TimeSpan _clockOffset;
        private byte[] _download = new byte[0];
        private int _downloaded;

        public ControllerState(IDictionary<string, string> settings)
        {
            _settings = settings;
            _interfaceVersion = (byte)Number("InterfaceVersion");
            _logCapacity = Number("LogCapacity");
            _thermostats = Bytes("Thermostats");
            _status = (byte)Number("Status");
            _passwords = new[] { "PasswordSysAdmin", "PasswordAdmin", "PasswordOrganist", "PasswordGuest" }
                .SelectMany(x => _settings[x].EncodeString(12)).ToArray();
            _labels = _settings["Labels"].Split(',').SelectMany(x => x.EncodeString(8)).ToArray();
            _modules = Module("ModuleController").Concat(Module("ModuleDisplay")).Concat(Module("ModuleSensor")).ToArray();
            _timers = Enumerable.Range(1, 9).SelectMany(x => Timer(Numbers("Timer" + x))).ToArray();
            _configuration = _settings["ChurchName"].EncodeString(24)
                .Concat(new[]
                {
                    "HeatingTime", "BufferTime", "PulseCountSize", "PulseCountHigh", "PulseCountLow1", "PulseCountLow2",
                    "PulseCountPlanovn", "UseExternalCalendar", "VentilationEnabled", "DisplaySelection", "Mode",
                    "LogEnable", "MeanWindspeedLimit", "CurrentWindspeedLimit", "LogInterval"
                }.Select(x => (byte)Number(x))).ToArray();

            AddLogEntry(2, BitConverter.GetBytes((short)Number("BootNumber")));
        }

        public static ControllerState Load(string settingsFile)
        {
            return new ControllerState(ReadSettings(settingsFile));
        }

        public static Dictionary<string, string> ReadSettings(string settingsFile)
        {
            return File.ReadAllLines(settingsFile, Encoding.UTF8)
                .Select(x => x.Trim())
                .Where(x => x.Length > 0 && !x.StartsWith("#"))
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0].Trim(), x => x[1].Trim());
        }

        /// <summary>The whole reply to one request: a frame with the request's command byte, ack (6) or nack (21).</summary>
        public byte[] Answer(byte command, byte[] payload)
        {
            var framing = new ProtocolFraming();
            switch (command)
            {
                case 200:
                    AddLogEntry(5, EnvironmentReadings());
                    return framing.Encode(command, Sensors());
                case 201:
                    var now = DateTime.Now + _clockOffset;
                    return framing.Encode(command, new[] { (byte)now.Minute, (byte)now.Hour, (byte)now.Day, (byte)(now.Month - 1), (byte)(now.Year - 2000 + 100) });
                case 202:
                    var ventilation = (byte)((_status >> 5) & 1);
                    return framing.Encode(command, new[] { _status, ventilation, SystemMode(), (byte)(_log.Count * 100 / _logCapacity) });
                case 203:
                    return framing.Encode(command, _timers.Take(40).ToArray());
                case 204:
                    return framing.Encode(command, _passwords);
                case 205:
                    return framing.Encode(command, _configuration);
                case 206:
                    return framing.Encode(command, _timers.Skip(40).ToArray());
                case 207:
                    return framing.Encode(command, _modules);
                case 208:
                    _download = _log.ToArray();
                    _downloaded = 0;
                    return framing.Encode(command, BitConverter.GetBytes((ushort)_download.Length));
                case 209:
                    return NextLogBlock(framing, command);
                case 211:
                    return framing.Encode(command, new[] { _interfaceVersion });
                case 213:
                    return framing.Encode(command, _labels);
                default:
                    return framing.Encode(Write(command, payload) ? (byte)CommandIdEnum.Ack : (byte)CommandIdEnum.Nack, new byte[0]);
            }
        }

        private bool Write(byte command, byte[] payload)
        {
            switch (command)
            {
                case 100 when payload.Length == 5:
                    _thermostats = payload;
                    return true;
                case 101 when payload.Length == 5:
                    var time = new DateTime(payload[4] - 100 + 2000, payload[3] + 1, payload[2], payload[1], payload[0], 0);
                    _clockOffset = time - DateTime.Now;
                    return true;
                case 102 when payload.Length == 1:
                    if (payload[0] != _status)
                    {
                        _status = payload[0];
                        var temperature = BitConverter.GetBytes((short)Numbers("Temperatures")[0]);
                        var thermostat = BitConverter.GetBytes(_thermostats[0]);
                        AddLogEntry(4, new[] { SystemMode(), (byte)0 }.Concat(temperature).Concat(thermostat).ToArray());
                    }
                    return true;
                case 103 when payload.Length == 40:
                    Array.Copy(payload, 0, _timers, 0, 40);
                    return true;
                case 104 when payload.Length == 48:
                    _passwords = payload;
                    return true;
                case 105 when payload.Length == 38:
                    // 105 holds the configuration as 205 reads it, less the mode byte
                    Array.Copy(payload, 0, _configuration, 0, 34);
                    Array.Copy(payload, 34, _configuration, 35, 4);
                    return true;
                case 106 when payload.Length == 32:
                    Array.Copy(payload, 0, _timers, 40, 32);
                    return true;
                case 107 when payload.Length == 3:
                    if (payload[1] == 1)
                    {
                        _log.Clear();
                    }
                    return true;
                case 111 when payload.Length == 1:
                    return true;
                default:
                    return false;
            }
        }

        private byte[] NextLogBlock(ProtocolFraming framing, byte command)
        {
            var block = _download.Skip(_downloaded).Take(LogBlockLength).ToArray();
            _downloaded += block.Length;

            var frames = new List<byte>();
            for (var sequence = 0; sequence * LogFrameLength < block.Length; sequence++)
            {
                var data = new[] { (byte)sequence }.Concat(block.Skip(sequence * LogFrameLength).Take(LogFrameLength));
                frames.AddRange(framing.Encode(command, data.ToArray()));
            }
            return frames.ToArray();
        }

        private byte[] Sensors()
        {
            var windPresent = Bytes("WindSensorPresent");
            var externPresent = Bytes("ExternSensorPresent");
            return Bytes("SensorPresent")
                .Concat(Numbers("Temperatures").SelectMany(x => BitConverter.GetBytes((short)x)))
                .Concat(Bytes("RelativeHumidity").Take(2))
                .Concat(_thermostats)
                .Concat(Bytes("Wind1"))
                .Concat(Bytes("Wind2"))
                .Concat(windPresent)
                .Concat(new[] { externPresent[0] })
                .Concat(BitConverter.GetBytes((short)Number("ExternTemperature")))
                .Concat(new[] { externPresent[1] })
                .ToArray();
        }

        // The environment entry (log id 5): seven temperatures, three humidities and the two mean wind speeds
        private byte[] EnvironmentReadings()
        {
            return Numbers("Temperatures").Concat(new[] { Number("ExternTemperature") })
                .SelectMany(x => BitConverter.GetBytes((short)x))
                .Concat(Bytes("RelativeHumidity"))
                .Concat(new[] { Bytes("Wind1")[0], Bytes("Wind2")[0] })
                .ToArray();
        }

        // The mode as 202 reports it and the log records it: 0 off, 1 grundvarme, 2 orgelvarme, 3 varme lav, 4 varme høj, 5 udluftning
        private byte SystemMode()
        {
            if ((_status & 0x01) != 0) return (byte)((_status & 0x02) != 0 ? 4 : 3);
            if ((_status & 0x80) != 0) return 1;
            if ((_status & 0x40) != 0) return 2;
            if ((_status & 0x20) != 0) return 5;
            return 0;
        }

        private void AddLogEntry(byte logId, byte[] data)
        {
            var seconds = (int)(DateTime.Now + _clockOffset - new DateTime(1970, 1, 1)).TotalSeconds;
            var entry = new List<byte> { LogMarker, 0, (byte)(data.Length + 8), logId };
            entry.AddRange(BitConverter.GetBytes(seconds));
            entry.AddRange(data);
            entry[1] = (byte)entry.Skip(2).Sum(x => x);

            if (_log.Count + entry.Count <= _logCapacity)
            {
                _log.AddRange(entry);
            }
        }

        private static byte[] Timer(int[] timer)
        {
            return new[] { timer[0], timer[1], timer[2], timer[3], timer[4], timer[5], timer[6] - 1, timer[7] - 2000 + 100 }
                .Select(x => (byte)x).ToArray();
        }

        private IEnumerable<byte> Module(string key)
        {
            var module = Numbers(key);
            return BitConverter.GetBytes((ushort)module[0]).Concat(module.Skip(1).Select(x => (byte)x));
        }

        private int Number(string key)
        {
            return int.Parse(_settings[key]);
        }

        private int[] Numbers(string key)
        {
            return _settings[key].Split(',').Select(int.Parse).ToArray();
        }

        private byte[] Bytes(string key)
        {
            return Numbers(key).Select(x => (byte)x).ToArray();
        }
    }
}
