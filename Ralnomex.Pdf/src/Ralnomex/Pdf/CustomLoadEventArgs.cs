using System;

namespace Ralnomex.Pdf
{
  /// <summary>
  /// Asks for one block of the document: handlers fill Buffer with the bytes from Position on and
  /// report success through ReturnValue.
  /// </summary>
  public class CustomLoadEventArgs : EventArgs
  {
    public byte[] UserData { get; }
    public uint Position { get; }
    public byte[] Buffer { get; }
    public bool ReturnValue { get; set; }
    public CustomLoadEventArgs(byte[] userData, uint position, byte[] buffer)
    {
      UserData = userData;
      Position = position;
      Buffer = buffer;
    }
  }
}
