/*
 * Contract for items erasable within a circle around a point; IsChanged holds until ResetChanged
 * clears it.
 */
namespace Ralnomex.Pdf.View
{
    public interface IErasable
    {
        bool IsChanged { get; }

        bool Erase(float x, float y, float radius);
        void ResetChanged();
    }
}
