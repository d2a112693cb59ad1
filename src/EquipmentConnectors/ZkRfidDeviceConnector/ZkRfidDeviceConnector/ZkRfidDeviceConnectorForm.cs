/*
 * Links a ZK RFID terminal, driven through the AxCZKEM ActiveX control, to the shared
 * DeviceConnection contract. The constructor takes that control from a companion
 * ZkRfidDeviceConnectorFormObj, which also owns a polling timer. The public CtrlBioComm_ handlers
 * pass control events on through base-class callbacks such as UserVerify, RFIDCardVerify and
 * ConnectedDevice. ConnectEthernet opens the network link and drains the buffered real-time
 * records, with _isReleasingMoviments set so those records are not reported; only then does it
 * start the timer, the same timer that StartRealTimeReads and StopRealTimeReads switch on and off.
 * Many operations wrap one control call, and on an exception they record a LastError code, build
 * its text with GetStringFromLastError and raise ErrorConnectingDevice; several overrides make no
 * device call and go straight to that error path.
 */
using System;
using System.Windows.Forms;
using DeviceConnections;
using System.Threading;
using Axzkemkeeper;
using AccessUtils;
using System.Data;
using System.Collections;
using System.Globalization;

namespace ZkRfidDeviceConnectorForm
{
    /// <summary>
    /// The companion form object receives this instance in the constructor, and the public handlers
    /// below take the control's event argument types. Device callbacks and caller requests
    /// therefore act on the same fields, such as _connected and _isReleasingMoviments.
    /// </summary>
    public class ZkRfidDeviceConnectorForm : DeviceConnection
    {
        ////////////////////////////////////////////////////////////////
        // Objetos
        //
        private AxCZKEM _zkRfidDevice;
        /// <summary>
        /// Companion form object that hosts the control and the buffer timer; this class uses it
        /// only to set the timer's interval and to enable or disable the timer.
        /// </summary>
        private ZkRfidDeviceConnectorFormObj _zkRfidDeviceForm;
        /// <summary>
        /// True only while ReleaseMovimentsOnBuffer drains the real-time log.
        /// CtrlBioComm_OnAttTransaction checks it, so records pulled during the drain are not
        /// passed on as new verifications. ReleaseMovimentsOnBuffer clears it on both the normal
        /// and the exception path.
        /// </summary>
        private bool _isReleasingMoviments;

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="idDevice">Id Device</param>
        /// <param name="name">Nome</param>
        /// <param name="location">Local</param>
        /// <param name="password">Senha</param>
        /// <param name="ip">Endereço Ip</param>
        /// <param name="port">Porta</param>
        public ZkRfidDeviceConnectorForm(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, bool timeDevice, bool accessDevice, bool isAdms, string serialNumber, bool deleteMovimentsAfterImport, bool isIntegrated, bool needCardConversion, bool needSentTwoCards, int numberToAddTwoCards)
            : base(idDevice, name, location, password, ip, port, enable, machineNumber, timeDevice, accessDevice, isAdms, serialNumber, deleteMovimentsAfterImport, isIntegrated, needCardConversion, needSentTwoCards, numberToAddTwoCards)
        {
            // The form object must be built first, because the next line takes _zkRfidDevice from
            // the form's ZkRfidBioDevice property.
            _zkRfidDeviceForm = new ZkRfidDeviceConnectorFormObj(this);
            _zkRfidDevice = _zkRfidDeviceForm.ZkRfidBioDevice;
            // Starts false, so transaction events are forwarded until the first drain begins.
            _isReleasingMoviments = false;

            _deviceType = DevicesType.ZkRfid;
            _timeTrackDeviceType = TimeTrackDevicesType.ZkRfid;
            // 30000 ms, that is 30 seconds. It is applied to the form's timer only in
            // ConnectEthernet after a successful connect, not here.
            _timerBufferInterval = 30000;

            // Starts empty, and nothing in this class adds to it; RemoveIDFromHashTable here does
            // not touch it.
            _kspIdDevRelations = new Hashtable();
        }

        ////////////////////////////////////////////////////////////////
        // Eventos do Controle BioComm
        //
        public void CtrlBioComm_OnAlarm(System.Object sender, _IZKEMEvents_OnAlarmEvent e)
        {
        }

