using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AccessUtils;
using Xunit;
using ZkTerminal;
using Connector = ZkRfidDeviceConnectorForm.ZkRfidDeviceConnectorForm;

public class ZkRfidDeviceConnectorTests : IDisposable
{
    private readonly Terminal _terminal = new Terminal(0, 0);
    /// <summary>
    /// Each handler adds one line in call order, such as "UserVerify 5 2". The constructor's
    /// connect leaves "ConnectedDevice 1" as the first entry.
    /// </summary>
    private readonly List<string> _events = new List<string>();
    private readonly Connector _device;

    /// <summary>
    /// The assertion makes a failed connect fail every test at setup instead of inside the test
    /// body.
    /// </summary>
    public ZkRfidDeviceConnectorTests()
    {
        _terminal.Start();
        _device = NewConnector(_terminal.Port, 0);
        Assert.True(_device.ConnectEthernet());
    }

    /// <summary>
    /// Disconnect runs before Stop, so the terminal going away does not count as an unexpected
    /// drop.
    /// </summary>
    public void Dispose()
    {
        _device.Disconnect();
        _terminal.Stop();
    }

    private Connector NewConnector(int port, int commKey)
    {
        // The id "1" passed here is the value that appears in the ConnectedDevice and
        // DisconnectedDevice lines the tests expect. The commKey must match the one the Terminal
        // was built with.
        Connector device = new Connector("1", "Entrada", "Portaria", commKey, "127.0.0.1", port, true, 1, true, true, false, "", false, false, false, false, 0);
        device.UserVerify += (s, e) => _events.Add("UserVerify " + e.EnrollNumber + " " + e.VerifyMethod);
        device.UserNotVerify += (s, e) => _events.Add("UserNotVerify");
        device.FingerOnDevice += (s, e) => _events.Add("FingerOnDevice " + e.Score);
        device.RFIDCardVerify += (s, e) => _events.Add("RFIDCardVerify " + e.CardNumber);
        device.ConnectedDevice += (s, id) => _events.Add("ConnectedDevice " + id);
        device.DisconnectedDevice += (s, id) => _events.Add("DisconnectedDevice " + id);
        device.ErrorConnectingDevice += (s, e) => _events.Add("Error " + e.Error);
        return device;
    }

