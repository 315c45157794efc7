/*
 * Identifies a mark by path, datatype, category id, record id and parent id, plus a temporary id.
 * Create(IMarkEx) fills these from a mark and its viewmodel according to the datatype. ToString
 * joins them with '|', and Create(string) splits that text back. Parent walks up the hierarchy,
 * for example trackpoint to track, track to category, category to database, database to folder or
 * connection. IsChildOf and IsEqual compare two UIDs.
 */
using System.IO;
using LanraVia.Files;

namespace LanraVia.Db
{
    /// <summary>
    /// Der Unique Identifier eines QvMark.
    /// Identifiziert einen Wegpunkt eindeutig in der AppMasterDb. 
    /// </summary>
    public class UID
    {
        /// <summary>
        /// Holds a file path or a prefixed pseudo-path such as "external:..." or "gpsdevices:...".
        /// </summary>
        public string Path = string.Empty;

        public int IdParent;
        public int IdCat;
        public int Id;
        /// <summary>
        /// Set from the IMarkEx ID; Create(string) does not read it back, so it is absent after a
        /// string round trip.
        /// </summary>
        public long IdTmp;

        /// <summary>
        /// Der Datatype ist hier hineingezoogen. Wenn das mal dumm wird, dann kann man die Vererbung von
        /// Icoll<IMark> in einen Adapter wandeln, der erlaubt, System.Type zu speichern.
        /// </summary>
        public EnumsConsts.eDatatypes Datatype;

        private const char SEPARATOR = '|';

        public static UID Empty => new UID();
        /// <summary>
        /// A UID counts as valid once it has a path or a nonzero datatype; UID.Empty fails both
        /// tests.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(this.Path) || this.Datatype > 0;

        public bool IsChildOf(UID otheruid)
        {
            // The other path must occur inside this path, ignoring case, so any mark under a
            // folder path counts as a child of that folder.
            if (otheruid.Path != null && !Path.ContainsCaseInvariant(otheruid.Path))
            {
                // Exception to the path rule: a path containing "Cache" counts as a child of any
                // GPS device UID.
                if (this.Path.Contains("Cache") && otheruid.Datatype == EnumsConsts.eDatatypes.GpsDevice)
                    return true;

                return false;
            }

            // With a category set, the paths must match exactly and case-sensitively, unlike the
            // substring test above.
            if (otheruid.IdCat != 0 && !otheruid.Path.Equals(this.Path)) return false;

            if (otheruid.IdCat != 0 && this.IdCat != 0 && otheruid.IdCat != this.IdCat) return false;

            // For example, a trackpoint with IdParent 5 is a child only of a UID whose Id is 5; a
            // UID with IdParent 0 skips this test.
            if (this.IdParent != 0 && otheruid.Id != this.IdParent)
                return false;

            return true;
        }

        public bool IsEqual(UID otheruid)
        {
            // Matching nonzero temporary ids make two UIDs equal whatever their other fields hold.
            if (IdTmp != 0 && otheruid.IdTmp == IdTmp) return true;

            // Path is compared ignoring case under the current culture; every other field must
            // match exactly.
            return otheruid != null && string.Equals(otheruid.Path, this.Path, System.StringComparison.CurrentCultureIgnoreCase) &&
                otheruid.IdParent == this.IdParent &&
                otheruid.IdCat == this.IdCat &&
                otheruid.Id == this.Id &&
                otheruid.Datatype == this.Datatype;
        }

        public override string ToString()
        {
            // The temporary id is added as a sixth field only for a mark with no Id or IdCat, such
            // as one not yet saved.
            if (Id == 0 && IdCat == 0 && IdTmp!=0)
            {
                return
                this.Path + SEPARATOR +
                    ((int)this.Datatype).ToString() + SEPARATOR +
                    this.IdCat.ToString() + SEPARATOR +
                    this.Id.ToString() + SEPARATOR +
                    this.IdParent.ToString() + SEPARATOR +
                    IdTmp.ToString();
            }
            // Example: path "a.qlx", datatype 7, IdCat 29, Id 354 and IdParent 0 give
            // "a.qlx|7|29|354|0".
            return
                this.Path + SEPARATOR +
                    ((int)this.Datatype).ToString() + SEPARATOR +
                    this.IdCat.ToString() + SEPARATOR +
                    this.Id.ToString() + SEPARATOR +
                    this.IdParent.ToString();
        }

        public string ToStringRelativePath(IDbOperations dboperations)
        {
            // Path is swapped for the relative path only while the string is built, then restored.
            var originalpath = this.Path;
            // Path is swapped for the root-relative form only while the string is built, so the
            // object keeps its real path afterwards.
            this.Path = Rootfolder.ToQvmPath(this.Path);
            var result = this.ToString();
            this.Path = originalpath;
            return result;
        }

