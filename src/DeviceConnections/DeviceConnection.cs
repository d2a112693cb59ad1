/*
 * Declares the common base for a connector to an access-control or time-clock terminal. Subclasses
 * pass every setting through the protected constructor, which copies each one into a protected
 * field, and they must implement every abstract device operation. Callers add handlers to the
 * public delegate fields, and a subclass invokes those fields directly. The base class itself adds
 * only small helpers that call none of the abstract operations: reading the machine number,
 * turning _lastError into spaced text, printing a timestamped log line, and joining an id list
 * with colons.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

namespace DeviceConnections
{
    /// <summary>
    /// Used for the connect and disconnect notifications, which carry only the device id string
    /// instead of an EventArgs object.
    /// </summary>
    public delegate void DeviceConnectionEventHandler(object sender, string idDevice);

    public abstract class DeviceConnection
    {
        ////////////////////////////////////////////////////////////////
        // Configurações
        //
        protected string _idDevice;
        protected string _name;
        protected string _location;
        protected int _password;
        protected string _ip;
        protected int _port;
        protected bool _enable;
        protected int _machineNumber;
        protected bool _timeDevice;
        protected bool _accessDevice;
        protected bool _isAdms;
        protected string _serialNumber;
        protected bool _deleteMovimentsAfterImport;
        protected bool _isIntegrated;
        protected bool _needCardConversion;
        protected bool _needSentTwoCards;
        protected int _numberToAddTwoCards;

        ////////////////////////////////////////////////////////////////
        // Estado
        //
        protected bool _connected;
        /// <summary>
        /// The base class never assigns this, so it holds its type's default until a subclass sets
        /// it; GetStringFromLastError reads it.
        /// </summary>
        protected LastError _lastError;
        protected string _lastErrorString;
        protected DevicesType _deviceType;
        protected TimeTrackDevicesType _timeTrackDeviceType;
        protected int _timerBufferInterval;
        protected Hashtable _kspIdDevRelations;

        ////////////////////////////////////////////////////////////////
        // Eventos: o sistema assina com +=, o conector chama diretamente
        //
        public EventHandler<DeviceConnVerifyEventArgs> UserVerify = delegate { };
        /// <summary>
        /// Every notification starts as an empty delegate, so a subclass can invoke it with no null
        /// check even when nobody has subscribed. These are plain public fields, not events, so any
        /// code can also invoke them, and an assignment with = replaces every handler added so far.
        /// </summary>
        public EventHandler<DeviceConnNotVerifyEventArgs> UserNotVerify = delegate { };
        public EventHandler<FingerEventArgs> FingerOnDevice = delegate { };
        public EventHandler<RFIDCardVerifyEventArgs> RFIDCardVerify = delegate { };
        public DeviceConnectionEventHandler ConnectedDevice = delegate { };
        public DeviceConnectionEventHandler DisconnectedDevice = delegate { };
        public EventHandler<DeviceConnErrorEventArgs> ErrorConnectingDevice = delegate { };

        /// <summary>
        /// Only subclasses can call this constructor. It stores each argument in its field as
        /// given, with no checks, so null strings or out-of-range numbers reach the subclass
        /// unchanged. The state fields (_connected, _lastError and the rest) keep their type
        /// defaults: false, 0 or null.
        /// </summary>
        protected DeviceConnection(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, bool timeDevice, bool accessDevice, bool isAdms, string serialNumber, bool deleteMovimentsAfterImport, bool isIntegrated, bool needCardConversion, bool needSentTwoCards, int numberToAddTwoCards)
        {
            _idDevice = idDevice;
            _name = name;
            _location = location;
            _password = password;
            _ip = ip;
            _port = port;
            _enable = enable;
            _machineNumber = machineNumber;
            _timeDevice = timeDevice;
            _accessDevice = accessDevice;
            _isAdms = isAdms;
            _serialNumber = serialNumber;
            _deleteMovimentsAfterImport = deleteMovimentsAfterImport;
            _isIntegrated = isIntegrated;
            _needCardConversion = needCardConversion;
            _needSentTwoCards = needSentTwoCards;
            _numberToAddTwoCards = numberToAddTwoCards;
        }

        /// <summary>
        /// Callers can only read this. It returns the machine number given to the constructor
        /// unless a subclass changes the protected field.
        /// </summary>
        public int MachineNumber
        {
            get { return _machineNumber; }
        }

        /// <summary>
        /// The lookbehind for a lowercase letter and the lookahead for an uppercase one match only
        /// the empty gap between them, so a space is inserted and no character is removed. For
        /// example, a text such as ReadFailed becomes Read Failed. Runs of capitals are not split,
        /// so IPBusy stays IPBusy, and text with no such gap comes back unchanged.
        /// </summary>
        public string GetStringFromLastError()
        {
            return Regex.Replace(_lastError.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        /// <summary>
        /// Writes to standard output. Each line starts with the local time in 24-hour
        /// year-month-day hour:minute:second form, then the device id in brackets. A null _idDevice
        /// just leaves the brackets empty, because string concatenation treats null as empty.
        /// </summary>
        public void LogMessage(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _idDevice + "] " + message);
        }

        /// <summary>
        /// Joins the elements' ToString texts with colons. For example, 1, 5 and 9 give 1:5:9, a
        /// single id gives just that id, an empty list gives an empty string, and a null element
        /// leaves an empty slot (1::9). A null list throws when ToArray is called on it.
        /// </summary>
        public string GetZKListFormatedString(ArrayList ids)
        {
            return string.Join(":", ids.ToArray());
        }

        /// <summary>
        /// These operations are declared only. What each result means and how failure is reported
        /// depends entirely on the subclass, because nothing in this class calls them.
        /// </summary>
        public abstract bool CheckConnection();
        public abstract bool ConnectEthernet();
        public abstract bool ConnectCOM();
        public abstract bool Disconnect();
        public abstract bool EnableDevice(bool enable);
        public abstract bool Restart();
        public abstract bool ClearAdministrators();
        public abstract bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool ClearAllData();
        public abstract bool SetDeviceTime(int timeZoneGMT);
        public abstract bool CancelOperation();
        public abstract bool StartIdentifyMode();
        public abstract bool StartEnroll(int userId, int fingerID);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes);
        public abstract bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime);
        public abstract DataTable GetUserInfo(int dwEnrollNumber);
        public abstract DataTable GetAllUserInfo();
        public abstract DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm);
        public abstract int GetDeviceInfo(int dwInfo);
        public abstract string FirmwareVersion();
        public abstract string ProductCode();
        public abstract bool Beep(int delayMS);
        public abstract bool PlaySound(int index);
        public abstract bool ClearLCD();
        public abstract bool WriteToLCD(int row, int col, string text);
        public abstract int GetDeviceStatus(int dwInfo);
        public abstract DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber);
        public abstract DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber);
        public abstract void SetCardNumber(int index, uint cardNumber);
        public abstract bool RefreshData();
        public abstract bool ReleaseMovimentsOnBuffer();
        public abstract bool StartRealTimeReads();
        public abstract bool StopRealTimeReads();
        public abstract bool RemoveIDFromHashTable(string key);
        public abstract bool UnlockDoor(int delay, int doorNumber);
        /// <summary>
        /// Time zone ids arrive as an ArrayList. GetZKListFormatedString above is the shared helper
        /// that turns such a list into one colon-separated string.
        /// </summary>
        public abstract bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds);
        public abstract bool EnableUser(int enrollNumber, bool enable);
        public abstract bool SetUserGroup(int enrollNumber, string idGroup, int userGroup);
        public abstract bool SetGroupTZ(int groupId, ArrayList timeZoneIds);
        /// <summary>
        /// DayScheduleBlock.GetTZStringZK reads a Hashtable of this shape, with DayOfWeek keys and
        /// DayScheduleBlock values, and builds eight digits per day from Sunday to Saturday, 56 in
        /// all. For example, with only Monday set to 08:00–17:30 it gives 00000000, then 08001730,
        /// then 00000000 five times. A missing key, or a value that is not a DayScheduleBlock,
        /// counts as 00000000. The keys must be DayOfWeek values, because a boxed int key such as 1
        /// is not equal to DayOfWeek.Monday.
        /// </summary>
        public abstract bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone);
        public abstract string ReadFingerPrint();
        public abstract DataTable ReadFingerPrintZKUSBv10();
        public abstract bool SwitchRelay(string idDevice, int doorNumber, bool activate);
        public abstract bool InitSDK();
        public abstract bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates);
        public abstract DataTable GetNewRecords();
        public abstract bool Restart(string idDevice);
        public abstract bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing);
        public abstract bool ReadCard();
        public abstract bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3);
        public abstract bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint);
        public abstract string getWorkCode(string workCodeId);
        public abstract string setWorkCode(string workCodeId, string workCodeName);
        public abstract string deleteWorkCode(string workCodeId);
        public abstract string ReadTag();
        public abstract bool WriteTag(string tagNumber);
        public abstract Byte[] StartEnrollWithReturn(int userId, int fingerID);
        public abstract string ReadCardWithReturn();
        public abstract string ReadSystemInfo();
        public abstract string ReadConfig();
        public abstract bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port);
        public abstract bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5);
        public abstract bool deleteInbioMultiCard(string index, string group);
        public abstract bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template);
        public abstract bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult);
    }
}
