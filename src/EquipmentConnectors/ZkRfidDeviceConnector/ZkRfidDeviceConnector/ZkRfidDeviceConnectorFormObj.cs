/*
 * Wraps the ZK ActiveX control and a Windows Forms timer in a form. The constructor routes each
 * control event to the matching handler on the given connector and each timer tick to the
 * connector's CheckConnect, and the remaining methods start, stop and pace those ticks.
 */
using System.Windows.Forms;
using Axzkemkeeper;

namespace ZkRfidDeviceConnectorForm
{
    /// <summary>
    /// Formulário oculto que hospeda o controle AxCZKEM e o timer de leitura do buffer em tempo real
    /// </summary>
    public class ZkRfidDeviceConnectorFormObj : Form
    {
        private Timer _timer;

        public ZkRfidDeviceConnectorFormObj(ZkRfidDeviceConnectorForm connector)
        {
            ZkRfidBioDevice = new AxCZKEM();
            ZkRfidBioDevice.OnAttTransaction += connector.CtrlBioComm_OnAttTransaction;
            ZkRfidBioDevice.OnConnected += connector.CtrlBioComm_OnConnected;
            ZkRfidBioDevice.OnDisConnected += connector.CtrlBioComm_OnDisConnected;
            ZkRfidBioDevice.OnFingerFeature += connector.CtrlBioComm_OnFingerFeature;
            ZkRfidBioDevice.OnHIDNum += connector.CtrlBioComm_OnHIDNum;
            ZkRfidBioDevice.OnVerify += connector.CtrlBioComm_OnVerify;

            // A Windows Forms timer starts disabled and ticks only while a message loop runs on
            // this thread.
            _timer = new Timer();
            _timer.Tick += (sender, e) => connector.CheckConnect();
        }

        public AxCZKEM ZkRfidBioDevice { get; }

        public void EnableTimer()
        {
            _timer.Enabled = true;
        }

        public void DisableTimer()
        {
            _timer.Enabled = false;
        }

        /// <summary>
        /// The interval is in milliseconds, and the Windows Forms timer throws
        /// ArgumentOutOfRangeException for values below 1.
        /// </summary>
        public void SetTimerInterval(int interval)
        {
            _timer.Interval = interval;
        }
    }
}
