/*
 * Runs a dialog that takes text from a barcode scanner, passes each completed scan to a Scanner
 * object and shows the device results it reports. The constructor builds the Scanner from
 * configured prefixes, replays the existing station assignments into it and snapshots its results
 * into Devices. Scanner events add newly seen cables and DUTs to the shared item lists and refresh
 * Devices when an item is removed. Applying the dialog stores the maximum scan length in the main
 * configuration and saves it.
 */
using RENDANOR.LTT.Commands;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.ViewModels.Base;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList;
using RENDANOR.LTT.ViewModels.Main;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RENDANOR.LTT.Model.EF;
using RENDANOR.LTT.ViewModels.TestStation;

namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationScanner
{
    public class TestStationScanViewModel : DialogViewModelBase
    {
        #region Members
        private ObservableCollection<TestStationConfigScanResult> _devices;
        private string _scanInputText;
        private string _errorText;
        private Scanner _scanner;
        private bool _scanAborted;

        /// <summary>
        /// These are the characters Windows forbids in file names; the ScanInputText setter strips
        /// them from every value.
        /// </summary>
        private List<string> _invalidCharacters = new List<string>() { "<", ">", ":", "\"", "/", "\\", "|", "?", "*" };
        #endregion

        #region Properties
        public ObservableCollection<TestStationConfigScanResult> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public string ScanInputText
        {
            get => _scanInputText;
            // Setting null throws NullReferenceException at Replace, so callers must pass a
            // string. Newline and space are kept because ScanInputChanged treats them as the end
            // of a scan.
            set
            {
                foreach (var invalidChar in _invalidCharacters)
                {
                    value = value.Replace(invalidChar, "");
                }

                SetProperty(ref _scanInputText, value);
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        public int MaxCharacters { get; set; }

        public List<ItemListBase<string>> CableItems { get; private set; }
        public List<ItemListBase<DUT>> DutItems { get; private set; }

        public bool ScanAborted
        {
            get => _scanAborted;
            set => SetProperty(ref _scanAborted, value);
        }
        #endregion

        #region Commands
        public DelegateCommand AbortCurrentScanCommand { get; private set; }
        #endregion

        #region CTor
        public TestStationScanViewModel(TestStationCollection testStations, List<ItemListBase<string>> cableItems, List<ItemListBase<DUT>> dutItems)
        {
            // The scanner has to exist before SetStations feeds it the current assignments.
            InitScanner();

            DisplayName = "TestStation Scanner";
            ScanInputText = string.Empty;
            MaxCharacters = GlobalConfig.MainConfig.ScannerSettings.ScannerMaxChars;

            DutItems = dutItems;
            CableItems = cableItems;

            SetStations(testStations);
            AbortCurrentScanCommand = new DelegateCommand(OnAbortCurrentScan);
        }
        #endregion

        #region OnApply
        public override bool OnApply()
        {
            GlobalConfig.MainConfig.ScannerSettings.ScannerMaxChars = MaxCharacters;
            GlobalConfig.SaveMainConfig();

            return base.OnApply();
        }
        #endregion

        #region Init Devices
        private void InitScanner()
        {
            _scanner = new Scanner(GlobalConfig.MainConfig.ScannerSettings.ScannerStationPrefix,
                                   GlobalConfig.MainConfig.ScannerSettings.ScannerCablePrefix,
                                   GlobalConfig.MainConfig.ScannerSettings.ScannerDutPrefix);
            _scanner.OnCableAdded += CableAdded;
            _scanner.OnDutAdded += DutAdded;
            _scanner.OnItemRemoved += ItemRemoved;
        }

        /// <summary>
        /// Handles only stations whose cable id has the cable prefix. For each, it feeds in the
        /// station id (station prefix plus display index) and then the cable. When the DUT name has
        /// the DUT prefix, it also feeds in the cable again and then the DUT. This replays the
        /// assignments into the scanner as if they had been scanned, after which all devices are
        /// deactivated and Devices is refreshed.
        /// </summary>
        private void SetStations(TestStationCollection testStations)
        {
            foreach (var station in testStations)
            {
                if (station.CableId.StartsWith(Scanner.CablePrefix)) //Check if station is reserverd
                {
                    _scanner.AddItem(Scanner.StationPrefix + station.TestStationDisplayIndex.ToString());
                    _scanner.AddItem(station.CableId);
                    if (station.DUT.Name.StartsWith(Scanner.DutPrefix)) //Check if station has DUT
                    {
                        _scanner.AddItem(station.CableId);
                        _scanner.AddItem(station.DUT.Name);
                    }
                }
            }

            _scanner.DeactivateAllDevices();
            InitDevices();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Acts only once the text ends in a newline or space. The item loses every QR substring
        /// and its surrounding whitespace, then is cut to its last MaxCharacters characters, so
        /// with MaxCharacters 5 the input ABCDEFG becomes CDEFG. The input is cleared after a
        /// success or an InvalidScannerInputException; any other exception leaves it in place.
        /// </summary>
        public void ScanInputChanged()
        {
            if (IsTerminatedString(ScanInputText))
            {               
                try
                {
                    string newScannedItem = PrepareInputText(ScanInputText);
                    if (newScannedItem.Length > MaxCharacters)
                    {
                        newScannedItem = new string(newScannedItem.Reverse().Take(MaxCharacters).Reverse().ToArray());
                    }

                    _scanner.AddItem(newScannedItem);   
                    InitDevices();                 
                    ErrorText = string.Empty;
                }
                catch (InvalidScannerInputException ex)
                {
                    ErrorText = GetErrorText(ex.Message);
                    PlayErrorSoundAsync();
                }

                ScanInputText = string.Empty;
            }
        }

        private bool IsTerminatedString(string scanInputText)
        {
            return !string.IsNullOrWhiteSpace(scanInputText) && (scanInputText.EndsWith("\n") || scanInputText.EndsWith(" "));
        }

        private string PrepareInputText(string scanInputText)
        {
           return scanInputText.Replace("QR", "").Trim();
        }

        /// <summary>
        /// Chooses the prompt by a case-insensitive search for cable in the message.
        /// </summary>
        private string GetErrorText(string errorMsg)
        {
            if (errorMsg.ToLower().Contains("cable"))
            {
                return string.Format("{0}. Please enter a cable.", errorMsg);
            }
            else
            {
                return string.Format("{0}. Plese enter a station or a DUT.", errorMsg);
            }
        }

        /// <summary>
        /// Playback runs on a thread-pool thread so that the blocking PlaySync does not hold up the
        /// caller. PlayErrorSound catches every exception, so none reaches this async void method.
        /// </summary>
        private async void PlayErrorSoundAsync()
        {
            await Task.Run(() => PlayErrorSound());
        }

        private static void PlayErrorSound()
        {
            try
            {
                using (System.IO.UnmanagedMemoryStream sound = Resources.Resources.AlarmSound)
                using (System.Media.SoundPlayer player = new System.Media.SoundPlayer(sound))
                {
                    player.PlaySync();
                }
            }
            catch (Exception)
            {
                // No exception to be thrown.
            }
        }

        /// <summary>
        /// Adds the DUT only if no item already has exactly that name, compared case-sensitively,
        /// so repeated scans do not add duplicates.
        /// </summary>
        private void DutAdded(string dutName)
        {
            if (DutItems.Where(x => x.ItemName.Equals(dutName)).FirstOrDefault() == null)
            {
                DutItems.Add(new DutItemList(new DUT() { Name = dutName }, true));
            }
        }

        /// <summary>
        /// Uses the same case-sensitive duplicate check for cables.
        /// </summary>
        private void CableAdded(string cableName)
        {
            if (CableItems.Where(x => x.ItemName.Equals(cableName)).FirstOrDefault() == null)
            {
                CableItems.Add(new CableIdItemList(cableName, true));
            }
        }

        private void ItemRemoved()
        {
            InitDevices();
        }

        private void InitDevices()
        {
            Devices = new ObservableCollection<TestStationConfigScanResult>(_scanner.GetResults());
        }

        /// <summary>
        /// ScanAborted is set to false and then to true so that its value changes on every abort,
        /// even when it was already true from a previous one.
        /// </summary>
        private void OnAbortCurrentScan(object obj)
        {
            ScanAborted = false;
            _scanner.AbortCurrentScan();
            ErrorText = string.Empty;
            ScanAborted = true;            
        }
        #endregion
    }
    #region Device
    public class Device : PropertyChangedBase
    {
        #region Member    
        private bool _isActive;
        private string _name;
        #endregion

        #region Properties
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public string Name
        {
            get => _name;
            // Null is stored as an empty string, so Name is never null.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                SetProperty(ref _name, value);
            }
        }
        #endregion

        #region Ctor
        public Device()
        {
            Name = string.Empty;
            IsActive = false;
        }

        /// <summary>
        /// IsActive keeps its default of false.
        /// </summary>
        public Device(string name)
        {
            Name = name;
        }
        #endregion       
    }
    #endregion

    #region class InvalidScannerInputException
    /// <summary>
    /// Its message is what GetErrorText wraps into the prompt shown in ErrorText.
    /// </summary>
    public class InvalidScannerInputException : Exception
    {
        #region builder
        public InvalidScannerInputException() { }
        public InvalidScannerInputException(string msg) : base(msg) { }
        #endregion
    }
    #endregion
}
