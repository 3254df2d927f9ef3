/*
 * Computes Base64 SHA-1 digests of a byte array, a file or a stream, and turns such digests into
 * strings usable as file names.
 */
using System.Linq;
using System.IO;
using System.Security.Cryptography;

namespace Ralnomex.Pdf.View
{
  public static class Sha1Helper
  {
    public static string ComputeSha1(byte[] data)
      {
          using (var memory = new MemoryStream(data))
          using (var sha1 = new SHA1Managed())
          {
              return System.Convert.ToBase64String(sha1.ComputeHash(memory));
          }
      }

      public static string ComputeSha1(string filePath)
      {
          using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
          using (var sha1 = new SHA1Managed())
          {
              return System.Convert.ToBase64String(sha1.ComputeHash(file));
          }
      }

      /// <summary>
      /// The stream is hashed from its current position and is left open.
      /// </summary>
      public static string ComputeSha1(Stream stream)
      {
          using (var sha1 = new SHA1Managed())
          {
              return System.Convert.ToBase64String(sha1.ComputeHash(stream));
          }
      }

      /// <summary>
      /// The union of characters invalid in paths or file names on the running platform, each
      /// listed once.
      /// </summary>
      private static readonly char[] invalidChars = Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars()).Distinct().ToArray();

      public static string GetValidSystemName(string sha1)
      {
          if (sha1 == null)
          {
              return null;
          }

          // Base64 output can contain '/', which is invalid in file names, so it becomes '_'.
          foreach (var invalidChar in invalidChars)
          {
              sha1 = sha1.Replace(invalidChar, '_');
          }

          return sha1;
      }
  }
}
