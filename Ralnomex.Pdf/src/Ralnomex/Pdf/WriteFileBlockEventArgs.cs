/*
 * Event data carrying a byte buffer and a ReturnValue that a handler may set.
 */
using System;

namespace Ralnomex.Pdf
{
  public class WriteFileBlockEventArgs : EventArgs
  {
    public byte[] Buffer { get; }
    public bool ReturnValue { get; set; }
    public WriteFileBlockEventArgs(byte[] buffer)
    {
      Buffer = buffer;
    }
  }
}
