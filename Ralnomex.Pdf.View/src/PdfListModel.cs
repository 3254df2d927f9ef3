/*
 * QML list model seeded from a list; the constructor and AddRange both call InsertItems with index
 * -1.
 */
using System.Collections.Generic;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Pdf.View
{
  public class PdfListModel<T> : QMLListModel<T>
  {
      public PdfListModel(List<T> items)
      {
          AddRange(items);
      }

      public void AddRange(List<T> items)
      {
          InsertItems(-1, items);
      }
  }
}
