using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// Faz a parte do sistema de acesso: cria o conector, escuta os seus eventos e lê o terminal
    /// Uso: mono Example.exe [ip] [porta] [chave de comunicação]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            // int.Parse throws FormatException on a non-numeric port or key, so bad input ends the
            // program before any connection attempt.
            int port = args.Length > 1 ? int.Parse(args[1]) : 4370;
            int commKey = args.Length > 2 ? int.Parse(args[2]) : 0;

            ZkRfidDeviceConnectorForm.ZkRfidDeviceConnectorForm device = new ZkRfidDeviceConnectorForm.ZkRfidDeviceConnectorForm(
                "1", "Terminal", "Entrada", commKey, ip, port, true, 1, true, true, false, "", false, false, false, false, 0);
            device.UserVerify += (sender, e) => Console.WriteLine("UserVerify: user " + e.EnrollNumber + ", verify method " + e.VerifyMethod + ", " + e.Time);
            device.UserNotVerify += (sender, e) => Console.WriteLine("UserNotVerify: " + e.Time);
            device.FingerOnDevice += (sender, e) => Console.WriteLine("FingerOnDevice: score " + e.Score);
            device.RFIDCardVerify += (sender, e) => Console.WriteLine("RFIDCardVerify: card " + e.CardNumber);
            device.ConnectedDevice += (sender, idDevice) => Console.WriteLine("ConnectedDevice: " + idDevice);
            device.DisconnectedDevice += (sender, idDevice) =>
            {
                Console.WriteLine("DisconnectedDevice: " + idDevice);
                Application.Exit();
            };
            device.ErrorConnectingDevice += (sender, e) => Console.WriteLine("ErrorConnectingDevice: " + e.Error);

            // A failed connection returns exit code 1 without entering the message loop.
            if (!device.ConnectEthernet())
            {
                Console.WriteLine("Cannot connect to the terminal at " + ip + ":" + port);
                return 1;
            }

            Console.WriteLine("Firmware: " + device.FirmwareVersion());
            Print("Users", device.GetAllUserInfo(), 6);
            Print("Attendance log", device.GetGeneralLogData(false, DateTime.Now, DateTime.Now), 5);

            Application.Run();
            return 0;
        }

        /// <summary>
        /// Prints the row count, then the first columns values of each row joined by " | "; Take
        /// stops early on a short row, so columns 6 on a 3-column row prints all 3.
        /// </summary>
        private static void Print(string title, DataTable table, int columns)
        {
            Console.WriteLine(title + ": " + table.Rows.Count);
            foreach (DataRow row in table.Rows)
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray.Take(columns)));
        }
    }
}
