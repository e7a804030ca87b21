/*
 * Talks to an instrument over a System.IO.Ports serial port, using the resource name held by
 * Equipment. Each WriteCmd and Query calls Connect, which throws away any existing port object and
 * builds and opens a new one. The call then writes, waits fixed delays and closes the port again,
 * so no connection is held between calls. Failures are not thrown: Connect and WriteCmd return
 * false, and Query returns "Error" or "".
 */
using System;
using System.IO.Ports;
using System.Threading;
using AppFramworkComponents.DebugConsole;
using AppFramworkComponents.TestEquipmentObj;

namespace AppFramworkComponents.EquipmentLib
{
    public class StandardSerialPort : Equipment , IGenericIO
    {
        /// <summary>
        /// These settings apply only when AutoDetect is false. The three string fields must match
        /// the names of the Parity, StopBits and Handshake enum members, such as "Even" or "Two".
        /// </summary>
        public int BaudRate = 9600;
        public bool AutoDetect = true;
        public string ParityBitType = "None";
        public string StopBitsType = "One";
        public int BytesPerData = 8;
        public string HandShakeType = "None";

        protected SerialPort mSerialPort = null;
        
        /// <summary>
        /// Enum.Parse throws ArgumentException on a name it doesn't know. Connect catches that and
        /// reports it as a failed connect.
        /// </summary>
        protected Parity GetParityBit()
        {
            return (Parity)Enum.Parse(typeof(Parity), ParityBitType);
        }

        protected StopBits GetStopBits()
        {
            return (StopBits)Enum.Parse(typeof(StopBits), StopBitsType);
        }

        protected Handshake GetHandshake()
        {
            return (Handshake)Enum.Parse(typeof(Handshake), HandShakeType);
        }

        /// <summary>
        /// Returns false on any exception while building or opening the port, such as a bad port
        /// name, a port already in use or an unknown enum name, and true once the port is open.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                // An existing port object, open or closed, is dropped and built again, so settings
                // changed since the last call take effect.
                if (mSerialPort != null)
                {                    
                    Disconnect();
                    mSerialPort = null;
                }

                if (mSerialPort == null)
                {
                    // For example, "asrl3::instr" becomes "ASRL3::INSTR" and then "COM3". A name
                    // that is already in COM form passes through upper-cased and trimmed.
                    m_ResourceName = m_ResourceName.ToUpper().Trim().Replace("ASRL", "COM").Replace("::INSTR", "");
                    FWDebug.Print("Resource Name: " + m_ResourceName + "\n");
                    // With AutoDetect on, the port uses the SerialPort constructor defaults, and
                    // the BaudRate, parity, stop-bit, data-bit and handshake fields are ignored.
                    if (AutoDetect)
                    {
                        mSerialPort = new SerialPort(m_ResourceName);
                        mSerialPort.DtrEnable = true;
                        mSerialPort.RtsEnable = true;
                    }
                    else
                    {
                        FWDebug.Print("BaudRate=" + BaudRate.ToString());
                        mSerialPort = new SerialPort(m_ResourceName, BaudRate, GetParityBit(), BytesPerData, GetStopBits());
                        mSerialPort.Handshake = GetHandshake();
                        mSerialPort.DtrEnable = true;
                        mSerialPort.RtsEnable = true;
                    }
                    FWDebug.Print("Serial Port " + m_ResourceName + " Created\n");
                }

                if (!mSerialPort.IsOpen)
                {
                    mSerialPort.Open();
                    FWDebug.Print("Opening Serial Port\n");
                }
                FWDebug.Print("Serial Port Already Opened\n");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends TerminationChar unless it is '\0' or already ends the command.
        /// </summary>
        public override bool WriteCmd(string command)
        {
          
            try
            {

                if (TerminationChar != '\0')
                {   if(!command.EndsWith(TerminationChar.ToString()))
                        command = command + TerminationChar;
                }
                    
                if (Connect())
                {
                    FWDebug.Print("CMD: " + command + "\n");                    
                    // The fixed pauses add about 1.1 s to each command, on top of the time to open
                    // the port, and give the device time to act before the port closes.
                    Thread.Sleep(300);
                    mSerialPort.Write(command);
                    Thread.Sleep(500);
                    // The port is closed but kept. The next Connect disposes of it and builds a
                    // new one.
                    mSerialPort.Close();
                    Thread.Sleep(300);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns "" only when Connect fails. Any exception, including a TimeoutException from the
        /// read, returns "Error", so callers cannot tell a device that replied "Error" from a
        /// failed read.
        /// </summary>
        public override string Query(string query)
        {
            try
            {
                if (Connect())
                {
                    // A read waits up to 4 s for the reply.
                    mSerialPort.ReadTimeout = 4000;
                    if (TerminationChar != '\0')
                    {
                        if(!query.EndsWith(TerminationChar.ToString()))
                            query = query + TerminationChar;
                    }

                    mSerialPort.Write(query);
                    Thread.Sleep(500);
                    // ReadLine returns the text up to SerialPort.NewLine, which is "\n" unless
                    // changed, and leaves out the newline itself.
                    string strRetVal = mSerialPort.ReadLine();
                    FWDebug.Print("RPLY: " + strRetVal + "\n");
                    mSerialPort.Close();
                    Thread.Sleep(300);
                    return strRetVal;
                }
            }

            catch (Exception)
            {
                return "Error";
            }            

            return "";
        }

        /// <summary>
        /// Always returns true. The 200 ms pause gives the OS time to release the port before
        /// Connect opens it again.
        /// </summary>
        public override bool Disconnect()
        {
            if (mSerialPort != null)
            {
                if (mSerialPort.IsOpen)
                {
                    mSerialPort.Close();
                }
                mSerialPort = null;
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
