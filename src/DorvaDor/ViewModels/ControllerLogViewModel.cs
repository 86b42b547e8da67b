/*
 * Downloads the controller's log over a device socket, parses it, and saves it as plain text,
 * semicolon CSV or a comma-separated EasyLog table. The export command first checks the channel
 * selection. DownloadLog and ExecuteDownload then fetch the raw chunks on a worker task, join them
 * and parse them into the shared _logs list, which the formatting methods read afterwards. Admin
 * users get only environment entries, chosen by interface version; SysAdmin and God users get
 * every entry type. SaveToFile sets _deleteLog only when a file is written, and only then does the
 * export send the clear-log command for Admin users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Shared;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using System.Text;
using DorvaDor.Services.Session;

namespace DorvaDor.ViewModels
{
    /// <summary>
    /// Prism view model; INavigationAware lets the region manager call OnNavigatedTo each time the
    /// view is shown, which reloads the church name and the flags that depend on the user type.
    /// </summary>
    public class ControllerLogViewModel : BindableBase, INavigationAware
    {
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// Takes the format key from the view. The code recognises "text", "csv" and "easylog"; any
        /// other key still enables export, downloads the log and resets the flags, but matches no
        /// formatting branch, so nothing is saved.
        /// </summary>
        public DelegateCommand<string> ExportFormat { get; private set; }
        /// <summary>
        /// Bound to ClearLogAction, which clears the log on the controller with no download or
        /// saved file first.
        /// </summary>
        public DelegateCommand ClearLogCommand { get; private set; }

        public string Message
        {
            get { return this._message; }
            set { SetProperty(ref this._message, value); }
        }

        /// <summary>
        /// Progress text written from the worker task during the download, as "Hentet: N%", and
        /// blanked once the download succeeds.
        /// </summary>
        public string DataDownloadProgress
        {
            get { return this._dataDownloadProgress; }
            set { SetProperty(ref this._dataDownloadProgress, value); }
        }

        /// <summary>
        /// True only for SysAdmin and God users, as set in OnNavigatedTo.
        /// </summary>
        public bool ClearLogVisible
        {
            get { return this._clearLogVisible; }
            set { SetProperty(ref this._clearLogVisible, value); }
        }

        /// <summary>
        /// Stays false until ExportFormatAction receives a format choice; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool CanExportData
        {
            get { return this._canExportData; }
            set { SetProperty(ref this._canExportData, value); }
        }

        /// <summary>
        /// Set for Admin users, whose log is cleared on the controller after an export that saved a
        /// file.
        /// </summary>
        public bool ShowWarningAboutAutoDeleteLogAfterDownload
        {
            get { return this._showWarningAboutAutoDeleteLogAfterDownload; }
            set { SetProperty(ref this._showWarningAboutAutoDeleteLogAfterDownload, value); }
        }

        /// <summary>
        /// The ten channel flags from here to RelativFugtighedEksternEasyLog each add one header
        /// column and one value column to EasyLog output, always in the same fixed order.
        /// ExportCommandAction refuses more than eight set at once and resets all ten after an
        /// export that reaches its end.
        /// </summary>
        public bool TemperaturSkibEasyLog
        {
            get { return this._temperaturSkibEasyLog; }
            set { SetProperty(ref this._temperaturSkibEasyLog, value); }
        }
        public bool TemperaturKorEasyLog
        {
            get { return this._temperaturKorEasyLog; }
            set { SetProperty(ref this._temperaturKorEasyLog, value); }
        }
        public bool TemperaturOrgelEasyLog
        {
            get { return this._temperaturOrgelEasyLog; }
            set { SetProperty(ref this._temperaturOrgelEasyLog, value); }
        }
        public bool TemperaturVåbenEasyLog
        {
            get { return this._temperaturVåbenEasyLog; }
            set { SetProperty(ref this._temperaturVåbenEasyLog, value); }
        }
        public bool TemperaturPlanEasyLog
        {
            get { return this._temperaturPlanEasyLog; }
            set { SetProperty(ref this._temperaturPlanEasyLog, value); }
        }
        public bool TemperaturUdeEasyLog
        {
            get { return this._temperaturUdeEasyLog; }
            set { SetProperty(ref this._temperaturUdeEasyLog, value); }
        }

        /// <summary>
        /// The Ekstern flags add value columns only for Environment2ControllerLogEntryV1 entries,
        /// because EnvironmentControllerLogEntryV1 rows carry no Ekstern values.
        /// </summary>
        public bool TemperaturEksternEasyLog
        {
            get { return this._temperaturEksternEasyLog; }
            set { SetProperty(ref this._temperaturEksternEasyLog, value); }
        }

        public bool RelativFugtighedIndeEasyLog
        {
            get { return this._relativFugtighedIndeEasyLog; }
            set { SetProperty(ref this._relativFugtighedIndeEasyLog, value); }
        }

        public bool RelativFugtighedUdeEasyLog
        {
            get { return this._relativFugtighedUdeEasyLog; }
            set { SetProperty(ref this._relativFugtighedUdeEasyLog, value); }
        }

        public bool RelativFugtighedEksternEasyLog
        {
            get { return this._relativFugtighedEksternEasyLog; }
            set { SetProperty(ref this._relativFugtighedEksternEasyLog, value); }
        }

        /// <summary>
        /// True when the session's interface version is above 19, the same threshold that makes
        /// Admin exports use Environment2ControllerLogEntryV1.
        /// </summary>
        public bool IsEnabledDueToPidVersion
        {
            get { return this._isEnabledDueToPidVersion; }
            set { SetProperty(ref this._isEnabledDueToPidVersion, value); }
        }

        /// <summary>
        /// True only while the chosen format is "easylog", which is the only format where the
        /// channel flags affect output.
        /// </summary>
        public bool ShowEasyLogOptions
        {
            get { return this._showEasyLogOptions; }
            set { SetProperty(ref this._showEasyLogOptions, value); }
        }
        /// <summary>
        /// Wraps the injected socket; it is used for the configuration read, the log download and
        /// both clear commands.
        /// </summary>
        private readonly SharedComFunc _sharedComFunc;
        /// <summary>
        /// Null until the first successful ExecuteDownload; each later download replaces the whole
        /// list. Both formatters read it only after DownloadLog has returned true.
        /// </summary>
        private List<ControllerLogEntryV1> _logs;
        private readonly ISessionService _sessionService;
        /// <summary>
        /// Last format key chosen; it is null before any choice.
        /// </summary>
        private string _exportFormat;
        /// <summary>
        /// Set by SaveToFile only when a file was written, so the Admin clear after export runs
        /// only once the downloaded log has been saved. The too-many-channels path also resets it.
        /// </summary>
        private bool _deleteLog = false;
        private string _message;
        private string _dataDownloadProgress;
        private bool _clearLogVisible;
        private bool _canExportData;
        private bool _showWarningAboutAutoDeleteLogAfterDownload;

        private bool _temperaturSkibEasyLog;
        private bool _temperaturKorEasyLog;
        private bool _temperaturOrgelEasyLog;
        private bool _temperaturVåbenEasyLog;
        private bool _temperaturPlanEasyLog;
        private bool _temperaturUdeEasyLog;
        private bool _temperaturEksternEasyLog;
        private bool _relativFugtighedIndeEasyLog;
        private bool _relativFugtighedUdeEasyLog;
        private bool _relativFugtighedEksternEasyLog;
        private bool _isEnabledDueToPidVersion;
        private bool _showEasyLogOptions;

        /// <summary>
        /// Text templates keyed by the error code string. {0} takes Argument0, and string.Format
        /// ignores the three further arguments passed with it. Codes not listed here fall back to a
        /// form showing the raw code and all arguments.
        /// </summary>
        private Dictionary<string, string> _errorTemplates = new Dictionary<string, string>()
        {
            { "0", "Controller kunne ikke læse sensor[{0}]" },
            { "1", "Controller kunne ikke læse display besked[{0}]" },
            { "2", "Controller kunne ikke skrive display besked[{0}]" },
            { "3", "Sensor[{0}] er ikke til stede" },
            { "4", "Display er ikke til stede" },
        };
        /// <summary>
        /// Default first header cell of EasyLog output, replaced when the controller configuration
        /// holds a church name. A name read earlier stays in place if a later read lacks the key.
        /// </summary>
        private string _churchName = "Ukendt";

        /// <summary>
        /// Both dependencies come from the caller. The socket is not stored directly; it is passed
        /// into a new SharedComFunc.
        /// </summary>
        public ControllerLogViewModel(IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            this._sessionService = sessionService;
            this._sharedComFunc = new SharedComFunc(onDeviceSocket);

            // The async lambda lets the export await the download, while DelegateCommand itself
            // invokes it as a plain action without waiting for it.
            this.ExportCommand = new DelegateCommand(async () => await this.ExportCommandAction());
            this.ExportFormat = new DelegateCommand<string>(this.ExportFormatAction);
            this.ClearLogCommand = new DelegateCommand(this.ClearLogAction);
        }

        /// <summary>
        /// Sends the clear request at once, with no confirmation and no prior download, unlike the
        /// clear that follows an Admin export.
        /// </summary>
        private void ClearLogAction()
        {
            this._sharedComFunc.DownloadControlWrite(new BuilderCmd107Dto() { ClearLog = true });
        }

        private void ExportFormatAction(string choice)
        {
            this._exportFormat = choice;
            this.CanExportData = true;
            // Any choice enables export; only "easylog" shows the channel options.
            ShowEasyLogOptions = this._exportFormat == "easylog";
        }

        /// <summary>
        /// Filters _logs with an is-test, which also admits types derived from T, unlike the exact
        /// GetType match in GetAndFormatAllLogs. Log order is kept, and the result is an empty list
        /// when no entry matches.
        /// </summary>
        private List<T> GetLog<T>() where T : ControllerLogEntryV1
        {
            List<T> result = new List<T>();
            foreach (ControllerLogEntryV1 item in this._logs)
            {
                if (item is T)
                {
                    result.Add((T)item);
                }
            }
            return result;
        }

        /// <summary>
        /// Formats every entry of _logs in log order, branching per entry on its exact runtime type
        /// and then on the format key. Unknown types and unknown keys add nothing. EasyLog emits
        /// rows only for the two environment entry types, and with "text" no header is written.
        /// </summary>
        private string GetAndFormatAllLogs(string type)
        {
            StringBuilder sb = new StringBuilder();
            int lineNo;

            if (type == "easylog")
            {
                StringBuilder headerContent = new StringBuilder();
                // The first header cell holds the church name above the line-number column, and
                // "Time" heads the date column. Each set flag then appends its column name in the
                // same order the row code appends values.
                headerContent.Append($"{this._churchName},Time");

                if (TemperaturSkibEasyLog)
                {
                    headerContent.Append(",Skib(°C)");
                }

                if (TemperaturKorEasyLog)
                {
                    headerContent.Append(",Kor(°C)");
                }

                if (TemperaturOrgelEasyLog)
                {
                    headerContent.Append(",Orgel(°C)");
                }

                if (TemperaturVåbenEasyLog)
                {
                    headerContent.Append(",Våben(°C)");
                }

                if (TemperaturPlanEasyLog)
                {
                    headerContent.Append(",Planovne(°C)");
                }

                if (TemperaturUdeEasyLog)
                {
                    headerContent.Append(",Ude(°C)");
                }

                if (TemperaturEksternEasyLog)
                {
                    headerContent.Append(",Ekstern(°C)");
                }

                if (RelativFugtighedIndeEasyLog)
                {
                    headerContent.Append(",RHInde(%)");
                }

                if (RelativFugtighedUdeEasyLog)
                {
                    headerContent.Append(",RHUde(%)");
                }

                if (RelativFugtighedEksternEasyLog)
                {
                    headerContent.Append(",RHEkstern(%)");
                }

                // The header is written before any row, so its columns line up with the values
                // appended per entry.
                sb.Append(headerContent.ToString());
                sb.Append(Environment.NewLine);
            }

            // CSV rows begin with date and time as two semicolon fields, so every header line
            // starts with two empty cells, putting the record tag in the third column.
            if (type == "csv")
            {
                // Build csv header
                var user = this._sessionService.GetUserType();
                // SysAdmin gets a key line for each record kind, and Admin gets only the ENV line.
                // Any other user type, God included, gets no header lines.
                if (user == UserTypeEnum.SysAdmin)
                {
                    sb.AppendLine(";;SYS;Value;;;;;;;;;");
                    sb.AppendLine(";;STA;Area;T;Ts;Case;SysCtrl;SysMode;CurrState;NextState;ON;OFF");
                    sb.AppendLine(";;ERR;Code;Arg0;Arg1;Arg2;Arg3;;;;;");
                    sb.AppendLine(";;ENV;Skib;Kor;Orgel;Våbenhus;Planovne;Ude;Ekstern;RFinde;RFude;RFEkstern;Vind0;Vind1");
                }
                if (user == UserTypeEnum.Admin)
                {
                    sb.AppendLine(";;ENV;Skib;Kor;Orgel;Våbenhus;Planovne;Ude;Ekstern;RFinde;RFude;RFekstren;Vind0;Vind1");
                }
            }

            // One counter serves both environment types and grows only for easylog rows. For
            // example, three ENV entries with a power-up entry between them are numbered 1, 2, 3
            // without a gap.
            lineNo = 1;
            foreach (ControllerLogEntryV1 log in this._logs)
            {
                // Exact type comparison: an instance of a type derived from
                // EnvironmentControllerLogEntryV1 does not match here.
                if (log.GetType() == typeof(EnvironmentControllerLogEntryV1))
                {
                    EnvironmentControllerLogEntryV1 entry = (EnvironmentControllerLogEntryV1)log;
                    if (type == "text")
                    {
                        sb.AppendLine(
                            $"{entry.Syncron} ENV: Skib[{entry.TemperaturSkib}] Kor[{entry.TemperaturKor}] Orgel[{entry.TemperaturOrgel}] Våben[{entry.TemperaturVåben}] Planovne[{entry.TemperaturPlan}] Ude[{entry.TemperaturUde}] RFInde[{entry.RelativFugtighedSkib}] RFUde[{entry.RelativFugtighedUde}] VH0[{entry.Vindhastighed1}] VH1[{entry.Vindhastighed2}]");
                    }

                    if (type == "csv")
                    {
                        // The format "yyyy-MM-dd;HH:mm:ss" carries its own semicolon, so one
                        // ToString call fills both the date and the time field.
                        sb.AppendLine(
                            $"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};ENV;{entry.TemperaturSkib};{entry.TemperaturKor};{entry.TemperaturOrgel};{entry.TemperaturVåben};{entry.TemperaturPlan};{entry.TemperaturUde};{entry.RelativFugtighedSkib};{entry.RelativFugtighedUde};{entry.Vindhastighed1};{entry.Vindhastighed2}");
                    }
                    if (type == "easylog")
                    {
                        // Each row starts with the running number and a timestamp in dd-MM-yyyy
                        // HH:mm form, so seconds are dropped.
                        sb.Append($"{lineNo},{entry.Syncron.ToString("dd-MM-yyyy HH:mm")}");

                        if (TemperaturSkibEasyLog)
                        {
                            // The comma is the field separator here, so a decimal comma becomes a
                            // dot, e.g. "21,5" becomes "21.5". The text "Fejl" is written as 0.
                            sb.Append($",{entry.TemperaturSkib.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturKorEasyLog)
                        {
                            sb.Append($",{entry.TemperaturKor.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturOrgelEasyLog)
                        {
                            sb.Append($",{entry.TemperaturOrgel.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturVåbenEasyLog)
                        {
                            sb.Append($",{entry.TemperaturVåben.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturPlanEasyLog)
                        {
                            sb.Append($",{entry.TemperaturPlan.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturUdeEasyLog)
                        {
                            sb.Append($",{entry.TemperaturUde.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (RelativFugtighedIndeEasyLog)
                        {
                            // Humidity values also have every occurrence of "255" replaced by "0",
                            // after the comma and "Fejl" replacements.
                            sb.Append($",{entry.RelativFugtighedSkib.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedUdeEasyLog)
                        {
                            sb.Append($",{entry.RelativFugtighedUde.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }
                        sb.Append(Environment.NewLine);
                        lineNo++;
                    }
                }

                // Error entries appear only in text and CSV output; easylog skips them.
                if (log.GetType() == typeof(ErrorControllerLogEntryV1))
                {
                    ErrorControllerLogEntryV1 entry = (ErrorControllerLogEntryV1)log;
                    if (type == "text")
                    {
                        // Dictionary keys are unique, so SingleOrDefault finds at most one pair.
                        // With no match it yields the default pair, which the next check detects.
                        var errorsTemplate = _errorTemplates.SingleOrDefault(x => x.Key == entry.ErrorId);
                        if (!errorsTemplate.IsDefault())
                        {
                            var template = $"{entry.Syncron} ERR: {errorsTemplate.Value}";
                            // The timestamp is placed into the template before string.Format fills
                            // {0}. For example, ErrorId "3" with Argument0 "2" gives "... ERR:
                            // Sensor[2] er ikke til stede".
                            sb.AppendLine(string.Format(template, entry.Argument0, entry.Argument1, entry.Argument2, entry.Argument3));
                        }
                        else
                        {
                            // Unlisted codes print the code followed by all four arguments, e.g.
                            // ErrorId "9" gives "ERR: 9 ARG0[..] ARG1[..] ARG2[..] ARG3[..]".
                            sb.AppendLine(
                                $"{entry.Syncron} ERR: {entry.ErrorId} ARG0[{entry.Argument0}] ARG1[{entry.Argument1}] ARG2[{entry.Argument2}] ARG3[{entry.Argument3}]");
                        }
                    }

                    if (type == "csv")
                    {
                        // CSV writes the raw code and all four arguments, matching the ERR key
                        // line; the templates are used only for text.
                        sb.AppendLine($"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};ERR;{entry.ErrorId};{entry.Argument0};{entry.Argument1};{entry.Argument2};{entry.Argument3}");
                    }
                }

                // Power-up entries carry only the boot number, written under the SYS tag, so their
                // CSV rows have one value after the tag.
                if (log.GetType() == typeof(PowerUpControllerLogEntryV1))
                {
                    PowerUpControllerLogEntryV1 entry = (PowerUpControllerLogEntryV1)log;
                    if (type == "text")
                    {
                        sb.AppendLine($"{entry.Syncron} SYS: PowerUp[{entry.BootNumber}]");
                    }

                    if (type == "csv")
                    {
                        sb.AppendLine($"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};SYS;{entry.BootNumber}");
                    }
                }

                // State entries appear only in text and CSV output.
                if (log.GetType() == typeof(StateControllerLogEntryV1))
                {
                    StateControllerLogEntryV1 entry = (StateControllerLogEntryV1)log;
                    // StateOn and StateOff hold decimal text and are shown as uppercase hex
                    // without padding, e.g. "10" becomes "A" and "200" becomes "C8". byte.Parse
                    // throws for text outside 0 to 255, which ends the export. The parse runs for
                    // every format, even easylog, which writes nothing for this entry.
                    var on = byte.Parse(entry.StateOn).ToString("X");
                    var off = byte.Parse(entry.StateOff).ToString("X");
                    if (type == "text")
                    {
                        sb.AppendLine($"{entry.Syncron} STA: Area[{entry.Area}] T[{entry.T}] Ts[{entry.Ts}] Case[{entry.Case}] SysCtrl[{entry.SystemControl}] SysMode[{entry.SystemMode}] CurrState[{entry.CurrentState}] NextState[{entry.NextState}] ON[{on}] OFF[{off}]");
                    }

                    if (type == "csv")
                    {
                        sb.AppendLine($"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};STA;{entry.Area};{entry.T};{entry.Ts};{entry.Case};{entry.SystemControl};{entry.SystemMode};{entry.CurrentState};{entry.NextState};{on};{off}");
                    }
                }

                // SysMode entries share the SYS tag with power-up entries; in CSV their four
                // values follow the tag, where power-up rows have one.
                if (log.GetType() == typeof(SysModeControllerLogEntryV1))
                {
                    SysModeControllerLogEntryV1 entry = (SysModeControllerLogEntryV1)log;
                    if (type == "text")
                    {
                        sb.AppendLine($"{entry.Syncron} SYS: Status[{entry.SysMode}] Kontrol[{entry.SystemControl}] T[{entry.T}] Ts[{entry.Ts}]");
                    }

                    if (type == "csv")
                    {
                        sb.AppendLine($"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};SYS;{entry.SysMode};{entry.SystemControl};{entry.T};{entry.Ts}");
                    }
                }

                // Environment2 entries add the Ekstern temperature and humidity; in text output
                // these appear between the Ude and wind values.
                if (log.GetType() == typeof(Environment2ControllerLogEntryV1))
                {
                    Environment2ControllerLogEntryV1 entry = (Environment2ControllerLogEntryV1)log;
                    if (type == "text")
                    {
                        sb.AppendLine(
                            $"{entry.Syncron} ENV: Skib[{entry.TemperaturSkib}] Kor[{entry.TemperaturKor}] Orgel[{entry.TemperaturOrgel}] Våben[{entry.TemperaturVåben}] Planovne[{entry.TemperaturPlan}] Ude[{entry.TemperaturUde}] Ekstern[{entry.TemperaturEkstern}] RFInde[{entry.RelativFugtighedSkib}] RFUde[{entry.RelativFugtighedUde}] RFEkstern[{entry.RelativFugtighedEkstern}] VH0[{entry.Vindhastighed1}] VH1[{entry.Vindhastighed2}]");
                    }

                    if (type == "csv")
                    {
                        sb.AppendLine(
                            $"{entry.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};ENV;{entry.TemperaturSkib};{entry.TemperaturKor};{entry.TemperaturOrgel};{entry.TemperaturVåben};{entry.TemperaturPlan};{entry.TemperaturUde};{entry.TemperaturEkstern};{entry.RelativFugtighedSkib};{entry.RelativFugtighedUde};{entry.RelativFugtighedEkstern};{entry.Vindhastighed1};{entry.Vindhastighed2}");
                    }

                    if (type == "easylog")
                    {
                        // Same row layout as the V1 branch, plus the two Ekstern columns when
                        // their flags are set, in header order.
                        sb.Append($"{lineNo},{entry.Syncron.ToString("dd-MM-yyyy HH:mm")}");

                        if (TemperaturSkibEasyLog)
                        {
                            sb.Append($",{entry.TemperaturSkib.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturKorEasyLog)
                        {
                            sb.Append($",{entry.TemperaturKor.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturOrgelEasyLog)
                        {
                            sb.Append($",{entry.TemperaturOrgel.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturVåbenEasyLog)
                        {
                            sb.Append($",{entry.TemperaturVåben.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturPlanEasyLog)
                        {
                            sb.Append($",{entry.TemperaturPlan.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturUdeEasyLog)
                        {
                            sb.Append($",{entry.TemperaturUde.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturEksternEasyLog)
                        {
                            sb.Append($",{entry.TemperaturEkstern.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (RelativFugtighedIndeEasyLog)
                        {
                            sb.Append($",{entry.RelativFugtighedSkib.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedUdeEasyLog)
                        {
                            sb.Append($",{entry.RelativFugtighedUde.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedEksternEasyLog)
                        {
                            sb.Append($",{entry.RelativFugtighedEkstern.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        sb.Append(Environment.NewLine);
                        lineNo++;
                    }
                }
            }
            // The result is empty only when no header and no row was written, e.g. text format
            // with no matching entries; ExportCommandAction then skips saving.
            return sb.ToString();
        }

        /// <summary>
        /// Formats only entries of one environment type T, gathered by GetLog. Header and rows are
        /// chosen by comparing typeof(T), so any other T yields at most the CSV header lines. The
        /// V1 EasyLog header and rows have no Ekstern columns, so the two Ekstern flags have no
        /// effect for that type.
        /// </summary>
        private string GetAndFormatLogAsType<T>(string type) where T : ControllerLogEntryV1
        {
            StringBuilder sb = new StringBuilder();

            if (type == "easylog")
            {
                // Each environment type gets its own EasyLog header, listing only the columns its
                // rows can fill.
                if (typeof(T) == typeof(EnvironmentControllerLogEntryV1))
                {
                    StringBuilder headerContent = new StringBuilder();
                    headerContent.Append($"{this._churchName},Time");

                    if (TemperaturSkibEasyLog)
                    {
                        headerContent.Append(",Skib(°C)");
                    }

                    if (TemperaturKorEasyLog)
                    {
                        headerContent.Append(",Kor(°C)");
                    }

                    if (TemperaturOrgelEasyLog)
                    {
                        headerContent.Append(",Orgel(°C)");
                    }

                    if (TemperaturVåbenEasyLog)
                    {
                        headerContent.Append(",Våben(°C)");
                    }

                    if (TemperaturPlanEasyLog)
                    {
                        headerContent.Append(",Planovne(°C)");
                    }

                    if (TemperaturUdeEasyLog)
                    {
                        headerContent.Append(",Ude(°C)");
                    }

                    if (RelativFugtighedIndeEasyLog)
                    {
                        headerContent.Append(",RHInde(%)");
                    }

                    if (RelativFugtighedUdeEasyLog)
                    {
                        headerContent.Append(",RHUde(%)");
                    }

                    sb.Append(headerContent.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (typeof(T) == typeof(Environment2ControllerLogEntryV1))
                {
                    StringBuilder headerContent = new StringBuilder();
                    headerContent.Append($"{this._churchName},Time");

                    if (TemperaturSkibEasyLog)
                    {
                        headerContent.Append(",Skib(°C)");
                    }

                    if (TemperaturKorEasyLog)
                    {
                        headerContent.Append(",Kor(°C)");
                    }

                    if (TemperaturOrgelEasyLog)
                    {
                        headerContent.Append(",Orgel(°C)");
                    }

                    if (TemperaturVåbenEasyLog)
                    {
                        headerContent.Append(",Våben(°C)");
                    }

                    if (TemperaturPlanEasyLog)
                    {
                        headerContent.Append(",Planovne(°C)");
                    }

                    if (TemperaturUdeEasyLog)
                    {
                        headerContent.Append(",Ude(°C)");
                    }

                    if (TemperaturEksternEasyLog)
                    {
                        headerContent.Append(",Ekstern(°C)");
                    }

                    if (RelativFugtighedIndeEasyLog)
                    {
                        headerContent.Append(",RHInde(%)");
                    }

                    if (RelativFugtighedUdeEasyLog)
                    {
                        headerContent.Append(",RHUde(%)");
                    }

                    if (RelativFugtighedEksternEasyLog)
                    {
                        headerContent.Append(",RHEkstern(%)");
                    }

                    sb.Append(headerContent.ToString());
                    sb.Append(Environment.NewLine);
                }
            }

            // Same user-based CSV header as in GetAndFormatAllLogs. ExportCommandAction calls this
            // method only for Admin users, so the ENV line is the one written from there.
            if (type == "csv")
            {
                // Build csv header
                var user = this._sessionService.GetUserType();
                if (user == UserTypeEnum.SysAdmin)
                {
                    sb.AppendLine(";;SYS;Value;;;;;;;;;");
                    sb.AppendLine(";;STA;Area;T;Ts;Case;SysCtrl;SysMode;CurrState;NextState;ON;OFF");
                    sb.AppendLine(";;ERR;Code;Arg0;Arg1;Arg2;Arg3;;;;;");
                    sb.AppendLine(";;ENV;Skib;Kor;Orgel;Våbenhus;Planovne;Ude;Ekstern;RFinde;RFude;RFekstern;Vind0;Vind1");
                }
                if (user == UserTypeEnum.Admin)
                {
                    sb.AppendLine(";;ENV;Skib;Kor;Orgel;Våbenhus;Planovne;Ude;Ekstern;RFinde;RFude;RFEkstern;Vind0;Vind1");
                }
            }

            if (typeof(T) == typeof(EnvironmentControllerLogEntryV1))
            {
                // Numbering restarts at 1 on each call and, as in the other formatter, only
                // easylog rows advance it.
                int lineNo = 1;
                foreach (EnvironmentControllerLogEntryV1 log in this.GetLog<EnvironmentControllerLogEntryV1>())
                {
                    if (type == "text")
                    {
                        sb.AppendLine(
                            $"{log.Syncron} ENV: Skib[{log.TemperaturSkib}] Kor[{log.TemperaturKor}] Orgel[{log.TemperaturOrgel}] Våben[{log.TemperaturVåben}] Planovne[{log.TemperaturPlan}] Ude[{log.TemperaturUde}] RFInde[{log.RelativFugtighedSkib}] RFUde[{log.RelativFugtighedUde}] VH0[{log.Vindhastighed1}] VH1[{log.Vindhastighed2}]");
                    }
                    if (type == "csv")
                    {
                        sb.AppendLine(
                            $"{log.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};ENV;{log.TemperaturSkib};{log.TemperaturKor};{log.TemperaturOrgel};{log.TemperaturVåben};{log.TemperaturPlan};{log.TemperaturUde};{log.RelativFugtighedSkib};{log.RelativFugtighedUde};{log.Vindhastighed1};{log.Vindhastighed2}");
                    }

                    if (type == "easylog")
                    {
                        sb.Append($"{lineNo},{log.Syncron.ToString("dd-MM-yyyy HH:mm")}");

                        if (TemperaturSkibEasyLog)
                        {
                            sb.Append($",{log.TemperaturSkib.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturKorEasyLog)
                        {
                            sb.Append($",{log.TemperaturKor.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturOrgelEasyLog)
                        {
                            sb.Append($",{log.TemperaturOrgel.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturVåbenEasyLog)
                        {
                            sb.Append($",{log.TemperaturVåben.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturPlanEasyLog)
                        {
                            sb.Append($",{log.TemperaturPlan.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturUdeEasyLog)
                        {
                            sb.Append($",{log.TemperaturUde.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (RelativFugtighedIndeEasyLog)
                        {
                            sb.Append($",{log.RelativFugtighedSkib.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedUdeEasyLog)
                        {
                            sb.Append($",{log.RelativFugtighedUde.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        sb.Append(Environment.NewLine);
                        lineNo++;
                    }
                }
            }

            if (typeof(T) == typeof(Environment2ControllerLogEntryV1))
            {
                int lineNo = 1;
                foreach (Environment2ControllerLogEntryV1 log in this.GetLog<Environment2ControllerLogEntryV1>())
                {
                    // Text rows for Environment2 entries show the same fields as V1 rows; in this
                    // method the Ekstern values reach only the CSV and EasyLog forms.
                    if (type == "text")
                    {
                        sb.AppendLine(
                            $"{log.Syncron} ENV: Skib[{log.TemperaturSkib}] Kor[{log.TemperaturKor}] Orgel[{log.TemperaturOrgel}] Våben[{log.TemperaturVåben}] Planovne[{log.TemperaturPlan}] Ude[{log.TemperaturUde}] RFInde[{log.RelativFugtighedSkib}] RFUde[{log.RelativFugtighedUde}] VH0[{log.Vindhastighed1}] VH1[{log.Vindhastighed2}]");
                    }

                    if (type == "csv")
                    {
                        sb.AppendLine(
                            $"{log.Syncron.ToString("yyyy-MM-dd;HH:mm:ss")};ENV;{log.TemperaturSkib};{log.TemperaturKor};{log.TemperaturOrgel};{log.TemperaturVåben};{log.TemperaturPlan};{log.TemperaturUde};{log.TemperaturEkstern};{log.RelativFugtighedSkib};{log.RelativFugtighedUde};{log.RelativFugtighedEkstern};{log.Vindhastighed1};{log.Vindhastighed2}");
                    }

                    if (type == "easylog")
                    {
                        sb.Append($"{lineNo},{log.Syncron.ToString("dd-MM-yyyy HH:mm")}");

                        if (TemperaturSkibEasyLog)
                        {
                            sb.Append($",{log.TemperaturSkib.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturKorEasyLog)
                        {
                            sb.Append($",{log.TemperaturKor.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturOrgelEasyLog)
                        {
                            sb.Append($",{log.TemperaturOrgel.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturVåbenEasyLog)
                        {
                            sb.Append($",{log.TemperaturVåben.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturPlanEasyLog)
                        {
                            sb.Append($",{log.TemperaturPlan.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturUdeEasyLog)
                        {
                            sb.Append($",{log.TemperaturUde.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (TemperaturEksternEasyLog)
                        {
                            sb.Append($",{log.TemperaturEkstern.Replace(",", ".").Replace("Fejl", "0")}");
                        }

                        if (RelativFugtighedIndeEasyLog)
                        {
                            sb.Append($",{log.RelativFugtighedSkib.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedUdeEasyLog)
                        {
                            sb.Append($",{log.RelativFugtighedUde.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        if (RelativFugtighedEksternEasyLog)
                        {
                            sb.Append($",{log.RelativFugtighedEkstern.Replace(",", ".").Replace("Fejl", "0").Replace("255", "0")}");
                        }

                        sb.Append(Environment.NewLine);
                        lineNo++;
                    }
                }
            }

            // For CSV an Admin always gets the ENV header line, so the result is never empty in
            // that case.
            return sb.ToString();
        }

        /// <summary>
        /// Runs the export in order: channel count check, download, formatting by user type and
        /// format, save, optional clear, then resetting the channel flags. The early returns for
        /// too many channels, a failed download or empty content leave the flags as they are.
        /// </summary>
        private async Task ExportCommandAction()
        {
            #region Check ToLarge

            // Counts every set channel flag whatever the chosen format, so the limit also applies
            // to text and CSV exports.
            int numberOfSelectedChannels = 0;

            if (TemperaturSkibEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturKorEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturOrgelEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturVåbenEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturPlanEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturUdeEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (TemperaturEksternEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (RelativFugtighedIndeEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (RelativFugtighedUdeEasyLog)
            {
                numberOfSelectedChannels++;
            }

            if (RelativFugtighedEksternEasyLog)
            {
                numberOfSelectedChannels++;
            }

            // For example, choosing all ten channels gives 10, which is over 8, so a message box
            // is shown and nothing is downloaded.
            if (numberOfSelectedChannels > 8)
            {
                MessageBox.Show("Du har valgt for mange kanaler. Du kan max vælge 8.", "Fejl");
                this._deleteLog = false;
                return;
            }

            #endregion

            // A failed download returns here and leaves _logs as any earlier download left it.
            if (!await this.DownloadLog()) return;

            var user = this._sessionService.GetUserType();
            // Text and EasyLog both save with a .txt default extension.
            if (this._exportFormat == "text" || this._exportFormat == "easylog")
            {
                if (user == UserTypeEnum.Admin)
                {
                    // Interface versions above 19 select Environment2ControllerLogEntryV1 entries;
                    // 19 and below select the V1 entries.
                    if (this._sessionService.GetInterfaceVersion() > 19)
                    {
                        var env = this.GetAndFormatLogAsType<Environment2ControllerLogEntryV1>(this._exportFormat);
                        if (string.IsNullOrEmpty(env)) return;
                        this.SaveToFile(env, "txt");
                    }
                    else
                    {
                        var env = this.GetAndFormatLogAsType<EnvironmentControllerLogEntryV1>(this._exportFormat);
                        if (string.IsNullOrEmpty(env)) return;
                        this.SaveToFile(env, "txt");
                    }
                }
                else if (user == UserTypeEnum.SysAdmin || user == UserTypeEnum.God)
                {
                    // SysAdmin and God export every entry type; user types outside these branches
                    // reach no save at all.
                    var content = this.GetAndFormatAllLogs(this._exportFormat);
                    if (string.IsNullOrEmpty(content)) return;
                    this.SaveToFile(content, "txt");
                }
            }
            else if (this._exportFormat == "csv")
            {
                if (user == UserTypeEnum.Admin)
                {
                    // This branch saves without an empty check; for Admin the CSV always holds at
                    // least its header line.
                    this.SaveToFile(this._sessionService.GetInterfaceVersion() > 19
                        ? this.GetAndFormatLogAsType<Environment2ControllerLogEntryV1>(this._exportFormat)
                        : this.GetAndFormatLogAsType<EnvironmentControllerLogEntryV1>(this._exportFormat), "csv");
                }
                else if (user == UserTypeEnum.SysAdmin || user == UserTypeEnum.God)
                {
                    var content = this.GetAndFormatAllLogs(this._exportFormat);
                    if (string.IsNullOrEmpty(content)) return;
                    this.SaveToFile(content, this._exportFormat);
                }
            }

            // Runs only after an Admin save wrote a file; SysAdmin and God clear through
            // ClearLogCommand instead.
            if (user == UserTypeEnum.Admin && this._deleteLog)
            {
                this._sharedComFunc.DownloadControlWrite(new BuilderCmd107Dto() { ClearLog = true });
            }

            // Reset temperatur checkbox states
            TemperaturSkibEasyLog = false;
            TemperaturKorEasyLog = false;
            TemperaturOrgelEasyLog = false;
            TemperaturVåbenEasyLog = false;
            TemperaturPlanEasyLog = false;
            TemperaturUdeEasyLog = false;
            TemperaturEksternEasyLog = false;
            RelativFugtighedIndeEasyLog = false;
            RelativFugtighedUdeEasyLog = false;
            RelativFugtighedEksternEasyLog = false;
        }

        /// <summary>
        /// Shows a save dialog starting in the user's documents folder and writes the content with
        /// Encoding.Default. _deleteLog is cleared first, so a cancelled dialog never leaves a true
        /// value from an earlier export.
        /// </summary>
        private void SaveToFile(string content, string defaultExt)
        {
            this._deleteLog = false;
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = defaultExt;
            // Only "txt" and "csv" get a filter; any other extension leaves the dialog's default
            // filter.
            if (defaultExt == "txt")
            {
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            }

            if (defaultExt == "csv")
            {
                dlg.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            }
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed;
            // false and null both write nothing.
            if (result == true)
            {
                System.IO.File.WriteAllText(dlg.FileName, content, Encoding.Default);
                // Set only after WriteAllText returns, so a write that throws leaves it false.
                this._deleteLog = true;
            }
        }

        /// <summary>
        /// Downloads the test log into a local list that goes out of scope afterwards; only the
        /// busy messages and the status text change.
        /// </summary>
        private async Task DownloadTestLog()
        {
            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyStart));
            
            this.Message = "Henter data. Vent venligst...";

            var awaitSync = new AwaitSyncOperation();
            // The body runs through AwaitSyncOperation, and Message becomes "Success!" after
            // DownloadTestLogData returns, without checking any result.
            await awaitSync.Execute(() =>
            {
                var arrayByteData = new List<byte[]>();
                this._sharedComFunc.DownloadTestLogData(ref arrayByteData);

                this.Message = "Success!";
            });

            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));
        }

        private async Task<bool> DownloadLog()
        {

            // Invoke runs the busy-start send on the UI thread and blocks until it is done, before
            // the status text is set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyStart));
            });

            this.Message = "Henter data. Vent venligst...";

            return await this.ExecuteDownload();
        }

        /// <summary>
        /// Callback handed to DownloadLogData; it runs on the worker task, e.g. 42 gives "Hentet:
        /// 42%".
        /// </summary>
        private void DownloadProgress(int percentDone)
        {
            this.DataDownloadProgress = $"Hentet: {percentDone}%";
        }

        /// <summary>
        /// Runs the blocking download on a task from Task.Factory.StartNew and reports the outcome
        /// through a TaskCompletionSource. Both paths send the busy-end message through the
        /// dispatcher before setting the result, so the busy state has ended before the caller
        /// resumes.
        /// </summary>
        private async Task<bool> ExecuteDownload()
        {
            var tcs = new TaskCompletionSource<bool>();
            await Task.Factory.StartNew(() =>
            {
                var arrayByteData = new List<byte[]>();

                // DownloadLogData fills the list by ref with the raw chunks and takes the progress
                // callback. On a false return, _logs keeps its previous value.
                if (!this._sharedComFunc.DownloadLogData(ref arrayByteData, this.DownloadProgress))
                {
                    this.Message = "Fejl. Data blev ikke hentet rigtigt.";
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));
                    });
                    tcs.SetResult(false);
                    return;
                }

                // Clears the progress text so a later failure shows no stale percentage.
                this.DataDownloadProgress = "";

                this.Message = "Data blev hentet.";

                var logParser = new LogParser();
                var dataToParse = new List<byte>();

                // The chunks are joined in order into one buffer so the parser sees a single byte
                // stream, e.g. chunks of 256 and 100 bytes give 356 bytes.
                foreach (var item in arrayByteData)
                {
                    dataToParse.AddRange(item);
                }

                logParser.SetData(dataToParse.ToArray());
                // Replaces the shared list before the result is set, so the formatters that run
                // next see this download.
                this._logs = logParser.Parse();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));
                });

                tcs.SetResult(true);
            });

            // Awaiting the StartNew task first means the body has finished, so the completion
            // source's task is already complete here.
            return await tcs.Task;
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both visibility flags are reset first, so a change of user between visits hides
            // whatever the earlier user type showed.
            this.ClearLogVisible = false;
            this.ShowWarningAboutAutoDeleteLogAfterDownload = false;

            var interfaceVersion = this._sessionService.GetInterfaceVersion();
            // Reads the controller configuration for the session's interface version; only the
            // church name is taken from it.
            var data = this._sharedComFunc.ConfigurationRead(interfaceVersion);

            if (data.ContainsKey(ProtocolPropertyNameEnum.ConfigurationKirkenavn))
            {
                this._churchName = data[ProtocolPropertyNameEnum.ConfigurationKirkenavn];
            }

            var user = this._sessionService.GetUserType();
            // SysAdmin and God see the clear option, Admin sees the auto-delete warning instead,
            // and other user types see neither.
            if (user == UserTypeEnum.SysAdmin || user == UserTypeEnum.God)
            {
                this.ClearLogVisible = true;
            }
            else if (user == UserTypeEnum.Admin)
            {
                this.ShowWarningAboutAutoDeleteLogAfterDownload = true;
            }

            // Uses the same version test that picks Environment2 entries in the export path.
            this.IsEnabledDueToPidVersion = this._sessionService.GetInterfaceVersion() > 19;
        }
    }
}
