/*
 * Checks the protocol's byte layouts directly: payloads built by FrameBuilder, frames made and
 * split by ProtocolFraming, replies decoded by FrameParser into dictionaries of display strings,
 * and log data read by LogParser. Each test builds a DTO or raw bytes and compares bytes or the
 * returned strings. Replies are parsed under an interface version, and the same payload yields
 * fewer keys, or none, at lower versions. The expected bytes take multi-byte numbers as
 * little-endian, as BitConverter gives them on little-endian machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using XPortProtocolV2.Extensions;
using Xunit;
using Key = XPortProtocolV2.ProtocolPropertyNameEnum;

namespace DorvaDor.Tests
{
    /// <summary>The protocol part as SharedComFunc uses it: FrameBuilder and ProtocolFraming for writes, FrameParser for replies, LogParser for the log.</summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Encodes only a DTO's payload, without the frame around it.
        /// </summary>
        private static byte[] Payload(BuilderCmdBaseDto dto)
        {
            return new FrameBuilder().Encode(dto);
        }

        /// <summary>
        /// Takes the interface version first, then the command number, then the payload bytes.
        /// </summary>
        private static Dictionary<Key, string> Parse(byte version, byte command, params byte[] payload)
        {
            return new FrameParser().Decode(version, command, payload);
        }

        /// <summary>
        /// BitConverter uses the machine's byte order; on a little-endian machine 185 becomes {185,
        /// 0}.
        /// </summary>
        private static byte[] Int16(short value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Concatenates the parts in the order given.
        /// </summary>
        private static byte[] Join(params IEnumerable<byte>[] parts)
        {
            return parts.SelectMany(x => x).ToArray();
        }

        [Fact]
        public void TheThermostatsAreWrittenInTenthsOfADegree()
        {
            var dto = new BuilderCmd100Dto { TermostatSkib = 21.5, TermostatKor = 20, TermostatOrgel = 18, TermostatVåbenhus = 12, TermostatGrundvarme = 8 };

            // Each thermostat is one byte in tenths: 21.5 → 215, 8 → 80. The frame is a start byte
            // 2, command 100, payload length 5, payload, checksum and end byte 3; the checksum is
            // the low byte of the sum of command, length and payload: 100+5+215+200+180+120+80 =
            // 900, 900 − 768 = 132.
            Assert.Equal(new byte[] { 2, 100, 5, 215, 200, 180, 120, 80, 132, 3 }, new ProtocolFraming().Encode((byte)dto.Command, Payload(dto)));
        }

        [Fact]
        public void TheClockIsWrittenWithTheMonthLessOneAndTheYearOffset()
        {
            // Minute, hour, day, then the month less one (March → 2) and the year less 1900 (2027
            // → 127).
            Assert.Equal(new byte[] { 30, 8, 15, 2, 127 }, Payload(new BuilderCmd101Dto { SystemTime = new DateTime(2027, 3, 15, 8, 30, 0) }));
        }

        [Fact]
        public void TheStatusIsWrittenAsBits()
        {
            var on = BuilderCmd102Dto.TændSlukEnum.Tænd;
            var off = BuilderCmd102Dto.TændSlukEnum.Sluk;

            // Bits traced from the two cases: 0x01 Anlæg on, 0x02 high power, 0x20 Udluftning,
            // 0x40 Orgel, 0x80 Grundvarme; 0x43 = Anlæg + high + Orgel, 0xA0 = Udluftning +
            // Grundvarme.
            Assert.Equal(new byte[] { 0x43 }, Payload(new BuilderCmd102Dto
            {
                Anlæg = on, HøjLavEffekt = BuilderCmd102Dto.EffektEnum.Høj, Udluftning = off, Orgel = on, Grundvarme = off
            }));
            Assert.Equal(new byte[] { 0xA0 }, Payload(new BuilderCmd102Dto
            {
                Anlæg = off, HøjLavEffekt = BuilderCmd102Dto.EffektEnum.Lav, Udluftning = on, Orgel = off, Grundvarme = on
            }));
        }

        [Fact]
        public void TheTimersAreWrittenEightBytesEach()
        {
            var timers1To5 = Payload(new BuilderCmd103Dto
            {
                Timer1State = BuilderCmd103Dto.TimerStateEnum.Set, Timer1StartHour = 10, Timer1StartMinutes = 0, Timer1StopHour = 12,
                Timer1StopMinutes = 30, Timer1Day = 24, Timer1Month = 12, Timer1Year = 2027
            });
            var timers6To9 = Payload(new BuilderCmd106Dto
            {
                Timer9State = BuilderCmd106Dto.TimerStateEnum.Active, Timer9StartHour = 6, Timer9StartMinutes = 15, Timer9StopHour = 7,
                Timer9StopMinutes = 45, Timer9Day = 1, Timer9Month = 1, Timer9Year = 2028
            });

            // Five timers at 8 bytes make 40 and four make 32; each timer is state, start hour,
            // start minutes, stop hour, stop minutes, day, month less one and year less 1900.
            Assert.Equal(40, timers1To5.Length);
            // Timer 1: Set → 1, December → 11, 2027 → 127.
            Assert.Equal(new byte[] { 1, 10, 0, 12, 30, 24, 11, 127 }, timers1To5.Take(8));
            Assert.Equal(32, timers6To9.Length);
            // Timer 9 is the fourth timer of its command, so it starts at byte 24; Active → 2,
            // January → 0, 2028 → 128.
            Assert.Equal(new byte[] { 2, 6, 15, 7, 45, 1, 0, 128 }, timers6To9.Skip(24));
        }

        [Fact]
        public void TextIsWrittenInCodePage865AtAFixedLengthPaddedWithStars()
        {
            var passwords = Payload(new BuilderCmd104Dto
            {
                PasswordSysAdmin = "æøå", PasswordAdmin = "admin", PasswordOrganist = "abcdefghijklmnop", PasswordGæst = null
            });

            // Each password field is 12 bytes: the three letters take one byte each in code page
            // 865 and nine stars fill the rest.
            Assert.Equal(Join(new byte[] { 0x91, 0x9B, 0x86 }, Enumerable.Repeat((byte)'*', 9)), passwords.Take(12));
            Assert.Equal("admin*******", CodePage865.Decode(passwords, 12, 12));
            // Longer text is cut at 12 characters, and null becomes a field of stars only.
            Assert.Equal("abcdefghijkl", CodePage865.Decode(passwords, 24, 12));
            Assert.Equal("************", CodePage865.Decode(passwords, 36, 12));

            var configuration = Payload(new BuilderCmd105Dto
            {
                Kirkenavn = "Sct. Jørgens Kirke", HeatingTime = 90, BufferTime = 30, PulseCountSize = 20, PulseCountHigh = 10,
                PulseCountLow1 = 5, PulseCountLow2 = 4, PulseCountPlanovn = 8, UseExternalCalendar = true, VentilationEnabled = false,
                DisplaySelection = BuilderCmd105Dto.DisplaySelectionEnum.Tårn, LogEnabled = true, MeanWindspeed1 = 80,
                CurrentWindspeedLimit = 120, LogInterval = 10
            });
            // The church name field is 24 bytes, padded the same way.
            Assert.Equal("Sct. Jørgens Kirke******", CodePage865.Decode(configuration, 0, 24));
            // After the name comes one byte per value in DTO order; booleans are 1 or 0, and Tårn
            // is written as 1.
            Assert.Equal(new byte[] { 90, 30, 20, 10, 5, 4, 8, 1, 0, 1, 1, 80, 120, 10 }, configuration.Skip(24));
        }

        [Fact]
        public void TheControlServiceAndInterfaceCommandsAreWritten()
        {
            // ClearLog sets the middle byte of three.
            Assert.Equal(new byte[] { 0, 1, 0 }, Payload(new BuilderCmd107Dto { ClearLog = true }));
            var service = new BuilderCmd110Dto();
            // With no payload the length is 0 and the checksum equals the command, 110.
            Assert.Equal(new byte[] { 2, 110, 0, 110, 3 }, new ProtocolFraming().Encode((byte)service.Command, Payload(service)));
            // The interface version is a single byte.
            Assert.Equal(new byte[] { 20 }, Payload(new BuilderCmd111Dto { InterfaceInfo = 20 }));
        }

        [Fact]
        public void TheSensorReplyFollowsTheInterfaceVersion()
        {
            // Six presence bytes, six Int16 temperatures in tenths, then single bytes and one more
            // Int16.
            var payload = Join(
                new byte[] { 1, 0, 1, 1, 1, 1 },
                Int16(185), Int16(short.MinValue), Int16(short.MinValue + 1), Int16(-35), Int16(0), Int16(250),
                new byte[] { 58, 255 },
                new byte[] { 215, 200, 180, 120, 20 },
                new byte[] { 35, 52, 1, 0, 0, 255 },
                new byte[] { 1, 0, 1 }, Int16(39), new byte[] { 0 });

            var reply = Parse(20, 200, payload);
            // Version 20 reads 30 keys from this payload.
            Assert.Equal(30, reply.Count);
            // 185 → "18,5", short.MinValue → "Fejl", short.MinValue + 1 → "Bat Lav", −35 →
            // "-03,5": tenths with a comma, at least two integer digits, the sign in front.
            Assert.Equal(new[] { "0", "18,5", "Fejl", "Bat Lav", "-03,5" }, new[]
            {
                reply[Key.SensorPresentKor], reply[Key.TemperaturSkib], reply[Key.TemperaturKor], reply[Key.TemperaturOrgel], reply[Key.TemperaturVåben]
            });
            Assert.Equal(new[] { "Fejl", "21,5", "02,0", "1", "Fejl" }, new[]
            {
                reply[Key.RelativFugtighedUde], reply[Key.TermostatSkib], reply[Key.TermostatGrundvarme], reply[Key.Raining1], reply[Key.Raining2]
            });
            // The external temperature, Int16 39, reads "03,9".
            Assert.Equal(("1", "1", "03,9"), (reply[Key.SensorPresentWindSpeed0], reply[Key.SensorPresentTemperatureExtern], reply[Key.TemperatureExtern]));

            // Version 18 reads 25 keys from the same bytes and version 17 none at all.
            Assert.Equal(25, Parse(18, 200, payload).Count);
            Assert.Empty(Parse(17, 200, payload));
        }

        [Fact]
        public void TheClockReplyIsDanishText()
        {
            // The month byte 2 comes back as 03 and the year byte 127 as 2027, in the order hour,
            // minute, day, month, year.
            Assert.Equal("08:30 15-03-2027", Parse(20, 201, 30, 8, 15, 2, 127)[Key.SystemTime]);
        }

        [Theory]
        [InlineData(0x00, 0x00, "OFF", "OFF")]
        [InlineData(0x81, 0x01, "LAV", "Grundvarme")]
        [InlineData(0x81, 0x11, "LAV", "Grundvarme Aktiv")]
        [InlineData(0x43, 0x02, "HØJ", "Orgelvarme")]
        [InlineData(0x01, 0x03, "LAV", "Varme Lav")]
        [InlineData(0x03, 0x04, "HØJ", "Varme Høj")]
        [InlineData(0x20, 0x05, "OFF", "Udluftning")]
        [InlineData(0x20, 0x15, "OFF", "Udluftning Aktiv")]
        public void TheStatusReplyNamesThePlantAndTheMode(byte status1, byte status3, string plant, string mode)
        {
            // Payload: status1, a byte set to 1 that reads as ventilation "ON", status3, and the
            // log buffer usage of 42 percent.
            var reply = Parse(20, 202, status1, 1, status3, 42);

            // Plant text comes from bits 0x01 and 0x02 of status1: neither → OFF, 0x01 alone →
            // LAV, both → HØJ. Mode comes from the low nibble of status3, 0 to 5, and 0x10 appends
            // " Aktiv".
            Assert.Equal((plant, mode, "42", "ON"), (reply[Key.StatusSmrStatusAnlæg], reply[Key.StatusSeSystemMode], reply[Key.StatusLogBufferUsageInPercent], reply[Key.StatusSmeVentilationOnOffState]));
            // The top three bits of status1 give the three ON/OFF states, whatever the plant text.
            Assert.Equal((status1 & 0x80) != 0 ? "ON" : "OFF", reply[Key.StatusGrundvarmeOnOffState]);
            Assert.Equal((status1 & 0x40) != 0 ? "ON" : "OFF", reply[Key.StatusOrgelvarmeOnOffState]);
            Assert.Equal((status1 & 0x20) != 0 ? "ON" : "OFF", reply[Key.StatusVentilationOnOffState]);
        }

        [Fact]
        public void TheTimerRepliesAddBackTheMonthAndYearOffsets()
        {
            // Timer 1 as in the write test, timer 2 with state 0, timer 3 with state 2, timers 4
            // and 5 all zero.
            var timers1To5 = Parse(20, 203, Join(new byte[] { 1, 10, 0, 12, 30, 24, 11, 127 }, new byte[] { 0, 0, 0, 0, 0, 1, 0, 127 }, new byte[] { 2, 0, 0, 0, 0, 1, 0, 127 }, new byte[16]));
            // State stays the raw number while Enabled reads "on" for 1; month 11 → "12", year 127
            // → "2027".
            Assert.Equal(new[] { "1", "on", "10", "30", "24", "12", "2027" }, new[]
            {
                timers1To5[Key.Timer1State], timers1To5[Key.Timer1Enabled], timers1To5[Key.Timer1StartHour], timers1To5[Key.Timer1StopMinutes],
                timers1To5[Key.Timer1Day], timers1To5[Key.Timer1Month], timers1To5[Key.Timer1Year]
            });
            // State 0 reads "off" and state 2 "on".
            Assert.Equal(("off", "on"), (timers1To5[Key.Timer2Enabled], timers1To5[Key.Timer3Enabled]));

            // 24 zero bytes for timers 6 to 8, then timer 9: month 0 → "1", year 128 → "2028".
            var timers6To9 = Parse(20, 206, Join(new byte[24], new byte[] { 1, 6, 15, 7, 45, 1, 0, 128 }));
            Assert.Equal(("on", "1", "2028"), (timers6To9[Key.Timer9Enabled], timers6To9[Key.Timer9Month], timers6To9[Key.Timer9Year]));
        }

        [Fact]
        public void ThePasswordAndLabelRepliesAreTrimmedText()
        {
            // EncodeString pads each password to 12 bytes; parsing trims the padding off again.
            var passwords = Parse(20, 204, Join("æøå".EncodeString(12), "admin".EncodeString(12), "organist".EncodeString(12), "gæst".EncodeString(12)));
            Assert.Equal(new[] { "æøå", "admin", "organist", "gæst" }, new[] { passwords[Key.PasswordSysAdmin], passwords[Key.PasswordAdmin], passwords[Key.PasswordOrganist], passwords[Key.PasswordGæst] });

            // Six labels of 8 bytes each.
            var labels = new[] { "Skib", "Kor", "Orgel", "Våbenhus", "Planovne", "Ude" }.SelectMany(x => x.EncodeString(8)).ToArray();
            // Labels are read from version 19 on.
            Assert.Equal(("Våbenhus", "Ude"), (Parse(19, 213, labels)[Key.Label4Våben], Parse(19, 213, labels)[Key.Label6Ude]));
            // At version 18 the label reply yields nothing.
            Assert.Empty(Parse(18, 213, labels));
        }

        [Fact]
        public void TheConfigurationReplyNamesItsSwitches()
        {
            // After the 24-byte name the reply carries 15 bytes, one more than the configuration
            // write sends.
            var reply = Parse(20, 205, Join("Sct. Jørgens Kirke".EncodeString(24), new byte[] { 120, 30, 20, 10, 5, 5, 8, 1, 0, 1, 0, 1, 80, 120, 10 }));

            // Switches come back as words, such as "yes", "no", "tårn" and "debug", and numbers as
            // plain text.
            Assert.Equal(new[] { "Sct. Jørgens Kirke", "120", "8", "yes", "no", "tårn", "debug", "yes", "10" }, new[]
            {
                reply[Key.ConfigurationKirkenavn], reply[Key.ConfigurationHeatingTime], reply[Key.ConfigurationPulseCountPlanovn],
                reply[Key.ConfigurationUseExternalCalendar], reply[Key.ConfigurationVentilationEnabled], reply[Key.ConfigurationDisplaySelection],
                reply[Key.ConfigurationMode], reply[Key.ConfigurationLogEnable], reply[Key.ConfigurationLogInterval]
            });
        }

        [Fact]
        public void TheModuleServiceAndInterfaceRepliesArePaddedNumbers()
        {
            // Module types are little-endian Int16: 0xB1, 0x04 → 0x04B1 = 1201; 0x0516 = 1302,
            // 0x057B = 1403. Single-byte numbers are padded to two digits.
            var modules = Parse(20, 207, 0xB1, 0x04, 3, 14, 2, 1, 5, 20, 0x16, 0x05, 2, 8, 1, 5, 0x7B, 0x05, 1, 3, 0);
            Assert.Equal(new[] { "1201", "03", "14", "20", "1302", "05", "1403", "00" }, new[]
            {
                modules[Key.ModuleControllerType], modules[Key.ModuleControllerVersion], modules[Key.ModuleControllerRevision],
                modules[Key.ModuleControllerProtocolCtrlXport], modules[Key.ModuleControllerDisplayType],
                modules[Key.ModuleControllerDisplayProtocolCtrlDisplay], modules[Key.ModuleControllerSensorType], modules[Key.ModuleControllerSensorServices]
            });

            var service = Parse(20, 210, 10, 0x39, 0x30);
            // 0x39, 0x30 → 0x3039 = 12345.
            Assert.Equal(("10", "12345"), (service[Key.ServiceLogInterval], service[Key.ServicePowerUp]));
            // The interface reply is parsed even with version 0.
            Assert.Equal("20", Parse(0, 211, 20)[Key.InterfaceVersion]);
        }

        [Fact]
        public void AckAndNackAreRecognised()
        {
            // Commands 6 and 21, with no payload, yield the Ack and Nack keys; only their presence
            // is checked.
            Assert.True(Parse(20, 6).ContainsKey(Key.Ack));
            Assert.True(Parse(20, 21).ContainsKey(Key.Nack));
        }

        [Fact]
        public void AFrameIsDecodedOverTwoReadsAfterNoiseAndRefusedWithABadChecksum()
        {
            var frame = new ProtocolFraming().Encode(201, new byte[] { 30, 8, 15, 2, 127 });
            var framing = new ProtocolFraming();

            // The noise bytes are skipped and the first four frame bytes are kept, so Decode
            // returns false until the second call brings the rest; the framing object holds
            // partial input between calls.
            Assert.False(framing.Decode(Join(new byte[] { 0xFF, 0x00 }, frame.Take(4)), out _, out _));
            Assert.True(framing.Decode(frame.Skip(4).ToArray(), out var command, out var payload));
            Assert.Equal(201, command);
            Assert.Equal(new byte[] { 30, 8, 15, 2, 127 }, payload);

            // The second-to-last byte is the checksum: one more refuses the frame, and the same
            // object accepts it once restored.
            frame[frame.Length - 2]++;
            Assert.False(framing.Decode(frame, out _, out _));
            frame[frame.Length - 2]--;
            Assert.True(framing.Decode(frame, out _, out _));
        }

        [Fact]
        public void AStreamOfLogFramesIsSplitIntoTheirData()
        {
            var framing = new ProtocolFraming();
            // Two log frames back to back in one stream.
            var frames = Join(framing.Encode(209, new byte[] { 0, 1, 2, 3 }), framing.Encode(209, new byte[] { 1, 4, 5 }));

            framing.SetStream(frames);
            Assert.True(framing.DecodeStream(out var result));
            // The first payload byte of each frame, 0 and 1 here, is dropped and the rest returned
            // per frame.
            Assert.Equal(new[] { new byte[] { 1, 2, 3 }, new byte[] { 4, 5 } }, result);

            // A bad checksum in the last frame fails the whole stream.
            frames[frames.Length - 2]++;
            framing.SetStream(frames);
            Assert.False(framing.DecodeStream(out _));
        }

        private static byte[] LogEntry(byte logId, params byte[] data)
        {
            // Entry layout: 201, checksum, length of data plus 8 header bytes, log id, a 4-byte
            // timestamp of 86400 + 3600 seconds, then the data.
            var entry = Join(new byte[] { 201, 0, (byte)(data.Length + 8), logId }, BitConverter.GetBytes(86400 + 3600), data);
            // The checksum is the low byte of the sum of every byte from the length on; the (byte)
            // cast cuts the int sum.
            entry[1] = (byte)entry.Skip(2).Sum(x => x);
            return entry;
        }

        [Fact]
        public void TheLogParserReadsEachKindOfEntryAndSkipsOneWithABadChecksum()
        {
            var badEntry = LogEntry(2, Int16(9).ToArray());
            // Spoils the checksum of an otherwise valid power-up entry.
            badEntry[1]++;
            var parser = new LogParser();
            // The leading 0x55 is skipped before the first entry.
            parser.SetData(Join(
                new byte[] { 0x55 },
                LogEntry(0, Join(Int16(185), Int16(short.MinValue), Int16(0), Int16(0), Int16(0), Int16(-20), new byte[] { 58, 86, 3, 4 })),
                LogEntry(1, Join(new byte[] { 3, 7, 1, 4, 2, 3, 0xA0, 0x0F }, Int16(185), Int16(215))),
                badEntry,
                LogEntry(2, Int16(5)),
                LogEntry(3, 3, 2, 0, 0, 0),
                LogEntry(4, Join(new byte[] { 4, 1 }, Int16(185), Int16(215))),
                LogEntry(5, Join(Int16(185), Int16(0), Int16(0), Int16(0), Int16(0), Int16(0), Int16(39), new byte[] { 58, 86, 40, 3, 4 }))));

            var entries = parser.Parse();

            // Six entries, one per log id 0 to 5; the bad entry is skipped and parsing goes on
            // after it.
            Assert.Equal(new[] { typeof(EnvironmentControllerLogEntryV1), typeof(StateControllerLogEntryV1), typeof(PowerUpControllerLogEntryV1),
                typeof(ErrorControllerLogEntryV1), typeof(SysModeControllerLogEntryV1), typeof(Environment2ControllerLogEntryV1) }, entries.Select(x => x.GetType()));
            // 86400 + 3600 seconds after 1970-01-01 00:00 is 2 January 1970, 01:00.
            Assert.All(entries, x => Assert.Equal(new DateTime(1970, 1, 2, 1, 0, 0), x.Syncron));
            var environment = (EnvironmentControllerLogEntryV1)entries[0];
            // Int16 −20 → "-02,0", short.MinValue → "Fejl", single bytes such as 86 and 4 as plain
            // numbers.
            Assert.Equal(("18,5", "Fejl", "-02,0", "86", "4"), (environment.TemperaturSkib, environment.TemperaturKor, environment.TemperaturUde, environment.RelativFugtighedUde, environment.Vindhastighed2));
            var state = (StateControllerLogEntryV1)entries[1];
            // The state entry's codes come back as words and its thermostat, Int16 215, as "21,5".
            Assert.Equal(("Våbenhus", "Automatic", "Varme Høj", "21,5"), (state.Area, state.SystemControl, state.SystemMode, state.Ts));
            Assert.Equal("5", ((PowerUpControllerLogEntryV1)entries[2]).BootNumber);
            Assert.Equal(("3", "2"), (((ErrorControllerLogEntryV1)entries[3]).ErrorId, ((ErrorControllerLogEntryV1)entries[3]).Argument0));
            var sysMode = (SysModeControllerLogEntryV1)entries[4];
            Assert.Equal(("Varmehøj", "AUTO", "18,5"), (sysMode.SysMode, sysMode.SystemControl, sysMode.T));
            var environment2 = (Environment2ControllerLogEntryV1)entries[5];
            // Int16 39 → "03,9", single bytes 40 and 3 as plain numbers.
            Assert.Equal(("03,9", "40", "3"), (environment2.TemperaturEkstern, environment2.RelativFugtighedEkstern, environment2.Vindhastighed1));
        }
    }
}
