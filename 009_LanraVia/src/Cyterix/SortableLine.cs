/*
 * Pairs a map item with a distance. ToString prints the distance then the item Id, e.g. "12.5 -
 * 42".
 */
namespace LanraVia.Cyterix
{
    using System;

    public class SortableLine
    {
        public double Distance { get; set; }
        public IVectorMapItem Line { get; set; }
        public override string ToString()
        {
            return String.Format("{0} - {1}", Distance, Line.Id);
        }
    }
}
