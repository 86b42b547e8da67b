/*
 * Parses a state-change log payload of 12 bytes: area, case, control and mode codes, four raw
 * state bytes and two temperatures. Codes are turned into names, and any code without a name
 * becomes "Unknown".
 */
namespace XPortProtocolV2
{
    public class StateControllerLogEntryV1 : ControllerLogEntryV1
    {
        public string Area { get; set; }
        public string Case { get; set; }
        public string SystemControl { get; set; }
        public string SystemMode { get; set; }
        public string CurrentState { get; set; }
        public string NextState { get; set; }
        public string StateOn { get; set; }
        public string StateOff { get; set; }
        public string T { get; set; }
        public string Ts { get; set; }

        public void Parse()
        {
            // Area codes 0 to 5 map to the six names below.
            var area = Next();
            switch (area)
            {
                case 0:
                    Area = "Skib/Inde";
                    break;
                case 1:
                    Area = "Kor";
                    break;
                case 2:
                    Area = "Orgel";
                    break;
                case 3:
                    Area = "Våbenhus";
                    break;
                case 4:
                    Area = "Planovne";
                    break;
                case 5:
                    Area = "Ude";
                    break;
                default:

                    Area = "Unknown";
                    break;
                }

            Case = Next().ToString();
            
            // The system-mode record treats every value other than 1 as manual. Here only 0 is
            // manual, and values other than 0 and 1 are "Unknown".
            var syscon = Next();
            switch (syscon)
            {
                case 0:
                    SystemControl = "Manuel";
                    break;
                case 1:
                    SystemControl = "Automatic";
                    break;
                default:

                    SystemControl = "Unknown";
                    break;
            }

            var sysmode = Next();
            // Uses the same mode numbering as the system-mode record, but spells the heat names
            // "Varme Lav" and "Varme Høj". Code that compares these strings must allow for both
            // spellings.
            switch (sysmode)
            {
                case 0:
                    SystemMode = "Off";
                    break;
                case 1:
                    SystemMode = "Grundvarme";
                    break;
                case 2:
                    SystemMode = "Orgelvarme";
                    break;
                case 3:
                    SystemMode = "Varme Lav";
                    break;
                case 4:
                    SystemMode = "Varme Høj";
                    break;
                case 5:
                    SystemMode = "Udluftning";
                    break;
                default:

                    SystemMode = "Unknown";
                    break;
            }

            CurrentState = Next().ToString();
            NextState = Next().ToString();
            StateOn = Next().ToString();
            StateOff = Next().ToString();

            // Two temperatures in tenths. Only short.MinValue is a marker here ("Fejl"), so the
            // "Bat Lav" value -32767 shows as "-3276,7".
            T = ParseAsTwoByteTemperature();
            Ts = ParseAsTwoByteTemperature();
        }
    }
}
