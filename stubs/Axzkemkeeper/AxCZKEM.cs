// Stand-in for the zkemkeeper SDK's ActiveX control Axzkemkeeper.AxCZKEM, a Windows COM library that
// no registry serves. It does the SDK's work against the terminal stand-in (stubs/ZkTerminal): one text
// line a call over TCP (the method and its arguments, tab-separated), one line back ("1" or "0", then values).
// The SDK's buffers (users, attendance log, real-time events) are kept on this side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Axzkemkeeper
{
    public class AxCZKEM
    {
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;
        private int _commPassword;
        private int _lastError;
        private string _cardNumber = "0";
        private readonly Queue<string[]> _users = new Queue<string[]>();
        private readonly Queue<string[]> _records = new Queue<string[]>();
        private readonly Queue<string[]> _events = new Queue<string[]>();

        public event EventHandler OnConnected;
        public event EventHandler OnDisConnected;
        public event EventHandler<_IZKEMEvents_OnAttTransactionEvent> OnAttTransaction;
        public event EventHandler<_IZKEMEvents_OnHIDNumEvent> OnHIDNum;
        public event EventHandler<_IZKEMEvents_OnVerifyEvent> OnVerify;
        public event EventHandler<_IZKEMEvents_OnFingerFeatureEvent> OnFingerFeature;

        public bool SetCommPassword(int commKey)
        {
            _commPassword = commKey;
            return true;
        }

        public bool Connect_Net(string ip, int port)
        {
            Disconnect();
            try
            {
                _client = new TcpClient(ip, port);
            }
            catch (SocketException)
            {
                return false;
            }
            _reader = new StreamReader(_client.GetStream());
            _writer = new StreamWriter(_client.GetStream()) { AutoFlush = true };
            if (!Send("Connect", _commPassword))
            {
                Disconnect();
                return false;
            }
            OnConnected?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Disconnect()
        {
            _client?.Close();
            _client = null;
        }

        /// <summary>
        /// Only 1 (the last call was answered or a buffer entry was read) or 0 ever comes out here,
        /// whereas the zkemkeeper SDK also reports negative codes for different kinds of failure.
        /// </summary>
        public bool GetLastError(ref int errorCode)
        {
            errorCode = _lastError;
            return true;
        }

        public bool ReadRTLog(int machineNumber) => Fetch(_events, "ReadRTLog");

        public bool GetRTLog(int machineNumber)
        {
            string[] e = Next(_events);
            if (e == null)
                return false;
            int[] v = e.Skip(1).Select(int.Parse).ToArray();
            switch (e[0])
            {
                case "HIDNum":
                    OnHIDNum?.Invoke(this, new _IZKEMEvents_OnHIDNumEvent { cardNumber = v[0] });
                    break;
                case "Verify":
                    OnVerify?.Invoke(this, new _IZKEMEvents_OnVerifyEvent { userID = v[0] });
                    break;
                case "FingerFeature":
                    OnFingerFeature?.Invoke(this, new _IZKEMEvents_OnFingerFeatureEvent { score = v[0] });
                    break;
                case "AttTransaction":
                    OnAttTransaction?.Invoke(this, new _IZKEMEvents_OnAttTransactionEvent { enrollNumber = v[0], verifyMethod = v[2],
                        year = v[3], month = v[4], day = v[5], hour = v[6], minute = v[7], second = v[8], attState = v[9] });
                    break;
            }
            return true;
        }

        public bool ReadAllUserID(int machineNumber)
        {
            _users.Clear();
            return Fetch(_users, "ReadAllUserID");
        }

        public bool GetAllUserInfo(int machineNumber, ref int enrollNumber, ref string name, ref string password, ref int privilege, ref bool enabled)
        {
            string[] user = Next(_users);
            if (user == null)
                return false;
            enrollNumber = int.Parse(user[0]);
            return ReadUser(user.Skip(1).ToArray(), ref name, ref password, ref privilege, ref enabled);
        }

        public bool GetUserInfo(int machineNumber, int enrollNumber, ref string name, ref string password, ref int privilege, ref bool enabled)
        {
            string[] user = Call("GetUserInfo", enrollNumber);
            return user != null && ReadUser(user, ref name, ref password, ref privilege, ref enabled);
        }

        public bool SetUserInfo(int machineNumber, int enrollNumber, string name, string password, int privilege, bool enabled)
        {
            return Send("SetUserInfo", enrollNumber, name, password, privilege, enabled, _cardNumber);
        }

        public bool SetStrCardNumber(string cardNumber)
        {
            _cardNumber = cardNumber;
            return true;
        }

        public void set_CardNumber(int index, int cardNumber)
        {
            _cardNumber = cardNumber.ToString();
        }

        public string get_STR_CardNumber(int index) => _cardNumber;

        public bool GetStrCardNumber(out string cardNumber)
        {
            cardNumber = _cardNumber;
            return true;
        }

        public bool GetUserTmpStr(int machineNumber, int enrollNumber, int fingerIndex, ref string template, ref int length)
        {
            int privilege = 0;
            return GetEnrollDataStr(machineNumber, enrollNumber, machineNumber, fingerIndex, ref length, ref template, ref privilege);
        }

        public bool GetEnrollDataStr(int machineNumber, int enrollNumber, int eMachineNumber, int backupNumber, ref int length, ref string template, ref int privilege)
        {
            string[] v = Call("GetEnrollDataStr", enrollNumber, backupNumber);
            if (v == null)
                return false;
            template = v[0];
            length = template.Length;
            privilege = int.Parse(v[1]);
            return true;
        }

        public bool ReadAllGLogData(int machineNumber) => ReadGeneralLogData(machineNumber);

        public bool ReadGeneralLogData(int machineNumber)
        {
            _records.Clear();
            return Fetch(_records, "ReadGeneralLogData");
        }

        public bool GetGeneralExtLogData(int machineNumber, ref int enrollNumber, ref int eMachineNumber, ref int verifyMode, ref int year, ref int month,
            ref int day, ref int hour, ref int minute, ref int second, ref int inOutMode, ref int workCode)
        {
            string[] record = Next(_records);
            if (record == null)
                return false;
            int[] v = record.Select(int.Parse).ToArray();
            enrollNumber = v[0];
            eMachineNumber = v[1];
            verifyMode = v[2];
            year = v[3];
            month = v[4];
            day = v[5];
            hour = v[6];
            minute = v[7];
            second = v[8];
            inOutMode = v[9];
            workCode = v[10];
            return true;
        }

        public bool GetDeviceInfo(int machineNumber, int info, ref int value) => GetInt(ref value, "GetDeviceInfo", info);

        public bool GetDeviceStatus(int machineNumber, int status, ref int value) => GetInt(ref value, "GetDeviceStatus", status);

        public bool GetWorkCode(int workCodeId, out int workCode)
        {
            workCode = -1;
            return GetInt(ref workCode, "GetWorkCode", workCodeId);
        }

        public bool GetFirmwareVersion(int machineNumber, ref string version)
        {
            string[] v = Call("GetFirmwareVersion");
            if (v != null)
                version = v[0];
            return v != null;
        }

        public bool GetProductCode(int machineNumber, out string productCode)
        {
            string[] v = Call("GetProductCode");
            productCode = v == null ? string.Empty : v[0];
            return v != null;
        }

        public bool SetDeviceTime(int machineNumber)
        {
            DateTime now = DateTime.Now;
            return SetDeviceTime2(machineNumber, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        public bool SetDeviceTime2(int machineNumber, int year, int month, int day, int hour, int minute, int second) => Send("SetDeviceTime2", year, month, day, hour, minute, second);
        public bool EnableDevice(int machineNumber, bool enable) => Send("EnableDevice", enable);
        public bool RestartDevice(int machineNumber) => Send("RestartDevice");
        public bool RefreshData(int machineNumber) => Send("RefreshData");
        public bool ClearAdministrators(int machineNumber) => Send("ClearAdministrators");
        public bool ClearGLog(int machineNumber) => Send("ClearGLog");
        public bool DeleteAttlogBetweenTheDate(int machineNumber, string startTime, string endTime) => Send("DeleteAttlogBetweenTheDate", startTime, endTime);
        public bool ClearKeeperData(int machineNumber) => Send("ClearKeeperData");
        public bool CancelOperation() => Send("CancelOperation");
        public bool StartIdentify() => Send("StartIdentify");
        public bool StartEnroll(int enrollNumber, int fingerIndex) => Send("StartEnroll", enrollNumber, fingerIndex);
        public bool DeleteEnrollData(int machineNumber, int enrollNumber, int eMachineNumber, int backupNumber) => Send("DeleteEnrollData", enrollNumber, backupNumber);
        public bool EnableUser(int machineNumber, int enrollNumber, int eMachineNumber, int backupNumber, bool enable) => Send("EnableUser", enrollNumber, enable);
        public bool SetUserGroup(int machineNumber, int enrollNumber, int group) => Send("SetUserGroup", enrollNumber, group);
        public bool SetUserTZStr(int machineNumber, int enrollNumber, string timeZones) => Send("SetUserTZStr", enrollNumber, timeZones);
        public bool SetGroupTZStr(int machineNumber, int group, string timeZones) => Send("SetGroupTZStr", group, timeZones);
        public bool SetTZInfo(int machineNumber, int timeZoneNumber, string timeZone) => Send("SetTZInfo", timeZoneNumber, timeZone);
        public bool ACUnlock(int machineNumber, int delay) => Send("ACUnlock", delay);
        public bool Beep(int delayMS) => Send("Beep", delayMS);
        public bool PlayVoiceByIndex(int index) => Send("PlayVoiceByIndex", index);
        public bool ClearLCD() => Send("ClearLCD");
        public bool WriteLCD(int row, int col, string text) => Send("WriteLCD", row, col, text);
        public bool SetWorkCode(int workCodeId, int workCode) => Send("SetWorkCode", workCodeId, workCode);
        public bool DeleteWorkCode(int workCodeId) => Send("DeleteWorkCode", workCodeId);
        public bool ClearWorkCode() => Send("ClearWorkCode");

        private bool ReadUser(string[] user, ref string name, ref string password, ref int privilege, ref bool enabled)
        {
            name = user[0];
            password = user[1];
            privilege = int.Parse(user[2]);
            enabled = bool.Parse(user[3]);
            _cardNumber = user[4];
            return true;
        }

        private bool GetInt(ref int value, string method, params object[] args)
        {
            string[] v = Call(method, args);
            if (v != null)
                value = int.Parse(v[0]);
            return v != null;
        }

        private bool Fetch(Queue<string[]> buffer, string method)
        {
            string[] values = Call(method);
            if (values == null)
                return false;
            foreach (string value in values)
                buffer.Enqueue(value.Split(','));
            return true;
        }

        private string[] Next(Queue<string[]> buffer)
        {
            _lastError = buffer.Count > 0 ? 1 : 0;
            return buffer.Count > 0 ? buffer.Dequeue() : null;
        }

        private bool Send(string method, params object[] args) => Call(method, args) != null;

        // One request and its answer: the values after "1", or null when the terminal says no or the link is gone
        private string[] Call(string method, params object[] args)
        {
            _lastError = 0;
            if (_client == null)
                return null;
            string answer;
            try
            {
                _writer.WriteLine(string.Join("\t", new object[] { method }.Concat(args)));
                answer = _reader.ReadLine();
            }
            catch (IOException)
            {
                answer = null;
            }
            if (answer == null)
            {
                Disconnect();
                OnDisConnected?.Invoke(this, EventArgs.Empty);
                return null;
            }
            string[] parts = answer.Split('\t');
            if (parts[0] != "1")
                return null;
            _lastError = 1;
            return parts.Skip(1).ToArray();
        }
    }

    public class _IZKEMEvents_OnAttTransactionEvent
    {
        public int enrollNumber, verifyMethod, attState, year, month, day, hour, minute, second;
    }

    public class _IZKEMEvents_OnHIDNumEvent
    {
        public int cardNumber;
    }

    public class _IZKEMEvents_OnVerifyEvent
    {
        public int userID;
    }

    public class _IZKEMEvents_OnFingerFeatureEvent
    {
        public int score;
    }

    // Events the connector has handlers for but no body: only their types are needed
    public class _IZKEMEvents_OnAlarmEvent { }
    public class _IZKEMEvents_OnDeleteTemplateEvent { }
    public class _IZKEMEvents_OnDoorEvent { }
    public class _IZKEMEvents_OnEMDataEvent { }
    public class _IZKEMEvents_OnEmptyCardEvent { }
    public class _IZKEMEvents_OnEnrollFingerEvent { }
    public class _IZKEMEvents_OnKeyPressEvent { }
    public class _IZKEMEvents_OnNewUserEvent { }
    public class _IZKEMEvents_OnWriteCardEvent { }
}
