/*
 * Checks the rules that the screens rely on, using the program's own classes: the text validators
 * at the edges of their ranges, the choice lists against what the frame parser and builder
 * produce, and the saved-church store across a first run, a save and a reload. No test shares
 * state with another except the application settings, which the third test sets and persists.
 */
using System.Linq;
using DorvaDor.Properties;
using DorvaDor.Services.SavedChurch;
using Utils;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using XPortProtocolV2.Extensions;
using Xunit;

namespace DorvaDor.Tests
{
    /// <summary>The rules that the screens rest on, held by the program's own classes.</summary>
    public class RuleTests
    {
        [Fact]
        public void TheConfigurationAndPasswordChecksHoldAtTheirBounds()
        {
            // "99999999999" lies beyond the range of int, so it must be rejected like "256" rather
            // than overflow.
            Assert.Equal(new[] { true, true, false, false }, new[] { "0", "255", "256", "99999999999" }.Select(x => x.IsValueBetween0And255()));
            Assert.Equal(new[] { false, true, true, false }, new[] { "0", "1", "20", "21" }.Select(x => x.IsValueBetween1AndX(20)));
            Assert.Equal(new[] { false, true }, new[] { "1", "2" }.Select(x => x.IsValueAbove1()));
            // Both a sign and a comma decimal count as not a number.
            Assert.Equal(new[] { true, false, false }, new[] { "120", "-1", "1,5" }.Select(x => x.IsNumber()));
            // The "ø" in the second name is outside ASCII.
            Assert.Equal(new[] { true, false }, new[] { "Sct. Peders", "Sct. Jørgens" }.Select(x => x.IsAscii()));
        }

        [Fact]
        public void TheChoiceListsHoldWhatTheParsersProduce()
        {
            var dataGenerators = new DataGenerators();
            // The 10 to 25 list comes first, so its items sit at indexes 0 to 30 and the 2 to 15
            // list starts at 31.
            var thermostats = dataGenerators.Create10To25TemperatureInterval().Concat(dataGenerators.Create2To15TemperatureInterval()).ToList();
            foreach (var item in thermostats)
            {
                var sensors = new byte[31];
                // Only position 20 of the 31 sensor bytes carries the thermostat value.
                sensors[20] = (byte)item.ItemValue;
                Assert.Equal(item.ItemDisplayText, new FrameParser().Decode(18, 200, sensors)[ProtocolPropertyNameEnum.TermostatSkib]);

                // TemperaturesViewModel saves the text it shows
                var written = new FrameBuilder().Encode(new BuilderCmd100Dto { TermostatSkib = item.ItemDisplayText.ParseToDoubleDanishCulture() });
                // The displayed text uses a comma, as in "10,5", so it is parsed with the Danish
                // culture before the builder encodes it, and the encoded value must be the same as
                // the item's value.
                Assert.Equal(item.ItemValue, written[0]);
            }
            // Half-degree steps give 31 items from 10,0 to 25,0 and 27 items from 02,0 to 15,0,
            // which makes the 58 counted below.
            Assert.Equal(new[] { "10,0", "10,5", "25,0", "02,0", "15,0" }, new[] { 0, 1, 30, 31, 57 }.Select(x => thermostats[x].ItemDisplayText));
            Assert.Equal(58, thermostats.Count);

            // The status values are 0, 1 and 3, and the plant list must hold their decoded texts
            // in that order.
            var plant = new byte[] { 0, 1, 3 }.Select(x => new FrameParser().Decode(20, 202, new byte[] { x, 0, 0, 0 })[ProtocolPropertyNameEnum.StatusSmrStatusAnlæg]);
            Assert.Equal(plant, dataGenerators.CreateStatusAnlægList().Select(x => x.ItemDisplayText));
            Assert.Equal(new[] { "ON", "OFF" }, dataGenerators.CreateStatusOnOffList().Select(x => x.ItemDisplayText));
            // The name takes 24 bytes and the selection byte follows 9 zero bytes, so it is at
            // position 33 of the 39-byte frame.
            var display = new byte[] { 0, 1 }.Select(x => new FrameParser().Decode(20, 205, "Kirke".EncodeString(24).Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, x, 0, 0, 0, 0, 0 }).ToArray())[ProtocolPropertyNameEnum.ConfigurationDisplaySelection]);
            Assert.Equal(display, dataGenerators.CreateDisplayList().Select(x => x.ItemDisplayText));
        }

        [Fact]
        public void SavedChurchesSurviveASaveAndAFreshReadAfterTheFirstRunsDefaults()
        {
            // This forces Get to seed the defaults, whatever an earlier run left in the settings.
            Settings.Default.ApplicationFirstRun = true;
            var savedChurchService = new SavedChurchService();

            var churches = savedChurchService.Get();
            Assert.Equal(new[] { "Kirkenavn 1", "Kirkenavn 2", "Kirkenavn 3", "Kirkenavn 4" }, churches.Select(x => x.Name));
            // The first Get clears the flag, so later reads use the stored list.
            Assert.False(Settings.Default.ApplicationFirstRun);

            churches[0].Name = "Sct. Peders";
            churches[0].Location = "localhost:10001";
            savedChurchService.Set(churches);
            // Reload rereads the stored settings, so the Get calls below see what Set persisted
            // and not the objects held in memory.
            Settings.Default.Reload();

            Assert.Equal(new[] { "Sct. Peders", "Kirkenavn 2", "Kirkenavn 3", "Kirkenavn 4" }, savedChurchService.Get().Select(x => x.Name));
            Assert.Equal("localhost:10001", savedChurchService.Get()[0].Location);
        }
    }
}
