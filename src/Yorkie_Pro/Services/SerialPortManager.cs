/*
 * Owns the serial link to the device and its byte framing. An outgoing packet is wrapped as DC1
 * DC2, then the payload with each DC1 escaped as DC1 DC4, then an XOR checksum, then DC1 DC3.
 * Incoming bytes pass through a state machine in ReceiveData whose state lives in fields, so one
 * frame may span several DataReceived events. Each finished frame either raises OnDataReceived
 * while StartReading is on, or goes to DispatchPacket, which hands copies to registered waiters. A
 * command registers its waiter with SetWaitForEvent before sending, then blocks in
 * WaitForResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Yorkie_Pro.Models;

namespace Yorkie_Pro.Services
{
    public abstract class SerialPortManager
    {
        #region Declarations
        /// <summary>
        /// Link settings are 115200 baud, 8 data bits and one stop bit. Parity and handshake are
        /// never assigned, so they keep their zero defaults, Parity.None and Handshake.None.
        /// </summary>
        private const int baudRate = 115200;
        private const int serialDatabits = 8;
        private StopBits stopBits = StopBits.One;
        private readonly Parity parity;
        private readonly Handshake handshake;

        // Control chars
        private const byte Dc1 = 0x11;
        private const byte Dc2 = 0x12;
        private const byte Dc3 = 0x13;
        private const byte Dc4 = 0x14;

        //Command
        private const byte ReadSnapData = 0xFF;
        private const byte ReadLogPageData = 0xFB;
        /// <summary>
        /// Largest frame the receiver keeps; one more payload byte drops the frame in progress.
        /// </summary>
        private const int packetBufferSize = 4096;

        /// <summary>
        /// Pending waiters, guarded by _waitMutex. _packet, _packetCount, _packetIp and
        /// _packetDc1Found hold the receive state between reads.
        /// </summary>
        private readonly List<WaitForObjModel> _waitObjects;
        private SerialPort _serialPort;
        private readonly byte[] _packet;
        private int _packetCount;
        private bool _packetIp;
        private bool _packetDc1Found;
        private readonly Mutex _waitMutex;
        private readonly object _lock = new object();
        /// <summary>
        /// Decides where finished frames go: true raises OnDataReceived, false dispatches them to
        /// waiters.
        /// </summary>
        private bool _keepReading;
        #endregion

        #region constructor
        /// <summary>
        /// Keeps one handler delegate, so the same instance is attached to each port that Open
        /// creates.
        /// </summary>
        protected SerialPortManager()
        {
            _receiveData = ReceiveData;
            _packetCount = 0;
            _keepReading = false;
            _packetIp = false;
            _packetDc1Found = false;
            _packet = new byte[packetBufferSize];
            _waitMutex = new Mutex(false);
            _waitObjects = new List<WaitForObjModel>();
        }
        /// <summary>
        /// Closes a still-open port and ignores any error.
        /// </summary>
        ~SerialPortManager()
        {
            if (_serialPort == null)
            {
                return;
            }
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
            }
            catch (Exception)
            {
            }
            _serialPort = null;
        }
        #endregion
        #region Data received event

        private readonly SerialDataReceivedEventHandler _receiveData;

        public event EventHandler<ReceivedDataEventModel> OnDataReceived;
        #endregion

        
        #region Status output event

        public event EventHandler<string> OnStatusChanged;

        #endregion
        
        #region OpenSerialPort event

        public event EventHandler<bool> OnSerialPortOpened;

        #endregion

        #region Properties

        public bool IsOpen => _serialPort != null && _serialPort.IsOpen;

        #endregion

        #region Methods

        #region Open

        /// <summary>
        /// Open a new serial port connection
        /// </summary>
        /// <param name="portName"> Name of the port that we want to open</param>
        /// <returns> True if the port open successfuly, and false in otherwise.</returns>
        public bool Open(string portName)
        {

            if (string.IsNullOrEmpty(portName))
            {
                return false;
            }

            // An already open port is reused as it is, returning true without raising the opened
            // events again.
            if (_serialPort != null && _serialPort.IsOpen) return true;

            // Clears leftover receive state, so a partial frame from an earlier session cannot run
            // into the new one.
            _packetIp = false;
            _packetDc1Found = false;
            _packetCount = 0;

            try
            {
                // ReadTimeout of 50 ms makes a read with no data throw TimeoutException, which
                // NewSerialRead turns into 0 bytes.
                _serialPort = new SerialPort(portName, baudRate, parity, serialDatabits, stopBits)
                {
                    RtsEnable = true,
                    DtrEnable = true,
                    Handshake = handshake,
                    ReadTimeout = 50
                };


                _serialPort.DataReceived += _receiveData;
                _serialPort.Open();

                if (_serialPort.IsOpen)
                {
                    OnStatusChanged?.Invoke(this, $"Connected to {_serialPort.PortName}");
                    OnSerialPortOpened?.Invoke(this, true);
                    return true;
                }
                OnStatusChanged?.Invoke(this, $"{portName} already in use.");
                OnSerialPortOpened?.Invoke(this, false);
                return false;
            }
            catch (IOException e)
            {
                // The catch paths report only through OnStatusChanged and do not raise
                // OnSerialPortOpened.
                OnStatusChanged?.Invoke(this, $"{portName} does not exist. Error: {e.Message}");
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                OnStatusChanged?.Invoke(this, $"{portName} alredy in use");
                return false;
            }
            catch (Exception e)
            {
                OnStatusChanged?.Invoke(this, $"Error: {e.Message}");
                return false;
            }
        }

        public void SerialFlush()
        {
            _serialPort.BaseStream.Flush();
        }
        #endregion

        #region Close

        /// <summary>
        /// Close the serial port connection if it's open/null.
        /// </summary>
        public void Close()
        {
            // Closing a null or already closed port does nothing and raises no events.
            if (_serialPort == null) return;

            if (!_serialPort.IsOpen) return;


            try
            {
                // Errors during shutdown are swallowed, and the closed status and opened=false
                // events fire afterwards in either case.
                _serialPort.DtrEnable = false;
                _serialPort.RtsEnable = false;
                _serialPort.Dispose();
                _serialPort.Close();


                _serialPort = null;
            }
            catch (Exception)
            {
            }
            OnStatusChanged?.Invoke(this, "Connection closed.");
            OnSerialPortOpened?.Invoke(this, false);
        }

        #endregion

        #region Receive data

        /// <summary>
        /// Reads whatever bytes are available, up to length. The reader is not disposed, because
        /// disposing a BinaryReader also closes the stream it wraps.
        /// </summary>
        private int NewSerialRead(byte[] buffer, int offset, int length)
        {
            BinaryReader buffered_reader = new BinaryReader(_serialPort.BaseStream);
            try
            {
                return buffered_reader.Read(buffer, offset, length);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Frame state machine. Outside a frame, DC1 DC2 starts one, DC1 DC1 stays armed, and any
        /// other byte after DC1 is ignored. Inside a frame, DC1 DC3 ends it, DC1 DC4 stores a
        /// literal DC1, DC1 followed by anything else drops the frame, and other bytes are stored.
        /// Example: 11 12 01 11 14 05 11 13 yields the frame 01 11 05. Any checksum byte the device
        /// sends stays in the frame.
        /// </summary>
        private void ReceiveData(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] received = new byte[packetBufferSize];
            int count = NewSerialRead(received, 0, packetBufferSize);
            for (int i = 0; i < count; i++)
            {
                // Packet handling

                if (_packetIp) // See if Packet active
                {
                    if (_packetDc1Found)
                    {
                        // DLE was previously received
                        _packetDc1Found = false;

                        switch (received[i])
                        {
                            case Dc3:
                                {	// Packet ended
                                    // The frame is copied out so the 4096-byte buffer can be
                                    // reused for the next frame.
                                    byte[] data = new byte[_packetCount];
                                    Array.Copy(_packet, data, _packetCount);

                                    if (_keepReading)
                                    {
                                        ReceivedDataEventModel args = new ReceivedDataEventModel(data);
                                        OnDataReceived?.Invoke(this, args);
                                    }
                                    else
                                        DispatchPacket(data);
                                    _packetIp = false;
                                    _packetCount = 0;
                                }
                                break;
                            case Dc4:
                                // DLE was data
                                if (_packetCount == packetBufferSize)
                                {
                                    // Packet is too long ... cancel it
                                    _packetIp = false;
                                    _packetCount = 0;
                                }
                                else
                                {
                                    _packet[_packetCount++] = Dc1;
                                }
                                break;
                            default:
                                // Control char other than Dle or Etx came without Dle
                                _packetIp = false;
                                _packetCount = 0;
                                break;
                        }
                    }
                    else if (received[i] == Dc1)
                    {
                        // Start of a possible Packet end
                        _packetDc1Found = true;
                    }
                    else
                    {
                        if (_packetCount == packetBufferSize)
                        {
                            // Packet is too long
                            _packetCount = 0;
                            _packetIp = false;
                        }
                        else
                        {
                            // Store current letter
                            _packet[_packetCount++] = received[i];
                        }
                    }
                }
                else
                {
                    // Packet not active
                    if (_packetDc1Found)
                    {
                        // Dle was received
                        _packetDc1Found = false;

                        switch (received[i])
                        {
                            case Dc1:
                                // Dle itself was sent
                                _packetDc1Found = true;
                                break;
                            case Dc2:
                                // Packet begin
                                _packetIp = true;
                                _packetCount = 0;
                                break;
                        }
                    }
                    else if (received[i] == Dc1)
                    {
                        _packetDc1Found = true;
                    }
                }
            }
        }

        /// <summary>
        /// StartReading and StopReading only flip _keepReading; frames that finish afterwards
        /// follow the new route.
        /// </summary>
        public void StartReading()
        {
            if (!_keepReading)
            {
                _keepReading = true;
            }
        }

        public void StopReading()
        {
            if (_keepReading)
                _keepReading = false;
        }
        #endregion
        #region Dispatch packet

        /// <summary>
        /// Offers one frame to every pending waiter under _lock and _waitMutex; empty frames are
        /// ignored. A ReadSnapData waiter with Index 0 matches any frame. A ReadLogPageData waiter
        /// matches when the 16-bit value at bytes 2 and 3 equals its Index. Any other waiter
        /// matches when frame byte 0 equals its Id. Waiters stay registered, and WaitForResponse
        /// removes them.
        /// </summary>
        private void DispatchPacket(object threadcontext)
        {
            try
            {
                lock (_lock)
                {
                    if (threadcontext is byte[] response)
                    {
                        // Verify packet is not empty
                        if (response.Length == 0) return;

                        _waitMutex.WaitOne();

                        foreach (WaitForObjModel wfo in _waitObjects)
                        {
                            if (wfo.Id == ReadSnapData)
                            {
                                if (wfo.Index != 0) continue;
                            }
                            else if (wfo.Id == ReadLogPageData)
                            {
                                // A frame too short to be a log page does not match this waiter.
                                if (response.Length < 61)
                                {
                                    continue;
                                }
                                byte[] index = new byte[2];
                                Buffer.BlockCopy(response, 2, index, 0, 2);
                                int reportIndex = BitConverter.ToInt16(index, 0);

                                if (wfo.Index != reportIndex) continue;
                            }
                            else
                            {
                                if (wfo.Id != response[0]) continue;
                            }

                            // Each matching waiter gets its own copy, so several waiters with the
                            // same id all receive the frame.
                            wfo.Data = new byte[response.Length];
                            response.CopyTo(wfo.Data, 0);
                            wfo.WaitEvent.Set();
                        } // foreach: waitObjects

                        _waitMutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Send data

        /// <summary>
        ///	 Send the command packet, wrapping for protocol we defined
        /// </summary>
        /// <param name="packet">Array of bytes. Employs DLE IP DATA CHECKSUM DLE EOT</param>
        protected void SendPacket(byte[] packet)
        {
            // A closed or null port sends nothing and raises no status, which leaves the caller to
            // wait out its timeout.
            if (_serialPort != null && _serialPort.IsOpen)
            {
                // The checksum is the XOR of the raw payload bytes, taken before escaping.
                byte checksum = 0x00;
                //Calculate the packet size: HEADER + PACKET + CHECKSUM + EOT
                int packetSizeHead = 6;
                // Size count: each payload byte, plus one more for each DC1 to hold its escape, on
                // top of the fixed 6. Example: payload 11 00 needs 9 bytes and is sent as 11 12 11
                // 14 00 11 14 11 13; the checksum 11 is escaped too.
                foreach (byte b in packet)
                {
                    if (b == Dc1)
                        packetSizeHead++;
                    packetSizeHead++;
                }

                byte[] packetToSend = new byte[packetSizeHead];

                //Add wrapper on the packet and transform it into a byte array
                int packSize = 0;
                packetToSend[packSize++] = Dc1;
                packetToSend[packSize++] = Dc2; // 18
                foreach (byte b in packet)
                {
                    packetToSend[packSize++] = b;
                    checksum ^= b;
                    if (b == Dc1)
                        packetToSend[packSize++] = Dc4;
                }

                packetToSend[packSize++] = checksum;

                if (checksum == Dc1)
                    packetToSend[packSize++] = Dc4;

                packetToSend[packSize++] = Dc1;
                packetToSend[packSize] = Dc3;

                if (_serialPort == null) return;
                if (!_serialPort.IsOpen) return;

                try
                {
                    BinaryWriter writer = new BinaryWriter(_serialPort.BaseStream);
                    // The buffer has room for a checksum escape; only the bytes up to DC3 are sent.
                    writer.Write(packetToSend, 0, packSize + 1);

                    OnStatusChanged?.Invoke(this, "packet sent ");
                }
                catch (Exception e)
                {
                    OnStatusChanged?.Invoke(this, $"Failed to send string: { e.Message}");
                }
            }
        }

        #endregion

        #region Set and wait for events
        /// <summary>
        /// Registers a waiter with a manual-reset event. Call it before SendPacket, so that a reply
        /// dispatched on the serial thread right after the send already finds the waiter. Index
        /// matters only when matching ReadSnapData and ReadLogPageData frames.
        /// </summary>
        protected WaitForObjModel SetWaitForEvent(byte id, int index = 0)
        {
            WaitForObjModel wfo = new WaitForObjModel
            {
                Id = id,
                Index = index,
                WaitEvent = new EventWaitHandle(false, EventResetMode.ManualReset),
                Data = null
            };

            _waitMutex.WaitOne();
            _waitObjects.Add(wfo);
            _waitMutex.ReleaseMutex();

            return wfo;
        }

        /// <summary>
        /// Blocks for up to timeout ms and removes the waiter in either case; on true, wfo.Data
        /// holds the copied frame.
        /// </summary>
        protected bool WaitForResponse(WaitForObjModel wfo, Int32 timeout)
        {
            if (wfo.WaitEvent.WaitOne(timeout, false))
            {
                _waitMutex.WaitOne();
                _waitObjects.Remove(wfo);
                _waitMutex.ReleaseMutex();
                return true;
            }

            // Packet has timed out, remove wfo
            _waitMutex.WaitOne();
            _waitObjects.Remove(wfo);
            _waitMutex.ReleaseMutex();
            return false;
        }
        #endregion


        #endregion
    }
}
