/*
 * Holds one lobby heading: its index, its label text, and a width that defaults to 1 when none is
 * given.
 */
namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyHeadings
    {
        public int Index { get; set; }
        public string Label { get; set; }

        public float Width { get; set; } = 1f;

        public FrontendLobbyHeadings(int index, string label, float width = 1f)
        {
            Index = index;
            Label = label;
            Width = width;
        }
    }
}
