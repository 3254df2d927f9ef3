/*
 * Declares an empty public class with no members.
 */
namespace Ralnomex.Pdf.View
{
    public class Enums
    {
    }
}
