/*
 * A map item carrying image bytes, four edge values, an optional BoundingBox, a label and style
 * fields, with no logic of its own.
 */
namespace LanraVia.Cyterix
{
    public class Tile : IVectorMapItem
    {
        public long Id { get; set; }
        public byte[] Bitmap { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public float Left { get; set; }
        public float Right { get; set; }
        public BoundingBox Boundingbox { get; set; }
        public string Label { get; set; }
        public int Flags { get; set; }
        public int StyleId { get; set; }
    }

}