    /// <summary>
    /// Captures what the terminal writes to standard output while the action runs. The finally
    /// block restores the real writer even when an assertion inside the action throws.
    /// </summary>
    private string Console(Action action)
    {
        TextWriter original = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(original);
        }
        return output.ToString();
    }

    [Fact]
    public void ConnectEthernetConnectsAndConnectComIsNotSupported()
    {
        Assert.Equal(new[] { "ConnectedDevice 1" }, _events);
        Assert.False(_device.ConnectCOM());
        // Substring(6) removes the "Error " prefix that the handler adds, leaving only the message
        // carried by the event.
        Assert.Equal("Error Executing Function", _events.Last().Substring(6));
    }

    [Fact]
    public void ConnectEthernetFailsWithoutTerminalOrWithWrongCommKey()
    {
        // The second Terminal argument is the comm key. With a matching key the connect succeeds.
        // Once the terminal is stopped, a connect to the same port fails.
        Terminal locked = new Terminal(0, 1234);
        locked.Start();
        Assert.True(NewConnector(locked.Port, 1234).ConnectEthernet());
        locked.Stop();
        Assert.False(NewConnector(locked.Port, 1234).ConnectEthernet());

        locked = new Terminal(0, 1234);
        locked.Start();
        // Here the terminal is running but the keys differ, so the test expects the connect to be
        // refused.
        Assert.False(NewConnector(locked.Port, 4321).ConnectEthernet());
        locked.Stop();
    }

    [Fact]
    public void DisconnectLeavesWithoutRaisingDisconnectedDevice()
    {
        Assert.True(_device.Disconnect());
        Assert.False(_device.CheckConnection());
        // A disconnect the caller asks for is expected to stay silent, unlike the drop in the next
        // test.
        Assert.DoesNotContain("DisconnectedDevice 1", _events);
    }

    [Fact]
    public void TerminalGoingAwayRaisesDisconnectedDeviceAndFailsCheckConnection()
    {
        Assert.True(_device.CheckConnection());
        _terminal.Stop();
        // CheckConnect is the call that notices the lost link and raises DisconnectedDevice. After
        // that, CheckConnection also reports false.
        Assert.False(_device.CheckConnect());
        Assert.Contains("DisconnectedDevice 1", _events);
        Assert.False(_device.CheckConnection());
    }

    [Fact]
    public void RealTimeReadsGiveCardUserAndFingerEventsAfterDrainingTheBuffer()
    {
        _device.SetUserInfo(5, "Ana", "", 0, true, "777", "", "");
        _device.Disconnect();
        // The swipe is queued while the link is down. Reconnecting drains it without a UserVerify,
        // and the list is then cleared so that only the later reads are counted.
        _terminal.Input("card 777");
        Assert.True(_device.ConnectEthernet());
        Assert.DoesNotContain("UserVerify 5 2", _events);
        _events.Clear();

        _terminal.Input("card 777");
        _terminal.Input("card 888");
        _terminal.Input("finger 5 80");
        Assert.True(_device.CheckConnect());
        // The expected order follows from the three reads. The known card gives its card event and
        // then UserVerify with method 2. The unknown card 888 gives UserNotVerify. The finger read
        // for user 5 gives FingerOnDevice 80 and then UserNotVerify, because user 5 has no stored
        // template.
        Assert.Equal(new[] { "RFIDCardVerify 777", "UserVerify 5 2", "RFIDCardVerify 888", "UserNotVerify", "FingerOnDevice 80", "UserNotVerify" }, _events);
    }

    [Fact]
    public void SetUserInfoWritesUsersWithTheirCards()
    {
        Assert.True(_device.SetUserInfo(1, "Ana", "123", 3, true, "1001", "", ""));
        _device.SetCardNumber(0, 2002);
        // This overload is passed card "0" and is still expected to store 2002, the number set by
        // the SetCardNumber call just before it.
        Assert.True(_device.SetUserInfo(2, "Rui", "", 0, false, "0", true, "1", "", ""));

        Terminal.User ana = _terminal.Users[1], rui = _terminal.Users[2];
        Assert.Equal(new object[] { "Ana", "123", 3, true, "1001" }, new object[] { ana.Name, ana.Password, ana.Privilege, ana.Enabled, ana.Card });
        Assert.Equal(new object[] { "Rui", "", 0, false, "2002" }, new object[] { rui.Name, rui.Password, rui.Privilege, rui.Enabled, rui.Card });
    }

    [Fact]
    public void GetUserInfoReadsUsersCardsAndFingers()
    {
        _device.SetUserInfo(1, "Ana", "123", 3, true, "1001", "", "");
        _device.SetUserInfo(2, "Rui", "", 0, true, "2002", "", "");
        _terminal.Users[1].Templates[4] = "TPL";

        DataTable all = _device.GetAllUserInfo();
        // Columns 0, 1 and 5 of each row are taken to be enroll number, name and card. The second
        // query with flags set still returns both users.
        Assert.Equal(new[] { "1 Ana 1001", "2 Rui 2002" }, all.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[5]));
        Assert.Equal(2, _device.GetAllUserInfo(true, false, false).Rows.Count);

        DataRow ana = _device.GetUserInfo(1).Rows[0];
        Assert.Equal(new object[] { "1", "Ana", "123", 3, true, "1001" }, ana.ItemArray.Take(6));
        DataRow finger = ((DataTable)ana[6]).Rows.Cast<DataRow>().Single();
        // The nested fingers table in column 6 holds one row per template: finger index 4, the
        // template text, and a third value the test expects to be 3.
        Assert.Equal(new object[] { 4, "TPL", 3 }, finger.ItemArray);
        Assert.Empty(_device.GetUserInfo(3).Rows);
    }

    [Fact]
    public void ManageUsersDeletesDisablesResetsAdminsAndSetsGroups()
    {
        _device.SetUserInfo(1, "Ana", "", 3, true, "1001", "", "");
        _device.SetUserInfo(2, "Rui", "", 3, true, "2002", "", "");

        // DeleteEnrollData(2, 12) is expected to remove user 2 entirely, so that only key 1 is
        // left in Users.
        Assert.True(_device.DeleteEnrollData(2, 12));
        Assert.True(_device.EnableUser(1, false));
        Assert.True(_device.ClearAdministrators());
        Assert.True(_device.SetUserGroup(1, "g", 4));

        Assert.Equal(new[] { 1 }, _terminal.Users.Keys);
        Assert.Equal(0, _terminal.Users[1].Privilege);
        Assert.Equal(4, _terminal.Users[1].Group);
        _terminal.Input("card 1001");
        _device.CheckConnect();
        // ClearAdministrators drops Ana's privilege to 0. Because she was disabled, her card now
        // gives UserNotVerify.
        Assert.Equal("UserNotVerify", _events.Last());
    }

    [Fact]
    public void AttendanceLogHasOneRowPerVerifiedSwipeUntilCleared()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        _terminal.Input("card 1001");
        _terminal.Input("card 9");
        _terminal.Input("card 1001");

        DataTable log = _device.GetGeneralLogData(false, DateTime.Now, DateTime.Now);
        // Only the two swipes of the enrolled card are logged. The unknown card 9 adds no row.
        Assert.Equal(2, log.Rows.Count);
        Assert.Equal(new object[] { "1", 1, 2, 0 }, log.Rows[0].ItemArray.Take(4));
        Assert.InRange(((DateTime)log.Rows[0][4] - DateTime.Now).TotalSeconds, -5, 5);
        Assert.Equal(2, _device.GetNewRecords().Rows.Count);

        DateTime lastWeek = DateTime.Now.AddDays(-7);
        // With the date filter on, a window a week back matches nothing. ClearLog over that same
        // window therefore leaves both rows, while ClearLog with the filter off empties the log.
        Assert.Empty(_device.GetGeneralLogData(true, lastWeek, lastWeek.AddDays(1)).Rows);
        Assert.True(_device.ClearLog(true, lastWeek, lastWeek.AddDays(1)));
        Assert.Equal(2, _device.GetGeneralLogData(true, lastWeek, DateTime.Now.AddMinutes(1)).Rows.Count);
        Assert.True(_device.ClearLog(false, DateTime.Now, DateTime.Now));
        Assert.Empty(_device.GetGeneralLogData(false, DateTime.Now, DateTime.Now).Rows);
    }

    [Fact]
    public void GetGeneralLogDataReconnectsWhenRestartDroppedTheLink()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        _terminal.Input("card 1001");
        Assert.True(_device.Restart());

        Assert.Equal(1, _device.GetGeneralLogData(false, DateTime.Now, DateTime.Now).Rows.Count);
        // Restart drops the link, which raises DisconnectedDevice. GetGeneralLogData then
        // reconnects on its own. The swipe made before the restart comes back only as
        // RFIDCardVerify, and it is still found in the log.
        Assert.Equal(new[] { "ConnectedDevice 1", "DisconnectedDevice 1", "ConnectedDevice 1", "RFIDCardVerify 1001" }, _events);
    }

    [Fact]
    public void DeviceControlDisablesSwipesAndClearsAllData()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        Assert.True(_device.EnableDevice(false));
        _terminal.Input("card 1001");
        _device.CheckConnect();
        // While the device is disabled, a swipe raises no event at all, so the list still holds
        // only the first connect.
        Assert.Equal(new[] { "ConnectedDevice 1" }, _events);
        Assert.True(_device.EnableDevice(true));

        Assert.True(_device.RefreshData());
        Assert.True(_device.CancelOperation());
        Assert.True(_device.ClearAllData());
        Assert.Empty(_device.GetAllUserInfo().Rows);
    }

    [Fact]
    public void SetDeviceTimeUsesPcTimeOutOfRangeElseTheZonesTime()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        // The expected offset is the zone's hour minus the PC's base UTC hour. For example, with a
        // PC at UTC-3, gmt 5 shifts the log time by 8 hours. For gmt 13 the test expects PC time
        // with no shift.
        int hours = 5 - TimeZoneInfo.Local.BaseUtcOffset.Hours;
        foreach (int gmt in new[] { 5, 13 })
        {
            Assert.True(_device.SetDeviceTime(gmt));
            _terminal.Input("card 1001");
            DataTable log = _device.GetGeneralLogData(false, DateTime.Now, DateTime.Now);
            DateTime expected = DateTime.Now.AddHours(gmt == 13 ? 0 : hours);
            // Only the newest row is checked, because each pass of the loop adds one more swipe.
            Assert.InRange(((DateTime)log.Rows[log.Rows.Count - 1][4] - expected).TotalSeconds, -5, 5);
        }
    }

    [Fact]
    public void DeviceInfoGivesSettingsIdentityAndCountedStatus()
    {
        _device.SetUserInfo(1, "Ana", "", 3, true, "1001", "", "");
        _device.SetUserInfo(2, "Rui", "", 0, true, "2002", "", "");
        _terminal.Users[2].Templates[0] = "TPL";
        _terminal.Input("card 2002");

        Assert.Equal(1, _device.GetDeviceInfo(2));
        Assert.Equal("Ver 6.60 ZkTerminal stand-in", _device.FirmwareVersion());
        Assert.Equal("ZKRFID-STANDIN", _device.ProductCode());
        // GetDeviceStatus is queried for codes 1, 2, 3 and 6, and the expected values are counts
        // drawn from the data set up above.
        Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { 1, 2, 3, 6 }.Select(_device.GetDeviceStatus));
    }

    [Fact]
    public void FeedbackIsShownAtTheTerminal()
    {
        string shown = Console(() =>
        {
            Assert.True(_device.Beep(200));
            Assert.True(_device.PlaySound(3));
            Assert.True(_device.ClearLCD());
            Assert.True(_device.WriteToLCD(1, 2, "Bem-vindo"));
        });
        // The output is split on '\n' and each line is trimmed, so a trailing '\r' from Windows
        // line endings does not break the comparison.
        Assert.Equal(new[] { "beep 200 ms", "voice 3", "LCD cleared", "LCD 1,2: Bem-vindo" }, shown.Trim().Split('\n').Select(l => l.Trim()));
    }

    [Fact]
    public void EnrolledFingerComesBackAndVerifies()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        Assert.True(_device.StartEnroll(1, 3));
        _terminal.Input("finger 1 90");

        DataRow template = _device.GetEnrollDataStr(1, 1, 3).Rows[0];
        Assert.True((int)template[0] > 0);
        // The template that GetEnrollDataStr returns must be the same one that GetUserInfo nests
        // under column 6.
        Assert.Equal(template[1], ((DataTable)_device.GetUserInfo(1).Rows[0][6]).Rows[0][1]);
        Assert.True(_device.StartIdentifyMode());
        _terminal.Input("finger 1 70");
        _device.CheckConnect();
        // Skip(1) drops the initial connect. After StartIdentifyMode, a finger read that matches
        // the enrolled template verifies user 1 with method 1.
        Assert.Equal(new[] { "FingerOnDevice 90", "FingerOnDevice 70", "UserVerify 1 1" }, _events.Skip(1));
    }

    [Fact]
    public void AccessControlUnlocksAndWritesTimeZones()
    {
        _device.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
        Hashtable week = new Hashtable
        {
            { DayOfWeek.Monday, new DayScheduleBlock { StartTime = DateTime.Today.AddHours(8), EndTime = DateTime.Today.AddHours(17.5) } }
        };

        Assert.Contains("door unlocked for 5", Console(() => Assert.True(_device.UnlockDoor(5, 1))));
        Assert.True(_device.SetTZInfo(7, week));
        Assert.True(_device.SetUserTZ(1, new ArrayList { 1, 2, 3 }));
        Assert.True(_device.SetGroupTZ(2, new ArrayList { 7 }));

        // The schedule is seven 8-digit blocks in DayOfWeek order, starting with Sunday. Monday's
        // 8:00 to 17:30 becomes "08001730", and every day without an entry becomes "00000000".
        Assert.Equal("00000000" + "08001730" + string.Concat(Enumerable.Repeat("00000000", 5)), _terminal.TimeZones[7]);
        Assert.Equal("1:2:3", _terminal.Users[1].TimeZones);
        Assert.Equal("7", _terminal.GroupTimeZones[2]);
    }

    [Fact]
    public void WorkCodesAreStoredReadAndDeleted()
    {
        Assert.Equal("ok", _device.setWorkCode("5", "Almoço"));
        Assert.Equal("ok", _device.setWorkCode("6", "Reunião"));
        // getWorkCode returns the code itself rather than its name, and it returns "" once the
        // code is gone.
        Assert.Equal("5", _device.getWorkCode("5"));
        Assert.Equal("ok", _device.deleteWorkCode("5"));
        Assert.Equal("", _device.getWorkCode("5"));
        // Code "-1" is expected to delete every work code, which is why "6" is empty afterwards.
        Assert.Equal("ok", _device.deleteWorkCode("-1"));
        Assert.Equal("", _device.getWorkCode("6"));
    }

    [Fact]
    public void UnsupportedFunctionsRaiseErrorAndReturnTheirBodysValue()
    {
        _events.Clear();
        Assert.False(_device.SetEnrollData(1, 0, 0, "", 0));
        Assert.False(_device.SetFace(1, 1, 0, "", 0));
        Assert.False(_device.SetPalm(1, 1, 0, ""));
        Assert.False(_device.InitSDK());
        Assert.False(_device.ReadCard());
        Assert.Equal("", _device.ReadTag());
        Assert.False(_device.WriteTag("1"));
        Assert.True(_device.SetConfigurations(false, false, false, "", "", "", "", ""));
        // Each of the eight calls raises the same error event. Each one still returns its own
        // value, which is why SetConfigurations gives true.
        Assert.Equal(Enumerable.Repeat("Error Error Executing Function", 8), _events);
        Assert.Equal("", _device.ReadFingerPrint());
        // ReadFingerPrint reports a connection error instead of the execution error raised by the
        // calls above.
        Assert.Equal("Error Error Connecting", _events.Last());
    }
}
