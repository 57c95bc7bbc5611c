/*
 * Groups an index, an id byte, a data buffer and an EventWaitHandle that one thread can signal for
 * another.
 */
using System;
using System.Threading;

namespace Yorkie_Pro.Models
{
    public class WaitForObjModel
    {
        public int Index;
        public byte Id;
        public byte[] Data;
        public EventWaitHandle WaitEvent;
    }
}
