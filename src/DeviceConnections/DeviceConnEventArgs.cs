/*
 * Defines the event payloads that a device connector raises. A base class carries the device id,
 * name and IP, and subclasses add the data for a verified user, a failed verification, a finger
 * reading, an RFID card read and a connection error. Every property is get-only and is set once in
 * the constructor, so a handler cannot change what other handlers see.
 */
using System;

namespace DeviceConnections
{
    public class DeviceConnEventArgs : EventArgs
    {
        public DeviceConnEventArgs(string idDevice, string name, string ip)
        {
            IdDevice = idDevice;
            Name = name;
            Ip = ip;
        }

        public string IdDevice { get; }
        public string Name { get; }
        public string Ip { get; }
    }

    public class DeviceConnVerifyEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// Values are stored as given with no checks, so a null cardNumber or workCode stays null.
        /// </summary>
        public DeviceConnVerifyEventArgs(string idDevice, string name, string ip, int enrollNumber, int verifyMethod, DateTime time, int attState, string cardNumber, string workCode, int doorNumber, int eventCode)
            : base(idDevice, name, ip)
        {
            EnrollNumber = enrollNumber;
            VerifyMethod = verifyMethod;
            Time = time;
            AttState = attState;
            CardNumber = cardNumber;
            WorkCode = workCode;
            DoorNumber = doorNumber;
            EventCode = eventCode;
        }

        public int EnrollNumber { get; }
        public int VerifyMethod { get; }
        public DateTime Time { get; }
        public int AttState { get; }
        /// <summary>
        /// The card number is a string here but a uint in RFIDCardVerifyEventArgs, so the same card
        /// reaches handlers as two different types.
        /// </summary>
        public string CardNumber { get; }
        public string WorkCode { get; }
        public int DoorNumber { get; }
        public int EventCode { get; }
    }

    public class DeviceConnNotVerifyEventArgs : DeviceConnEventArgs
    {
        public DeviceConnNotVerifyEventArgs(string idDevice, string name, string ip, DateTime time)
            : base(idDevice, name, ip)
        {
            Time = time;
        }

        public DateTime Time { get; }
    }

    public class FingerEventArgs : DeviceConnEventArgs
    {
        public FingerEventArgs(string idDevice, string name, string ip, int score)
            : base(idDevice, name, ip)
        {
            Score = score;
        }

        public int Score { get; }
    }

    public class RFIDCardVerifyEventArgs : DeviceConnEventArgs
    {
        public RFIDCardVerifyEventArgs(string idDevice, string name, string ip, uint cardNumber)
            : base(idDevice, name, ip)
        {
            CardNumber = cardNumber;
        }

        public uint CardNumber { get; }
    }

    public class DeviceConnErrorEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// Error is free text together with the time it was recorded, not a LastError value.
        /// </summary>
        public DeviceConnErrorEventArgs(string idDevice, string name, string ip, DateTime time, string error)
            : base(idDevice, name, ip)
        {
            Time = time;
            Error = error;
        }

        public DateTime Time { get; }
        public string Error { get; }
    }
}
