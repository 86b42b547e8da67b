/*
 * Builds lists of combo box items. The label lists are valued by position. The temperature lists
 * run in half-degree steps, valued in tenths of a degree and shown with a Danish decimal comma.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Utils
{
    public class DataGenerators
    {
        public List<ComboBoxDisplayItem> CreateStatusAnlægList()
        {
            return CreateList("OFF", "LAV", "HØJ");
        }

        public List<ComboBoxDisplayItem> CreateStatusOnOffList()
        {
            return CreateList("ON", "OFF");
        }

        public List<ComboBoxDisplayItem> CreateDisplayList()
        {
            return CreateList("våbenhus", "tårn");
        }

        public List<ComboBoxDisplayItem> Create10To25TemperatureInterval()
        {
            return CreateTemperatureInterval(100, 250);
        }

        public List<ComboBoxDisplayItem> Create2To15TemperatureInterval()
        {
            return CreateTemperatureInterval(20, 150);
        }

        /// <summary>
        /// Each item's value is its index, so for "ON", "OFF" the values are ON = 0 and OFF = 1; a
        /// caller that stores these values depends on this order of the texts.
        /// </summary>
        private List<ComboBoxDisplayItem> CreateList(params string[] texts)
        {
            var list = new List<ComboBoxDisplayItem>();
            for (var i = 0; i < texts.Length; i++)
            {
                list.Add(new ComboBoxDisplayItem { ItemValue = i, ItemDisplayText = texts[i] });
            }
            return list;
        }

        // Tenths of a degree, in half-degree steps, shown as the controller's parser shows a thermostat (21,5)
        private List<ComboBoxDisplayItem> CreateTemperatureInterval(int fromTenths, int toTenths)
        {
            var culture = new CultureInfo("da-DK");
            var list = new List<ComboBoxDisplayItem>();
            // Both ends are included: 100 to 250 gives 31 items (100, 105, ... 250), and 20 to 150
            // gives 27.
            for (var tenths = fromTenths; tenths <= toTenths; tenths += 5)
            {
                // The "00.0" format pads to two integer digits and da-DK uses a comma, so 20 shows
                // as "02,0" and 215 shows as "21,5".
                list.Add(new ComboBoxDisplayItem { ItemValue = tenths, ItemDisplayText = (tenths / 10d).ToString("00.0", culture) });
            }
            return list;
        }
    }
}
