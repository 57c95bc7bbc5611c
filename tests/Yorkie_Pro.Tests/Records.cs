using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Yorkie_Pro.Tests
{
    /// <summary>
    /// Builds device records in the byte layouts the parser reads: a 19-byte header (size, GPS
    /// longitude and latitude, GPS time), then the mode byte and the mode's data.
    /// </summary>
    internal static class Records
    {
        public static readonly DateTime Time = new DateTime(2026, 3, 14, 15, 9, 26);

        public static byte[] Header(int reportBites = 0, int longitude = 0, int latitude = 0, DateTime? time = null, int month = 0)
        {
            var at = time ?? Time;
            return Join(Int16(reportBites), new byte[2], BitConverter.GetBytes(longitude), BitConverter.GetBytes(latitude),
                        Int16(at.Year), new[] { (byte)(month == 0 ? at.Month : month), (byte)at.Day, (byte)at.Hour, (byte)at.Minute, (byte)at.Second });
        }

        /// <summary>
        /// A snapshot: the header, the mode at offset 19 and the mode's data from offset 20.
        /// </summary>
        public static byte[] Snap(int mode, params byte[][] data)
        {
            return Join(Header(), new[] { (byte)mode }, Join(data));
        }

        /// <summary>
        /// A log page record: the header sized to the record, the mode at offset 20 and the
        /// payload from offset 22.
        /// </summary>
        public static byte[] Page(int mode, byte[] payload, int longitude = 0, int latitude = 0)
        {
            return Join(Header(22 + payload.Length, longitude, latitude), new byte[] { 0, (byte)mode, 0 }, payload);
        }

        public static byte[] WiFiBlueDevice(int index, int rssi, int channel, string mac, string id)
        {
            var idBytes = new byte[20];
            Encoding.ASCII.GetBytes(id).CopyTo(idBytes, 0);
            return Join(Int16(index, rssi, channel), Encoding.ASCII.GetBytes(mac), idBytes);
        }

        public static byte[] Int16(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes((short)v)).ToArray();
        }

        public static byte[] Join(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        public static byte[] Repeat(byte value, int count)
        {
            return Enumerable.Repeat(value, count).ToArray();
        }
    }
}
