/*
 * Wraps one serial port at 115200 baud, 8 data bits, no parity and one stop bit, and turns its
 * traffic into callbacks. Received bytes flow from the port's DataReceived event through
 * ComPort_DataReceived to fp_RxDataInd, and WriteData sends bytes straight to the port. Exceptions
 * in opening, closing, writing and receiving are caught and passed to DisplayMsgCallback. OpenPort
 * must succeed before anything is received.
 */
using System;
using System.IO.Ports;

namespace DT_195
{
    /// <summary>
    /// The serial line to the meter (a CP210x USB serial port).
    /// </summary>
    public class ComManager
    {
        public enum TransmissionType { Text, Hex }

        public delegate void FP_ReceiveDataInd(byte[] data, uint length);

        public SerialPort comPort;
        /// <summary>
        /// Gets the received bytes and their count.
        /// </summary>
        public FP_ReceiveDataInd fp_RxDataInd;
        /// <summary>
        /// Errors are reported here as MsgType.Error, not thrown.
        /// </summary>
        public MainWindow.DisplayMsgDelegate DisplayMsgCallback;

        public TransmissionType CurrentTransmissionType { get; set; }

        public ComManager(string portName)
        {
            // The port is only created here and stays closed until OpenPort.
            comPort = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
        }

        public bool OpenPort()
        {
            try
            {
                comPort.Open();
                // The handler is hooked only after Open succeeds, so an Open that throws (port
                // missing or in use) leaves no handler attached.
                comPort.DataReceived += ComPort_DataReceived;
                return true;
            }
            catch (Exception ex)
            {
                ReportError(ex);
                return false;
            }
        }

        public void ClosePort()
        {
            // Removing a handler that was never added does nothing, so ClosePort may also follow a
            // failed OpenPort.
            comPort.DataReceived -= ComPort_DataReceived;
            try
            {
                comPort.Close();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        public void WriteData(byte[] data)
        {
            try
            {
                // A write to a closed port is skipped without any report.
                if (comPort.IsOpen)
                    comPort.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread, so fp_RxDataInd runs there too and
        /// must marshal to the UI itself.
        /// </summary>
        private void ComPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int count = comPort.BytesToRead;
                byte[] data = new byte[count];
                count = comPort.Read(data, 0, count);
                // Read may return fewer bytes than BytesToRead reported, so the array is trimmed
                // to the count passed on: 12 reported and 9 read gives a 9-byte array.
                if (count < data.Length)
                    Array.Resize(ref data, count);
                if (fp_RxDataInd != null)
                    fp_RxDataInd(data, (uint)count);
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        private void ReportError(Exception ex)
        {
            if (DisplayMsgCallback != null)
                DisplayMsgCallback(MsgType.Error, ex.Message);
        }
    }
}
