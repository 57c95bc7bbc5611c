/*
 * Wraps received bytes as event arguments, keeping the caller's array rather than a copy.
 */
using System;

namespace Yorkie_Pro.Models
{
    public class ReceivedDataEventModel : EventArgs
    {
        readonly public byte[] Data;
        public ReceivedDataEventModel(byte[] data)
        {
            Data = data;
        }
    }
}
