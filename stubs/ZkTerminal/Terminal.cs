// Stand-in for a ZKTeco RFID terminal (a device, so only a plain stand-in): it listens on 127.0.0.1 for one
// host at a time, answers the SDK stand-in (stubs/Axzkemkeeper) from what it holds in memory, and takes what a
// person does at it from its console: "card N" swipes card N, "finger E S" puts user E's finger, quality S.
// What only a person at the terminal would see (beep, voice, LCD, door, restart, time zones) it prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZkTerminal
{
    public class Terminal
    {
        public class User
        {
            public int EnrollNumber;
            public string Name, Password, Card, TimeZones;
            public int Privilege, Group;
            public bool Enabled;
            public string[] Templates = new string[10];
        }

        public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        public readonly List<string> Log = new List<string>();
        public readonly Dictionary<int, int> WorkCodes = new Dictionary<int, int>();
        public readonly Dictionary<int, string> TimeZones = new Dictionary<int, string>();
        public readonly Dictionary<int, string> GroupTimeZones = new Dictionary<int, string>();
        public int MachineNumber = 1;
        private TimeSpan _clockOffset;
        private bool _enabled = true;
        private int[] _enrollment;
        private readonly List<string> _events = new List<string>();
        private readonly int _commKey;
        private readonly TcpListener _listener;
        private readonly Random _random = new Random();
        private TcpClient _host;

        public Terminal(int port, int commKey)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _commKey = commKey;
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            Terminal terminal = new Terminal(args.Length > 0 ? int.Parse(args[0]) : 4370, args.Length > 1 ? int.Parse(args[1]) : 0);
            terminal.Start();
            Console.WriteLine("ZK terminal on 127.0.0.1:" + terminal.Port + "; type \"card N\" or \"finger E S\"");
            string line;
            while ((line = Console.ReadLine()) != null)
                terminal.Input(line);
            terminal.Stop();
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            _host?.Close();
        }

        // What a person does at the terminal
        public void Input(string line)
        {
            string[] a = line.Split(' ');
            lock (Users)
            {
                if (!_enabled)
                    return;
                if (a[0] == "card")
                {
                    _events.Add("HIDNum," + a[1]);
                    Verify(Users.Values.FirstOrDefault(u => u.Card == a[1] && u.Enabled), 2);
                }
                else if (a[0] == "finger")
                {
                    _events.Add("FingerFeature," + a[2]);
                    User user;
                    if (_enrollment != null && Users.TryGetValue(_enrollment[0], out user))
                    {
                        byte[] scan = new byte[48];
                        _random.NextBytes(scan);
                        user.Templates[_enrollment[1]] = Convert.ToBase64String(scan);
                        _enrollment = null;
                    }
                    else
                    {
                        Users.TryGetValue(int.Parse(a[1]), out user);
                        Verify(user != null && user.Enabled && user.Templates.Any(t => t != null) ? user : null, 1);
                    }
                }
            }
        }

        private void Verify(User user, int verifyMethod)
        {
            _events.Add("Verify," + (user == null ? -1 : user.EnrollNumber));
            if (user == null)
                return;
            DateTime now = DateTime.Now + _clockOffset;
            string record = string.Join(",", user.EnrollNumber, MachineNumber, verifyMethod, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, 0, 0);
            Log.Add(record);
            _events.Add("AttTransaction," + record);
        }

        private void Serve()
        {
            while (true)
            {
                try
                {
                    _host = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Console.WriteLine("host connected");
                StreamReader reader = new StreamReader(_host.GetStream());
                StreamWriter writer = new StreamWriter(_host.GetStream()) { AutoFlush = true };
                try
                {
                    string request;
                    while ((request = reader.ReadLine()) != null)
                    {
                        string[] a = request.Split('\t');
                        string answer;
                        lock (Users)
                            answer = Answer(a);
                        writer.WriteLine(answer);
                        if (a[0] == "RestartDevice" || a[0] == "Connect" && answer == "0")
                            break;
                    }
                }
                catch (Exception)
                {
                }
                _host.Close();
                Console.WriteLine("host left");
            }
        }

        private string Answer(string[] a)
        {
            int[] n = a.Skip(1).Select(s => int.TryParse(s, out int value) ? value : 0).ToArray();
            User user;
            Users.TryGetValue(n.FirstOrDefault(), out user);
            switch (a[0])
            {
                case "Connect":
                    return Reply(n[0] == _commKey);
                case "ReadRTLog":
                    string[] events = _events.ToArray();
                    _events.Clear();
                    return Reply(true, events);
                case "ReadAllUserID":
                    return Reply(true, Users.Values.Select(u => string.Join(",", u.EnrollNumber, u.Name, u.Password, u.Privilege, u.Enabled, u.Card)).ToArray());
                case "ReadGeneralLogData":
                    return Reply(true, Log.ToArray());
                case "GetUserInfo":
                    return Reply(user != null, user?.Name, user?.Password, user?.Privilege, user?.Enabled, user?.Card);
                case "SetUserInfo":
                    if (user == null)
                        Users[n[0]] = user = new User { EnrollNumber = n[0] };
                    user.Name = a[2];
                    user.Password = a[3];
                    user.Privilege = n[3];
                    user.Enabled = bool.Parse(a[5]);
                    user.Card = a[6];
                    return Reply(true);
                case "GetEnrollDataStr":
                    string template = user?.Templates.ElementAtOrDefault(n[1]);
                    return Reply(template != null, template, user?.Privilege);
                case "StartEnroll":
                    _enrollment = user == null ? null : new[] { n[0], n[1] };
                    return Reply(user != null);
                case "CancelOperation":
                case "StartIdentify":
                    _enrollment = null;
                    return Reply(true);
                case "DeleteEnrollData":
                    if (user != null && n[1] == 12)
                        Users.Remove(n[0]);
                    else if (user != null && n[1] == 11)
                        user.Templates = new string[10];
                    else if (user != null && n[1] < 10)
                        user.Templates[n[1]] = null;
                    return Reply(user != null);
                case "EnableUser":
                    if (user != null)
                        user.Enabled = bool.Parse(a[2]);
                    return Reply(user != null);
                case "SetUserGroup":
                    if (user != null)
                        user.Group = n[1];
                    return Reply(user != null);
                case "SetUserTZStr":
                    if (user != null)
                        user.TimeZones = a[2];
                    return Reply(user != null);
                case "SetGroupTZStr":
                    GroupTimeZones[n[0]] = a[2];
                    return Reply(true);
                case "SetTZInfo":
                    TimeZones[n[0]] = a[2];
                    return Show("time zone " + n[0] + ": " + a[2]);
                case "ClearAdministrators":
                    foreach (User u in Users.Values)
                        u.Privilege = 0;
                    return Reply(true);
                case "ClearGLog":
                    Log.Clear();
                    return Reply(true);
                case "DeleteAttlogBetweenTheDate":
                    DateTime startTime = DateTime.Parse(a[1]), endTime = DateTime.Parse(a[2]);
                    Log.RemoveAll(r =>
                    {
                        int[] v = r.Split(',').Select(int.Parse).ToArray();
                        DateTime time = new DateTime(v[3], v[4], v[5], v[6], v[7], v[8]);
                        return time >= startTime && time <= endTime;
                    });
                    return Reply(true);
                case "ClearKeeperData":
                    Users.Clear();
                    Log.Clear();
                    return Reply(true);
                case "EnableDevice":
                    _enabled = bool.Parse(a[1]);
                    return Reply(true);
                case "RefreshData":
                    return Reply(true);
                case "RestartDevice":
                    return Show("restarting");
                case "SetDeviceTime2":
                    _clockOffset = new DateTime(n[0], n[1], n[2], n[3], n[4], n[5]) - DateTime.Now;
                    return Reply(true);
                case "GetDeviceInfo":
                    return Reply(n[0] == 2, MachineNumber);
                case "GetDeviceStatus":
                    Dictionary<int, int> counts = new Dictionary<int, int>
                    {
                        { 1, Users.Values.Count(u => u.Privilege > 0) },
                        { 2, Users.Count },
                        { 3, Users.Values.Sum(u => u.Templates.Count(t => t != null)) },
                        { 6, Log.Count }
                    };
                    return Reply(counts.TryGetValue(n[0], out int count), count);
                // A real terminal reports its own firmware version and product code, whereas this
                // one always answers with these two fixed texts.
                case "GetFirmwareVersion":
                    return Reply(true, "Ver 6.60 ZkTerminal stand-in");
                case "GetProductCode":
                    return Reply(true, "ZKRFID-STANDIN");
                case "SetWorkCode":
                    WorkCodes[n[0]] = n[1];
                    return Reply(true);
                case "GetWorkCode":
                    return Reply(WorkCodes.TryGetValue(n[0], out int code), code);
                case "DeleteWorkCode":
                    return Reply(WorkCodes.Remove(n[0]));
                case "ClearWorkCode":
                    WorkCodes.Clear();
                    return Reply(true);
                case "Beep":
                    return Show("beep " + n[0] + " ms");
                case "PlayVoiceByIndex":
                    return Show("voice " + n[0]);
                case "ClearLCD":
                    return Show("LCD cleared");
                case "WriteLCD":
                    return Show("LCD " + n[0] + "," + n[1] + ": " + a[3]);
                case "ACUnlock":
                    return Show("door unlocked for " + n[0]);
            }
            return Reply(false);
        }

        private static string Show(string text)
        {
            Console.WriteLine(text);
            return Reply(true);
        }

        private static string Reply(bool ok, params object[] values)
        {
            return ok ? string.Join("\t", new object[] { 1 }.Concat(values)) : "0";
        }
    }
}