        /// <summary>
        /// Rebuilds the record time from the event's separate year-to-second fields and forwards
        /// the enroll number, verify method and attendance state to UserVerify. The last four
        /// arguments are always "-1", "-1", -1 and -1.
        /// </summary>
        public void CtrlBioComm_OnAttTransaction(System.Object sender, _IZKEMEvents_OnAttTransactionEvent e)
        {
            // Records read again by ReleaseMovimentsOnBuffer would otherwise reach UserVerify as
            // new verifications, so they are dropped while the flag is set.
            if (_isReleasingMoviments)
                return;

            // The DateTime constructor throws ArgumentOutOfRangeException for an impossible field,
            // such as month 13 or second 60, and that exception leaves this handler.
            DateTime timeRtLog = new DateTime(e.year, e.month, e.day, e.hour, e.minute, e.second);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, e.enrollNumber, e.verifyMethod, timeRtLog, e.attState, "-1", "-1", -1, -1));
        }

        /// <summary>
        /// Mirrors the success branch of ConnectEthernet: it marks the link up and turns the buffer
        /// timer on, then informs listeners through ConnectedDevice, passing the control as sender
        /// rather than this connector.
        /// </summary>
        public void CtrlBioComm_OnConnected(System.Object sender, System.EventArgs e)
        {
            _connected = true;
            _zkRfidDeviceForm.EnableTimer();
            ConnectedDevice(sender, _idDevice);
        }

        public void CtrlBioComm_OnDeleteTemplate(System.Object sender, _IZKEMEvents_OnDeleteTemplateEvent e)
        {
        }

        /// <summary>
        /// Disconnect itself leaves the timer running, so this handler is where the buffer timer
        /// stops when the control reports the link down; listeners are then told through
        /// DisconnectedDevice.
        /// </summary>
        public void CtrlBioComm_OnDisConnected(System.Object sender, System.EventArgs e)
        {
            _connected = false;
            _zkRfidDeviceForm.DisableTimer();
            DisconnectedDevice(sender, _idDevice);
        }

        public void CtrlBioComm_OnDoor(System.Object sender, _IZKEMEvents_OnDoorEvent e)
        {
        }

        public void CtrlBioComm_OnEMData(System.Object sender, _IZKEMEvents_OnEMDataEvent e)
        {
        }

        public void CtrlBioComm_OnEmptyCard(System.Object sender, _IZKEMEvents_OnEmptyCardEvent e)
        {
        }

        public void CtrlBioComm_OnEnrollFinger(object sender, _IZKEMEvents_OnEnrollFingerEvent e)
        {
        }

        public void CtrlBioComm_OnFinger(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Passes on only the score of the finger read, together with this device's id, name and
        /// IP.
        /// </summary>
        public void CtrlBioComm_OnFingerFeature(System.Object sender, _IZKEMEvents_OnFingerFeatureEvent e)
        {
            FingerOnDevice(this, new FingerEventArgs(_idDevice, _name, _ip, e.score));
        }

        /// <summary>
        /// In the default unchecked context the int-to-uint cast keeps the bit pattern: a card
        /// number of -1 arrives as 4294967295, while any non-negative number passes unchanged.
        /// </summary>
        public void CtrlBioComm_OnHIDNum(object sender, _IZKEMEvents_OnHIDNumEvent e)
        {
            RFIDCardVerify(this, new RFIDCardVerifyEventArgs(_idDevice, _name, _ip, (uint)e.cardNumber));
        }

        public void CtrlBioComm_OnKeyPress(System.Object sender, _IZKEMEvents_OnKeyPressEvent e)
        {
        }

        public void CtrlBioComm_OnNewUser(System.Object sender, _IZKEMEvents_OnNewUserEvent e)
        {
        }

        /// <summary>
        /// Only a userID of -1 produces an event; any other userID is ignored here.
        /// </summary>
        public void CtrlBioComm_OnVerify(System.Object sender, _IZKEMEvents_OnVerifyEvent e)
        {
            if (e.userID == -1)
            {
                // The time comes from the PC clock when the event is handled, not from the device.
                DateTime timeRtLog = System.DateTime.Now;
                UserNotVerify(this, new DeviceConnNotVerifyEventArgs(_idDevice, _name, _ip, timeRtLog)); 
            }
        }

        public void CtrlBioComm_OnWriteCard(System.Object sender, _IZKEMEvents_OnWriteCardEvent e)
        {
        }

        ////////////////////////////////////////////////////////////////
        // Funções
        //
        public override bool CheckConnection()
        {
            bool result = false;
            try
            {
                if (_zkRfidDevice.ReadRTLog(_machineNumber))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Asks the device for its real-time log, then calls GetRTLog until it returns false, which
        /// empties that buffer. The loop body is empty because each GetRTLog call itself consumes a
        /// record. The result is true whenever ReadRTLog succeeded, however many records followed.
        /// Exceptions are not caught here; ReleaseMovimentsOnBuffer catches them.
        /// </summary>
        public bool CheckConnect()
        {
            bool retorno = false;
            if (_zkRfidDevice.ReadRTLog(_machineNumber))
            {
                while (_zkRfidDevice.GetRTLog(_machineNumber))
                {
                }

                retorno = true; 
            }
            return retorno;
        }

        public override bool ConnectEthernet()
        {
            bool result = false;
            try
            {
                // Only a nonzero password is sent before connecting; with 0, SetCommPassword is
                // not called.
                if (_password != 0)
                    _zkRfidDevice.SetCommPassword(_password);                  

                // A false from Connect_Net returns false with no error event; only an exception
                // reaches the error path below.
                result = _zkRfidDevice.Connect_Net(_ip, _port);


                if (result)
                {
                    // The drain runs before the timer is enabled, with _isReleasingMoviments set
                    // so the drained records are not forwarded. Its result is ignored, so a failed
                    // drain does not fail the connect.
                    ReleaseMovimentsOnBuffer(); 
                    // Applies the 30-second interval set in the constructor each time a connection
                    // succeeds.
                    _zkRfidDeviceForm.SetTimerInterval(_timerBufferInterval);
                    _zkRfidDeviceForm.EnableTimer();

                    // Set here as well as in CtrlBioComm_OnConnected, so the flag is true after a
                    // successful call even if that event is not raised.
                    _connected = true;
                }

                return result;
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorConnecting;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false; 
            }           
        }

        /// <summary>
        /// This connector makes no serial connection. The method always reaches the catch block,
        /// records ErrorExecutingFunction, raises ErrorConnectingDevice and returns false.
        /// </summary>
        public override bool ConnectCOM()
        {
            try
            {

                throw new System.Exception(); 
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false; 
            }
        }

        /// <summary>
        /// _connected is cleared only when the control call returns without an exception. Stopping
        /// the buffer timer is left to CtrlBioComm_OnDisConnected or StopRealTimeReads.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                _zkRfidDevice.Disconnect();
                _connected = false;
                return true;
            }
            catch (Exception) 
            {
                _lastError = LastError.ErrorDisconnecting;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false; 
            }
        }

        /// <summary>
        /// Like the single-call wrappers that follow, returns the control's own boolean result.
        /// Only an exception is turned into a LastError code specific to the call, plus an
        /// ErrorConnectingDevice event.
        /// </summary>
        public override bool EnableDevice(bool enable)
        {
            try
            {
                return _zkRfidDevice.EnableDevice(_machineNumber, enable);
            }
            catch
            {
                _lastError = LastError.ErrorEnableDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool Restart()
        {
            try
            {
                // Uses the connector's machine number; the Restart overload that takes an idDevice
                // string makes no device call.
                return _zkRfidDevice.RestartDevice(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorRestartDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearAdministrators()
        {
            try
            {
                return _zkRfidDevice.ClearAdministrators(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearAdmins;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// With byPeriod, only records between the two dates are deleted, both formatted as
        /// year-month-day hour:minute:second with the invariant culture so separators and digits do
        /// not follow regional settings; otherwise ClearGLog removes the whole attendance log.
        /// </summary>
        public override bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                if (byPeriod)
                    return _zkRfidDevice.DeleteAttlogBetweenTheDate(_machineNumber, startDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), endDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                return _zkRfidDevice.ClearGLog(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearLog;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearAllData()
        {
            try
            {
                // ClearKeeperData is issued against this connector's machine number; its result is
                // returned unchanged.
                return _zkRfidDevice.ClearKeeperData(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearAllData;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetDeviceTime(int timeZoneGMT)
        {
            try
            {
                // Values outside -12 to 12 fall back to the control's SetDeviceTime, which takes
                // no time argument from this code.
                if (timeZoneGMT > 12 || timeZoneGMT < -12)
                    return _zkRfidDevice.SetDeviceTime(_machineNumber);

                TimeZoneInfo tzone = TimeZoneInfo.Local;
                // BaseUtcOffset is the PC zone's standard offset, and only its Hours part is used
                // below, so a +05:30 zone counts as +5.
                TimeSpan offset = tzone.BaseUtcOffset;
                
                DateTime today = DateTime.Now;
                // Rebuilds the current PC time with whole seconds only, dropping fractions of a
                // second before the shift.
                DateTime dateToSync = new DateTime(today.Year, DateTime.Now.Month, DateTime.Now.Day,
                    DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                // Shifts PC local time to the requested zone by the difference in whole hours. For
                // example, on a PC at UTC-3 (offset.Hours is -3), timeZoneGMT -5 gives
                // AddHours(-2), so 14:00 is sent as 12:00; timeZoneGMT 1 gives AddHours(4), so
                // 14:00 is sent as 18:00.
                dateToSync = dateToSync.AddHours(timeZoneGMT - offset.Hours); 

                // SetDeviceTime2 takes the date and time as six separate integers rather than a
                // DateTime.
                return _zkRfidDevice.SetDeviceTime2(_machineNumber, dateToSync.Year, dateToSync.Month, dateToSync.Day,
                    dateToSync.Hour, dateToSync.Minute, dateToSync.Second);
            }
            catch
            {
                _lastError = LastError.ErrorSetDeviceTime;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool CancelOperation()
        {
            try
            {
                // Cancels the control's current operation; no machine number is passed.
                return _zkRfidDevice.CancelOperation();
            }
            catch
            {
                _lastError = LastError.ErrorCancelOp;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartIdentifyMode()
        {
            try
            {
                // Puts the terminal back into identify mode through StartIdentify; failures that
                // throw are reported as ErrorStartIdentifyMode.
                return _zkRfidDevice.StartIdentify();
            }
            catch
            {
                _lastError = LastError.ErrorStartIdentifyMode;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartEnroll(int userId, int fingerID)
        {
            try
            {
                // Passes userId and fingerID straight to the control, with no machine number.
                return _zkRfidDevice.StartEnroll(userId, fingerID);
            }
            catch
            {
                _lastError = LastError.ErrorStartEnroll;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Makes no device call: the method always reaches the catch block, reports
        /// ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword)
        {
            try
            {
                throw new System.Exception(); 
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Same as the overload above: templateBytes is never sent, and the call always ends in
        /// ErrorExecutingFunction and false.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            try
            {   
                throw new System.Exception();  
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// No face data is written; the method always reports ErrorExecutingFunction and returns
        /// false.
        /// </summary>
        public override bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length)
        {
            try
            {   
                throw new System.Exception();  
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// startTime and endTime are not used, and hasAccess is always passed as true.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, 
            int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime)
        {
            return this.PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, true);
        }

        /// <summary>
        /// group, startTime and endTime are not used; the caller's hasAccess is passed through.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password,
           int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime)
        {
            return this.PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, hasAccess);
        }

        /// <summary>
        /// Returns a table with one row when the control finds the enroll number, and an empty
        /// table when it does not. It returns null only when an exception is caught.
        /// </summary>
        public override DataTable GetUserInfo(int dwEnrollNumber)
        {
            try
            {
                DataTable dtUserInformation = AccessUtils.AccessUtils.GenerateUserInformationTable();

                string dwName = string.Empty;
                string dwPassword = string.Empty;
                int idwPrivilege = -1;
                bool isEnabled = false;
                string strCardNumber = string.Empty;

                // The four ref values start as empty strings, -1 and false, so those are what
                // remain if the control leaves them unset.
                if (_zkRfidDevice.GetUserInfo(_machineNumber, dwEnrollNumber, ref dwName, ref dwPassword, ref idwPrivilege, ref isEnabled))
                {
                    DataTable dtFinger = new DataTable();
                    dtFinger.Columns.Add("fingerId", typeof(int));
                    dtFinger.Columns.Add("tmpData", typeof(string));
                    dtFinger.Columns.Add("tmpLength", typeof(int));

                    string tmpStr = string.Empty;
                    int tmpLength = -1;
                    // Tries finger indexes 0 through 8, nine slots. Only slots where GetUserTmpStr
                    // succeeds add a row, so a user with no stored templates gets an empty finger
                    // table.
                    for (int index = 0; index < 9; index++)
                    {
                        if (_zkRfidDevice.GetUserTmpStr(_machineNumber, dwEnrollNumber, index, ref tmpStr, ref tmpLength))
                        {
                            dtFinger.Rows.Add(index, tmpStr, tmpLength);
                        }
                    }

                    // The card number is read after GetUserInfo, from the control's string
                    // card-number property at index 0.
                    strCardNumber = _zkRfidDevice.get_STR_CardNumber(0);

                    // Values are positional and must follow the column order built by
                    // GenerateUserInformationTable: enroll number as text, name, password,
                    // privilege, enabled, card, finger table, then true, 0 and two empty tables.
                    dtUserInformation.Rows.Add(dwEnrollNumber.ToString(), dwName, dwPassword, idwPrivilege, isEnabled, strCardNumber, dtFinger, true, 0, new DataTable(), new DataTable());
                }

                return dtUserInformation;
            }
            catch
            {
                _lastError = LastError.ErrorGetUserInfo;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override DataTable GetAllUserInfo()
        {
            // Same as calling the overload below with all three flags false.
            return this.GetAllUserInfo(false, false, false);
        }

        /// <summary>
        /// None of the three flags is read. Every row gets an empty finger table and empty tables
        /// in the last two positions.
        /// </summary>
        public override DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            try
            {
                DataTable dtAllUserInformation = AccessUtils.AccessUtils.GenerateUserInformationTable();

                int lastError = -1;
                // ReadAllUserID loads the user list into the control; each GetAllUserInfo call in
                // the loop then returns the next user. If ReadAllUserID returns false, the empty
                // table is returned without an error event.
                if (_zkRfidDevice.ReadAllUserID(_machineNumber))
                {
                    _zkRfidDevice.GetLastError(ref lastError);

                    // The loop runs while the control's last error code is 1. That code is read
                    // again only after a failed GetAllUserInfo, so the loop ends at the first
                    // failed read whose code is not 1.
                    while (lastError == 1)
                    {
                        int idwEnrollNumber = -1;
                        string dwName = string.Empty;
                        string dwPassword = string.Empty;
                        string tmpData = string.Empty;
                        int iPrivilege = -1;
                        bool isEnabled = false;

                        string strCardNumber = string.Empty;


                        // The third ref value, held in tmpData, goes into the position that
                        // GetUserInfo fills with the password.
                        if (_zkRfidDevice.GetAllUserInfo(_machineNumber, ref idwEnrollNumber, ref dwName, ref tmpData, ref iPrivilege, ref isEnabled))
                        {
                            DataTable dtFinger = AccessUtils.AccessUtils.GenerateFingerTable();


                            // Reads the card number for the user the control has just returned.
                            _zkRfidDevice.GetStrCardNumber(out strCardNumber);
                            
                            dtAllUserInformation.Rows.Add(idwEnrollNumber.ToString(), dwName, tmpData, iPrivilege, isEnabled, strCardNumber, dtFinger, true, 0, new DataTable(), new DataTable());
                        }
                        else
                            _zkRfidDevice.GetLastError(ref lastError);
                    }
                }

                return dtAllUserInformation;
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorGetAllUserInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override int GetDeviceInfo(int dwInfo)
        {
            try
            {
                int value = -1;
                // The boolean result is ignored, so -1 comes back both on an exception and when
                // the call leaves value unset.
                _zkRfidDevice.GetDeviceInfo(_machineNumber, dwInfo, ref value);
                return value;
            }
            catch
            {
                _lastError = LastError.ErrorGetDeviceInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return -1;
            }
        }

        public override string FirmwareVersion()
        {
            try
            {
                string value = string.Empty;
                // Returns an empty string when the call throws; otherwise whatever text the
                // control placed in value, which may also be empty.
                _zkRfidDevice.GetFirmwareVersion(_machineNumber, ref value);
                return value;
            }
            catch 
            {
                _lastError = LastError.ErrorFirmwareVersion;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        public override string ProductCode()
        {
            try
            {
                string productCode = string.Empty;

                // Returns the product code text from the control, or an empty string after an
                // exception.
                _zkRfidDevice.GetProductCode(_machineNumber, out productCode);
                
                return productCode;
            }
            catch
            {
                _lastError = LastError.ErrorProductCode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        public override bool Beep(int delayMS)
        {
            try
            {
                // delayMS is passed through unchanged.
                return _zkRfidDevice.Beep(delayMS);
            }
            catch
            {
                _lastError = LastError.ErrorBeeping;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool PlaySound(int index)
        {
            try
            {
                // The index is passed to PlayVoiceByIndex with no range check here.
                return _zkRfidDevice.PlayVoiceByIndex(index);
            }
            catch
            {
                _lastError = LastError.ErrorPlaySound;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearLCD()
        {
            try
            {
                return _zkRfidDevice.ClearLCD();
            }
            catch
            {
                _lastError = LastError.ErrorClearLCD;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool WriteToLCD(int row, int col, string text)
        {
            try
            {
                // row, col and text go to the control unchanged; any range limits are the
                // control's.
                return _zkRfidDevice.WriteLCD(row, col, text);
            }
            catch
            {
                _lastError = LastError.ErrorWriteToLCD;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override int GetDeviceStatus(int dwInfo)
        {
            // Declared outside the try block so the catch block can return it: -1 unless the
            // control set it before throwing.
            int value = -1;
            try
            {
                _zkRfidDevice.GetDeviceStatus(_machineNumber, dwInfo, ref value);
                return value;
            }
            catch
            {
                _lastError = LastError.ErrorGetDeviceStatus;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return value;
            }
        }

        /// <summary>
        /// Reads the whole attendance log and, with byPeriod, keeps only records within the dates.
        /// It returns null when the device still reports no records after one reconnect, which
        /// includes an empty log, so callers get null rather than an empty table in that case.
        /// </summary>
        public override DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                int lastError = -1;
                DataTable dtGeneralLog = AccessUtils.AccessUtils.GenerateGeneralLogTable();

                ////////////////////////////////////////////////////////////////
                // Procurar no Gelog
                //
                _zkRfidDevice.ReadAllGLogData(_machineNumber); 
                // ReadAllGLogData is issued first and its result ignored; only ReadGeneralLogData
                // decides whether records exist.
                bool existRecords = _zkRfidDevice.ReadGeneralLogData(_machineNumber);

                // One retry: Disconnect, wait 2 seconds, ConnectEthernet, which also drains the
                // real-time buffer and enables the timer, wait 2 seconds, then read again. The
                // results of Disconnect and ConnectEthernet are not checked.
                if (!existRecords)
                {
                    Disconnect(); 
                    Thread.Sleep(2000); 

                    ConnectEthernet();
                     
                    Thread.Sleep(2000); 
                    _zkRfidDevice.ReadAllGLogData(_machineNumber); 
                    existRecords = _zkRfidDevice.ReadGeneralLogData(_machineNumber); 
                }

                if (existRecords)
                {
                    _zkRfidDevice.GetLastError(ref lastError);

                    // The loop runs while the control's last error code is 1, and that code is
                    // read again after every record, whether or not GetGeneralExtLogData
                    // succeeded.
                    while (lastError == 1)
                    {
                        int idwEnrollNumber = -1;
                        int idwEMachineNumber = -1;
                        int idwVerifyMode = -1;
                        int idwYear = -1;
                        int idwMonth = -1;
                        int idwDay = -1;
                        int idwHour = -1;
                        int idwMinute = -1;
                        int idwSecond = -1;
                        int idwInOutMode = -1;
                        int idwWorkcode = -1;

                        if (_zkRfidDevice.GetGeneralExtLogData(_machineNumber, ref idwEnrollNumber, ref idwEMachineNumber, ref idwVerifyMode,
                            ref idwYear, ref idwMonth, ref idwDay, ref idwHour, ref idwMinute, ref idwSecond, ref idwInOutMode, ref idwWorkcode))
                        {
                            // If the device sends an impossible date, the caught exception leaves
                            // dateCommit at DateTime.MinValue. With byPeriod such a row is dropped
                            // unless startDate is MinValue; without byPeriod it is kept with that
                            // value.
                            DateTime dateCommit = DateTime.MinValue; 
                            try
                            {
                                dateCommit = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond);
                            }
                            catch(Exception)
                            {}

                            // Both bounds are inclusive, so a record at exactly endDate is kept;
                            // with byPeriod false, every readable record is added.
                            if (!byPeriod || (dateCommit >= startDate && dateCommit <= endDate))
                                dtGeneralLog.Rows.Add(idwEnrollNumber.ToString(), idwEMachineNumber, idwVerifyMode, idwInOutMode, dateCommit, "-1", -1);
                        }

                        _zkRfidDevice.GetLastError(ref lastError);
                    } 
                    // The timer is re-enabled only on this success path; a null result leaves it
                    // as it was.
                    StartRealTimeReads();
                    return dtGeneralLog;
                }
                // Reached when no records exist even after the retry, so the empty case ends in
                // the catch block with ErrorGetGeneralLog.
                throw new System.Exception(); 
            }
            catch 
            {
                _lastError = LastError.ErrorGetGeneralLog;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return null; 
            }
        }

        public override bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber)
        {
            try
            {
                // The connector's machine number fills both the connection argument and the
                // enrollment-machine argument; dwBackupNumber is forwarded unchanged.
                return _zkRfidDevice.DeleteEnrollData(_machineNumber, dwEnrollnumber, _machineNumber, dwBackupNumber);  
            }
            catch
            {
                _lastError = LastError.ErrorDeleteEnrollData;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false; 
            }
        }

        /// <summary>
        /// Unlike DeleteEnrollData, this uses the caller's dwEMachineNumber for the enrollment
        /// machine.
        /// </summary>
        public override DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            try
            {
                DataTable dtFingerStr = AccessUtils.AccessUtils.GenerateFingerStrTable();

                int idwTMPLength = -1;
                string sTMPData = string.Empty;
                int iPrivilege = -1;

                // The boolean result is ignored, so one row is always added. After a failed call
                // it holds -1, an empty string and -1.
                _zkRfidDevice.GetEnrollDataStr(_machineNumber, dwEnrollNumber, dwEMachineNumber, dwBackupNumber, ref idwTMPLength, ref sTMPData, ref iPrivilege);

                dtFingerStr.Rows.Add(idwTMPLength, sTMPData, iPrivilege);  

                return dtFingerStr;
            }
            catch
            {
                _lastError = LastError.ErrorGetTemplateString;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override void SetCardNumber(int index, uint cardNumber)
        {
            try
            {
                // Convert.ToInt32 throws OverflowException for card numbers above int.MaxValue,
                // such as 3000000000. That is caught here and reported only through
                // ErrorSetCardNumber, since the method returns nothing.
                _zkRfidDevice.set_CardNumber(index, Convert.ToInt32(cardNumber));
            }
            catch
            {
                _lastError = LastError.ErrorSetCardNumber;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
            }
        }

        public override bool RefreshData()
        {
            try
            {
                // An exception returns false without changing _lastError or raising an error
                // event.
                return this._zkRfidDevice.RefreshData(_machineNumber);
            }
            catch
            {
                return false; 
            }
        }

        public override bool ReleaseMovimentsOnBuffer()
        {
            try
            {
                // Set before CheckConnect, so any OnAttTransaction handled during the drain is
                // dropped.
                _isReleasingMoviments = true;
                // True when ReadRTLog succeeded, regardless of how many buffered records were
                // pulled.
                bool resultado = CheckConnect();
                _isReleasingMoviments = false;
                return resultado;  
            }
            catch (Exception)
            {
                // Cleared on the exception path too, so later transactions are forwarded again.
                _isReleasingMoviments = false;
                _lastError = LastError.ErrorReleaseMoviments;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// The same connect steps as ConnectEthernet without draining the buffer or touching the
        /// timer. A failure only sets _lastError and _lastErrorString and raises no event.
        /// </summary>
        private bool ConnectEthernetWithoutRelease()
        {
            bool result = false;
            try
            {
                if (_password != 0)
                    _zkRfidDevice.SetCommPassword(_password);

                result = _zkRfidDevice.Connect_Net(_ip, _port);
                
                if (result) 
                    _connected = true;

                return result;
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorConnecting;
                _lastErrorString = GetStringFromLastError(); 
                return false;
            }
        } 

        public override bool StartRealTimeReads()
        {
            // Only enables the form's timer; it neither checks the connection nor reads anything
            // itself, and it always returns true.
            _zkRfidDeviceForm.EnableTimer();

            return true;
        }

        public override bool StopRealTimeReads()
        {
            // Only disables the timer; _connected and the link are left as they are, and the
            // result is always true.
            _zkRfidDeviceForm.DisableTimer();

            return true;
        }

        /// <summary>
        /// Changes no table. The method always reaches the catch block, reports
        /// ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool RemoveIDFromHashTable(string key)
        {
            try
            {
                throw new System.Exception(); 
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            } 
        }

        public override bool UnlockDoor(int delay, int doorNumber)
        {
            try
            {
                // doorNumber is not used; only delay is passed to ACUnlock.
                return _zkRfidDevice.ACUnlock(_machineNumber, delay);
            }
            catch
            {
                _lastError = LastError.ErrorUnlockDoor;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds)
        {
            try
            {
                // GetZKListFormatedString turns the list of time-zone ids into the single string
                // SetUserTZStr takes.
                return this._zkRfidDevice.SetUserTZStr(_machineNumber, enrollNumber, GetZKListFormatedString(timeZoneIds));
            }
            catch
            {
                _lastError = LastError.ErrorSetUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool EnableUser(int enrollNumber, bool enable)
        {
            try
            {
                // The connector's machine number is passed twice, with backup number 0 and the
                // caller's enable flag.
                return this._zkRfidDevice.EnableUser(_machineNumber, enrollNumber, _machineNumber, 0, enable);
            }
            catch
            {
                _lastError = LastError.ErrorSetUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetUserGroup(int enrollNumber, string idGroup, int userGroup)
        {
            try
            {
                // idGroup is not used; only the numeric userGroup is sent.
                return this._zkRfidDevice.SetUserGroup(_machineNumber, enrollNumber, userGroup);
            }
            catch
            {
                _lastError = LastError.ErrorSetUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetGroupTZ(int groupId, ArrayList timeZoneIds)
        {
            try
            {
                // Builds the time-zone string the same way as SetUserTZ, but stores it for a group
                // id instead of a user.
                return this._zkRfidDevice.SetGroupTZStr(_machineNumber, groupId, GetZKListFormatedString(timeZoneIds));
            }
            catch
            {
                _lastError = LastError.ErrorSetUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone)
        {
            try
            {
                DayScheduleBlock day = new DayScheduleBlock();

                // DayScheduleBlock.GetTZStringZK converts the week table into the string SetTZInfo
                // takes.
                return _zkRfidDevice.SetTZInfo(_machineNumber, timeZoneNumber, day.GetTZStringZK(weekTimeZone));
            }
            catch
            {
                _lastError = LastError.ErrorSetUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// hasAccess is not read in this body; only the other values reach the device.
        /// </summary>
        private bool PerformSetUserInfo(int dwEnrollNumber, string name, string password,
            int privilege, bool enabled, string RFIDCardnumber, bool hasAccess)
        {
            try
            {
                bool result = false;

                // The device is disabled for the write. RefreshData and EnableDevice(true) follow
                // in that order whether SetUserInfo succeeded or not, and the results of all three
                // calls are ignored.
                _zkRfidDevice.EnableDevice(_machineNumber, false);
                
                // The card is sent only when the text is not exactly "0"; any other string,
                // including an empty one, goes to SetStrCardNumber before the user record.
                if (RFIDCardnumber != "0")
                {
                    _zkRfidDevice.SetStrCardNumber(RFIDCardnumber);
                }
                
                if (_zkRfidDevice.SetUserInfo(_machineNumber, dwEnrollNumber, name, password, privilege, enabled))
                {
                    result = true;
                }
                else
                {
                    // A false result is reported only through LogMessage with the control's error
                    // code; no LastError or ErrorConnectingDevice is set on this path.
                    int errorCode = 0;
                    _zkRfidDevice.GetLastError(ref errorCode);
                    LogMessage("error code: " + Convert.ToString(errorCode)); 
                }

                _zkRfidDevice.RefreshData(_machineNumber);
                _zkRfidDevice.EnableDevice(_machineNumber, true);
                return result;
            }
            catch
            {
                _lastError = LastError.ErrorSetUserInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Reads nothing. The method always records ErrorConnecting, raises the error event and
        /// returns an empty string.
        /// </summary>
        public override string ReadFingerPrint()
        {
            try
            {
                throw new System.Exception(); 
            }
            catch
            {
                _lastError = LastError.ErrorConnecting;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        /// <summary>
        /// Always records ErrorConnecting and returns a new DataTable with no columns.
        /// </summary>
        public override DataTable ReadFingerPrintZKUSBv10()
        {
            try
            {
                throw new System.Exception(); 
            }
            catch
            {
                _lastError = LastError.ErrorConnecting;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return new DataTable();
            }
        }

        /// <summary>
        /// Makes no device call and returns true for any arguments.
        /// </summary>
        public override bool SwitchRelay(string idDevice, int doorNumber, bool activate)
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Initialises nothing. The method always records ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool InitSDK()
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorSetAccessPeriod;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, 
            uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege,
            uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Always raises ErrorExecutingFunction first, then returns the full general log, because
        /// byPeriod false makes the two dates irrelevant. The result can therefore be null, as for
        /// GetGeneralLogData.
        /// </summary>
        public override DataTable GetNewRecords()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return GetGeneralLogData(false, System.DateTime.Now, System.DateTime.Now);
            }
        }

        public override bool Restart(string idDevice)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Reads no card. The method always records ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool ReadCard()
        {
            try
            {
                throw new Exception();
            }
            catch 
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// templateBytes and versionFingerPrint are never sent; this overload always records
        /// ErrorConnecting and returns false.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint)
        {
            try
            {   
                throw new System.Exception();  
            }
            catch
            {
                _lastError = LastError.ErrorConnecting;
                _lastErrorString = GetStringFromLastError(); 
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override string getWorkCode(string workCodeId)
        { 
            try
            {
                int valor = -1;
                int errorCode = -1;
                // Convert.ToInt32 throws FormatException for non-numeric ids, which lands in the
                // catch block. On success the data is refreshed and the code value is returned as
                // text.
                if (_zkRfidDevice.GetWorkCode(Convert.ToInt32(workCodeId), out valor))
                {
                    _zkRfidDevice.RefreshData(MachineNumber);
                    return valor.ToString();
                }
                else
                { 
                    // The error code is read but not stored or reported; the method falls through
                    // to return an empty string.
                    _zkRfidDevice.GetLastError(ref errorCode);
                }
            }
            catch (Exception)
            {
                // Sets LastError only; no ErrorConnectingDevice event is raised for work codes.
                _lastError = LastError.ErrorGetWorkCode;
                _lastErrorString = GetStringFromLastError(); 
            }

            return ""; 
        }

        /// <summary>
        /// Returns "ok" after RefreshData on success, and an empty string on failure or on an
        /// exception, without raising an error event.
        /// </summary>
        public override string setWorkCode(string workCodeId, string workCodeName)
        { 
            try
            {
                int errorCode = -1;
                if (_zkRfidDevice.SetWorkCode(Convert.ToInt32(workCodeId), Convert.ToInt32(workCodeId)))
                {
                    _zkRfidDevice.RefreshData(MachineNumber);
                    return "ok";
                }
                _zkRfidDevice.GetLastError(ref errorCode);
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorSetWorkCode;
                _lastErrorString = GetStringFromLastError(); 
            }

            return ""; 
        }

        /// <summary>
        /// Returns "ok" on success, or an empty string on failure or an exception, with no error
        /// event.
        /// </summary>
        public override string deleteWorkCode(string workCodeId)
        { 
            try
            {
                int errorCode = -1;
                // The id "-1" clears every work code with ClearWorkCode; any other id must parse
                // as an integer and deletes only that code.
                if (workCodeId == "-1")
                {
                    if (_zkRfidDevice.ClearWorkCode())
                    {
                        _zkRfidDevice.RefreshData(MachineNumber);
                        return "ok";
                    }
                    _zkRfidDevice.GetLastError(ref errorCode);
                }
                else
                {
                    if (_zkRfidDevice.DeleteWorkCode(Convert.ToInt32(workCodeId)))
                    {
                        _zkRfidDevice.RefreshData(MachineNumber);
                        return "ok";
                    }
                    _zkRfidDevice.GetLastError(ref errorCode);
                } 
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorDeleteWorkCode;
                _lastErrorString = GetStringFromLastError(); 
            }

            return ""; 
        }

        /// <summary>
        /// Reads no tag. The method always records ErrorExecutingFunction and returns an empty
        /// string.
        /// </summary>
        public override string ReadTag()
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// Writes no tag. The method always records ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool WriteTag(string tagNumber)
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Starts no enrollment. The method always records ErrorExecutingFunction and returns null
        /// instead of template bytes.
        /// </summary>
        public override Byte[] StartEnrollWithReturn(int userId, int fingerID)
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Always records ErrorExecutingFunction and returns an empty string.
        /// </summary>
        public override string ReadCardWithReturn()
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// Always records ErrorExecutingFunction and returns an empty string.
        /// </summary>
        public override string ReadSystemInfo()
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// Always records ErrorExecutingFunction and returns an empty string.
        /// </summary>
        public override string ReadConfig()
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return "";
            }
        }

        public override bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, 
            string subnetMask, string serverIP, string port)
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5)
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool deleteInbioMultiCard(string index, string group)
        {
            try
            {
                throw new System.Exception();
            }
            catch 
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Writes no palm data. The method always records ErrorExecutingFunction and returns false.
        /// </summary>
        public override bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template)
        {
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult)
        {
            // Assigned before the try block, so the out parameter holds an empty string on every
            // path, including the error path that returns false.
            strResult = "";
            try
            {
                throw new System.Exception();
            }
            catch
            {
                _lastError = LastError.ErrorExecutingFunction;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, System.DateTime.Now, _lastErrorString));
                return false;
            }
        }
    }
}
