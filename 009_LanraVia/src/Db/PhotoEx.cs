/*
 * Wraps a Photo together with its ViewModel so it can be handled as an IMarkEx, passing saves on
 * to ViewModel.SaveMark. A photo is treated as a single point: its bounding box and start point
 * both come from the mark's coordinate. Track returns a new empty Segments on each read and
 * ignores assignment.
 */
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class PhotoEx : IMarkEx
    {
        public PhotoEx(Photo photo, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = photo;
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Photo;

        public ViewModel Viewmodel { get; set; }
        public IMark Mark { get; set; }
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool IsReadOnly { get; set; }
        public long ID { get; set; }

        public void Save(bool full_save) { Viewmodel.SaveMark(Mark); }
        /// <summary>
        /// Mark.Clone resets Id and IdCat, and the as-cast yields null if Mark is not a Photo.
        /// </summary>
        public IMarkEx Clone { get { return new PhotoEx(Mark.Clone as Photo, Viewmodel); } }
        public LocationArea BoundingBox => new Geo.LocationArea(Mark.Coordinate());

        [Newtonsoft.Json.JsonIgnore]
        public Segments Track { get { return new Segments(); } set { } }
        public bool NeedRecalc { get; set; }
        public LocationVector Vector { get; set; }
        public Coordinate Startpoint => Mark.Coordinate();

        [Newtonsoft.Json.JsonIgnore]
        public Maps.MouseHit MouseHit { get; set; }
        public void SetVectorStart(Coordinate coo)
        {
        }
    }
}
