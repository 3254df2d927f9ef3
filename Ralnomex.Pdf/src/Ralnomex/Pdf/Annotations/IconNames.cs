/*
 * String constants for the icon names that PDF defines for text, file attachment and sound
 * annotations. Each value equals its member name, so a constant can be passed wherever an icon
 * name string is expected.
 */
namespace Ralnomex.Pdf.Annotations {
    public static class IconNames {
        public const string PushPin = "PushPin";
        public const string Graph = "Graph";
        public const string Paperclip = "Paperclip";
        public const string Tag = "Tag";
        public const string Note = "Note";
        public const string Speaker = "Speaker";
        public const string Mic = "Mic";
        public const string Help = "Help";
        public const string Insert = "Insert";
        public const string Key = "Key";
        public const string NewParagraph = "NewParagraph";
        public const string Paragraph = "Paragraph";
    }
}
