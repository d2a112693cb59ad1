/*
 * Declares enums that name the supported device kind and the operations whose failure a connector
 * can report.
 */
namespace DeviceConnections
{
    public enum DevicesType
    {
        ZkRfid
    }

    public enum TimeTrackDevicesType
    {
        ZkRfid
    }

    /// <summary>
    /// None is the first member, so it has the value 0 and is the default of any LastError field
    /// that was never assigned, which reads as no failure recorded.
    /// </summary>
    public enum LastError
    {
        None,
        ErrorBeeping,
        ErrorCancelOp,
        ErrorClearAdmins,
        ErrorClearAllData,
        ErrorClearLCD,
        ErrorClearLog,
        ErrorConnecting,
        ErrorDeleteEnrollData,
        ErrorDeleteWorkCode,
        ErrorDisconnecting,
        ErrorEnableDevice,
        ErrorExecutingFunction,
        ErrorFirmwareVersion,
        ErrorGetAllUserInfo,
        ErrorGetDeviceInfo,
        ErrorGetDeviceStatus,
        ErrorGetGeneralLog,
        ErrorGetTemplateString,
        ErrorGetUserInfo,
        ErrorGetWorkCode,
        ErrorPlaySound,
        ErrorProductCode,
        ErrorReleaseMoviments,
        ErrorRestartDevice,
        ErrorSetAccessPeriod,
        ErrorSetCardNumber,
        ErrorSetDeviceTime,
        ErrorSetUserInfo,
        ErrorSetUserTZ,
        ErrorSetWorkCode,
        ErrorStartEnroll,
        ErrorStartIdentifyMode,
        ErrorUnlockDoor,
        ErrorWriteToLCD
    }
}
