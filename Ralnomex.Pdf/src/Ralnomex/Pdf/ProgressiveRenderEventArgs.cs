/*
 * Event data carrying a byte buffer and a NeedPause flag that a handler may set.
 */
using System;

namespace Ralnomex.Pdf
{
  public class ProgressiveRenderEventArgs : EventArgs
  {
    public byte[] UserData { get; }
    public bool NeedPause { get; set; }
    public ProgressiveRenderEventArgs(byte[] userData)
    {
      UserData = userData;
    }
  }
}