        public static UID Create(IMarkEx markex)
        {
            try
            {
                // Any exception from the branches below is caught and returns UID.Empty, so
                // callers should test IsValid.
                var mark = markex.Mark;
                var viewmodel = markex.Viewmodel;
                var result = new UID();
                result.IdTmp = markex.ID;
                result.Datatype = DbHelper.Datatype(mark);
                if (result.Datatype == EnumsConsts.eDatatypes.Connection)
                    result.Path = "external:" + mark.Name;
                else if (result.Datatype == EnumsConsts.eDatatypes.Folder)
                    result.Path = mark.Source; //Extra behandeln! Geht über einen anderen Weg.
                else if (result.Datatype == EnumsConsts.eDatatypes.Database)
                {
                    // With an external data provider, Path.Combine joins "external:", the source
                    // and the name with the directory separator.
                    if (markex.ExternalDataProvider() != null)
                        result.Path = System.IO.Path.Combine("external:", mark.Source, mark.Name);
                    else
                        result.Path = mark.Source;
                }
                else if (result.Datatype == EnumsConsts.eDatatypes.Categorie)
                {
                    result.Path = viewmodel?.Path;
                    // Id and IdCat both take the category id, the same shape that Parent builds
                    // for a category, so the two compare equal.
                    result.IdCat = mark.Id;
                    result.Id = mark.Id;
                }
                else if (result.Datatype == EnumsConsts.eDatatypes.GpsDevice)
                {
                    if (!string.IsNullOrEmpty(mark.Source))
                    {
                        // A GPS device mark with a Source is stored as a Database UID pointing at
                        // that source.
                        result.Datatype = EnumsConsts.eDatatypes.Database; //Das wäre dann Renderthemes nach Source "brouter"
                        result.Path = mark.Source;
                    }
                    else
                        result.Path = "gpsdevices:" + mark.Name;
                }
                else if (result.Datatype == EnumsConsts.eDatatypes.Trackpoint)
                {
                    result.Path = viewmodel?.Path;
                    result.Id = mark.Id;
                    result.IdParent = (mark as IMarkPoint).IdParent;
                    // The category is read from the parent track, so Parent can carry IdCat up to
                    // the track UID.
                    var track = viewmodel.GetTrack(result.IdParent);
                    if (track != null)
                        result.IdCat = track.IdCat;
                }
                else if (result.Datatype == EnumsConsts.eDatatypes.RouteWP)
                {
                    result.Path = viewmodel?.Path;
                    result.Id = mark.Id;
                    result.IdParent = (mark as IMarkPoint).IdParent;
                    var rte = viewmodel.GetRoute(result.IdParent);
                    if (rte != null)
                        result.IdCat = rte.IdCat;
                }
                else
                // IMark
                {
                    // Without a viewmodel, the path falls back to the mark's Source, then to its
                    // Name.
                    if (viewmodel == null)
                        result.Path = markex.Mark.Source ?? markex.Mark.Name;
                    else
                        result.Path = viewmodel.Path;
                    result.IdCat = mark.IdCat;
                    result.Id = mark.Id;
                }
                return result;
            }
            catch (System.Exception)
            {
                return Empty;
            }
        }
        /// <summary>
        /// UID des ViewModels oder der Katgegorie, zu der dieser Wegpunkt gehört.
        /// </summary>
        public UID Parent
        {
            get
            {
                try
                {
                    switch (this.Datatype)
                    {
                        case EnumsConsts.eDatatypes.Trackpoint:
                            return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Track, IdCat = this.IdCat, Id = this.IdParent };
                        case EnumsConsts.eDatatypes.RouteWP:
                            return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Route, IdCat = this.IdCat, Id = this.IdParent };
                        case EnumsConsts.eDatatypes.Database:
                        case EnumsConsts.eDatatypes.Folder:
                            // GetDirectoryName returns null for a root path; a parent starting
                            // with "external:" becomes a Connection, any other becomes a Folder.
                            var parent = System.IO.Path.GetDirectoryName(Path);
                            if (parent == null)
                                return null;
                            var isexternal = parent.StartsWith("external:");
                            return new UID() { Path = parent, Datatype = isexternal ? EnumsConsts.eDatatypes.Connection : EnumsConsts.eDatatypes.Folder };
                        case EnumsConsts.eDatatypes.Connection:
                            // A connection is the top of the hierarchy and has no parent.
                            return UID.Empty;
                        case EnumsConsts.eDatatypes.GpsDevice:
                            return new UID() { Path = "gpsdevices:", Datatype = EnumsConsts.eDatatypes.Folder };
                        case EnumsConsts.eDatatypes.Waypoint:
                        case EnumsConsts.eDatatypes.Route:
                        case EnumsConsts.eDatatypes.Track:
                        case EnumsConsts.eDatatypes.Map:
                        case EnumsConsts.eDatatypes.Drawing:
                        case EnumsConsts.eDatatypes.Project:
                        case EnumsConsts.eDatatypes.Photo:
                            // Points inside a category map to a Categorie UID whose Id and IdCat
                            // are both this IdCat.
                            return new UID() { Path = this.Path, Id = this.IdCat, IdCat = this.IdCat, Datatype = EnumsConsts.eDatatypes.Categorie };
                        case EnumsConsts.eDatatypes.Categorie:
                            return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Database };
                        default:
                            return UID.Empty;
                    }
                }
                catch (System.Exception)
                {
                    return UID.Empty;
                }
            }
        }
        /// <summary>
        /// Erzeugt ein UID wieder aus dem generierten String.
        /// Z.B. Waypoint,   7,439d0e35-e8c7-49b4-9fda-d79c41803a77.qlx|7|29|354|0
        /// </summary>
        public static UID Create(string uidstring, IDbOperations dboperations)
        {
            // Returns null for empty input, unlike Create(IMarkEx), which returns UID.Empty.
            if (string.IsNullOrEmpty(uidstring)) return null;

            var result = new UID();
            try
            { // full path or "external:name" or "internal:name" or "gps-realtime"

                var sab = uidstring.Split(SEPARATOR);
                // ToRealPath reverses the relative path written by ToStringRelativePath.
                result.Path = Rootfolder.ToRealPath(sab[0]);
                // A non-numeric datatype or too few fields throws here; the catch below returns
                // the UID with whatever fields were already set.
                result.Datatype = (EnumsConsts.eDatatypes)int.Parse(sab[1]);
                int.TryParse(sab[2], out result.IdCat);
                int.TryParse(sab[3], out result.Id);
                int.TryParse(sab[4], out result.IdParent);
            }
            catch (System.Exception )
            {
            }
            return result;
        }
    }
}
