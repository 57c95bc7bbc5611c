// Stand-in for the handheld scanner that the program talks to over a serial line (a device is
// not rebuilt). It serves a pseudo-terminal linked at a given path, so the program opens that
// path as its serial port, and answers the program's commands from the records it was given,
// framed as the device frames them: DC1 DC2, payload, XOR checksum of the payload, DC1 DC3,
// with every DC1 inside the payload or checksum sent as DC1 DC4.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public sealed class ScannerStandIn : IDisposable
    {
        private const byte Dc1 = 0x11;
        private const byte Dc2 = 0x12;
        private const byte Dc3 = 0x13;
        private const byte Dc4 = 0x14;
        private const int ReportPause = 100;

        private readonly string _path;
        private readonly string _firmwareVersion;
        private readonly string _serialNumber;
        private readonly List<byte[]> _snapshots;
        private readonly List<List<byte[]>> _logs;
        private readonly int _master;
        private readonly Thread _server;
        private readonly object _writeLock = new object();
        private volatile bool _running = true;
        private volatile bool _sendingPages;
        private int _selectedSnapshot;
        private int _selectedLog;
        private List<byte> _frame;
        private bool _dc1Found;

        /// <summary>
        /// snapshots are the stored snapshot records; logs are the stored logs, each a list of
        /// page records; all in the device's own byte formats.
        /// </summary>
        public ScannerStandIn(string path, string firmwareVersion, string serialNumber, IEnumerable<byte[]> snapshots, IEnumerable<IEnumerable<byte[]>> logs)
        {
            _path = path;
            _firmwareVersion = firmwareVersion;
            _serialNumber = serialNumber;
            _snapshots = snapshots.ToList();
            _logs = logs.Select(pages => pages.ToList()).ToList();

            const int O_RDWR = 2, O_NOCTTY = 0x100;
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new IOException("No pseudo-terminal: " + Marshal.GetLastPInvokeErrorMessage());
            File.Delete(path);
            File.CreateSymbolicLink(path, Marshal.PtrToStringAnsi(ptsname(_master)));

            _server = new Thread(Serve) { IsBackground = true, Name = "Scanner stand-in" };
            _server.Start();
        }

        public void Dispose()
        {
            _running = false;
            _sendingPages = false;
            _server.Join();
            lock (_writeLock)
                close(_master);
            File.Delete(_path);
        }

        /// <summary>
        /// Reads what the program sends. While the program has the port closed the master side
        /// reports hang-up, and the stand-in waits until the port is opened again.
        /// </summary>
        private void Serve()
        {
            const short POLLIN = 1;
            var buffer = new byte[4096];
            while (_running)
            {
                var poll = new PollFd { fd = _master, events = POLLIN };
                if (Poll(ref poll, 1, 50) <= 0)
                    continue;
                int count = (poll.revents & POLLIN) != 0 ? Read(_master, buffer, buffer.Length) : -1;
                if (count <= 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                for (int i = 0; i < count; i++)
                    Receive(buffer[i]);
            }
        }

        /// <summary>
        /// Bytes outside a frame are ignored, and so is a frame whose checksum is wrong.
        /// </summary>
        private void Receive(byte b)
        {
            if (!_dc1Found)
            {
                if (b == Dc1)
                    _dc1Found = true;
                else
                    _frame?.Add(b);
                return;
            }
            _dc1Found = false;
            if (b == Dc2)
            {
                _frame = new List<byte>();
            }
            else if (b == Dc4 && _frame != null)
            {
                _frame.Add(Dc1);
            }
            else if (b == Dc3 && _frame != null)
            {
                var payload = _frame.Take(_frame.Count - 1).ToArray();
                if (payload.Length > 0 && Checksum(payload) == _frame[_frame.Count - 1])
                    Answer(payload);
                _frame = null;
            }
            else
            {
                _frame = null;
            }
        }

        private void Answer(byte[] command)
        {
            byte id = command[0];
            byte argument = command.Length > 1 ? command[1] : (byte)0;
            switch (id)
            {
                case 1:
                    Send(Join(new[] { id }, Encoding.ASCII.GetBytes(_firmwareVersion), new byte[] { 0 }));
                    break;
                case 2:
                    Send(Join(new[] { id }, Encoding.ASCII.GetBytes(_serialNumber)));
                    break;
                case 44:
                    Send(Join(new[] { id }, Int16(_snapshots.Count)));
                    break;
                case 46:
                    Send(Join(new[] { id }, Int16(_logs.Count)));
                    break;
                case 43:
                    Send(Join(new[] { id }, Join(Enumerable.Range(0, 5).Select(i => Int16(i < _logs.Count ? _logs[i].Count : 0)).ToArray())));
                    break;
                case 39:
                    _selectedSnapshot = argument;
                    Send(new[] { id, argument });
                    break;
                case 38:
                    Send(new[] { id, argument });
                    if (argument == 1 && _selectedSnapshot < _snapshots.Count)
                    {
                        var snapshot = _snapshots[_selectedSnapshot];
                        AfterReportPause(() => Send(snapshot));
                    }
                    break;
                case 42:
                    _selectedLog = argument;
                    Send(new[] { id, argument });
                    break;
                case 41:
                    _sendingPages = argument == 1;
                    Send(new[] { id, argument });
                    if (_sendingPages && _selectedLog < _logs.Count)
                    {
                        var pages = _logs[_selectedLog];
                        AfterReportPause(() =>
                        {
                            foreach (var page in pages.TakeWhile(page => _sendingPages))
                                Send(page);
                        });
                    }
                    break;
                case 45:
                    _snapshots.Clear();
                    Send(new[] { id });
                    break;
                case 47:
                    _logs.Clear();
                    Send(new[] { id });
                    break;
            }
        }

        /// <summary>
        /// Sends a report after the pause in which the device prepares it, on a thread of its own
        /// so that the pause holds up neither the commands nor the program's thread pool.
        /// </summary>
        private static void AfterReportPause(Action send)
        {
            new Thread(() =>
            {
                Thread.Sleep(ReportPause);
                send();
            }) { IsBackground = true }.Start();
        }

        private void Send(byte[] payload)
        {
            var framed = new List<byte> { Dc1, Dc2 };
            foreach (byte b in payload)
                AddEscaped(framed, b);
            AddEscaped(framed, Checksum(payload));
            framed.Add(Dc1);
            framed.Add(Dc3);
            var bytes = framed.ToArray();
            lock (_writeLock)
            {
                for (int sent = 0; _running && sent < bytes.Length;)
                {
                    int count = Write(_master, bytes, sent, bytes.Length - sent);
                    if (count <= 0)
                        return;
                    sent += count;
                }
            }
        }

        private static byte Checksum(byte[] payload)
        {
            return payload.Aggregate((byte)0, (x, y) => (byte)(x ^ y));
        }

        private static void AddEscaped(List<byte> framed, byte b)
        {
            framed.Add(b);
            if (b == Dc1)
                framed.Add(Dc4);
        }

        private static byte[] Int16(int value)
        {
            return BitConverter.GetBytes((short)value);
        }

        private static byte[] Join(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        #region libc

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);

        [DllImport("libc", EntryPoint = "poll", SetLastError = true)]
        private static extern int Poll(ref PollFd fds, ulong count, int timeout);

        [DllImport("libc", SetLastError = true)]
        private static extern unsafe nint read(int fd, byte* buffer, nuint count);

        [DllImport("libc", SetLastError = true)]
        private static extern unsafe nint write(int fd, byte* buffer, nuint count);

        private static unsafe int Read(int fd, byte[] buffer, int count)
        {
            fixed (byte* start = buffer)
                return (int)read(fd, start, (nuint)count);
        }

        private static unsafe int Write(int fd, byte[] buffer, int offset, int count)
        {
            fixed (byte* start = buffer)
                return (int)write(fd, start + offset, (nuint)count);
        }

        #endregion
    }
}
