/*
 * Records one maneuver point along a route: its location, the inbound and outbound links and
 * street names, entry and exit headings, two classification types, and eleven boolean traits
 * packed into one ushort. Descriptions form a doubly linked chain. The public constructor appends
 * itself to the previous description, ReLink rewires it later, and MovementNode wraps the same
 * links lazily. Helper methods answer routing questions from the stored data: whether two link
 * names count as the same road, whether a turn crosses oncoming traffic, which side streets lie
 * left or right, and which street name the outbound chain leads to.
 */
using System.Collections;
using System.Collections.Generic;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
    [JSONSerializable, Unobfuscated]
    internal partial class IntersectionDescription
    {
        [Serialize]
        internal LatLon         loc;
        /// <summary>
        /// Holds one bit per IntersectionFlag, with the enum ordinal as the bit index, so only the
        /// low eleven of the sixteen bits are used.
        /// </summary>
        [Serialize] private ushort
                                flags;
        [Serialize] public double  
                                Time;
        [Serialize]
        public float            MinTurn;

        /// <summary>
        /// OtherLinks and OtherHeadings are parallel lists. GetLeftOrRightStreetLinks reads
        /// OtherHeadings at each index of OtherLinks, so both must keep the same length and order.
        /// </summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation), OptionalMember]
        public List<StreetLink> OtherLinks;

        [Serialize(OnlyIf = GeoStreamMode.Navigation), OptionalMember]
        public List<double>     OtherHeadings;

        /// <summary>
        /// ShoveType moves _SecondType into this slot and UnshoveType puts it back.
        /// </summary>
        [Serialize] private IntersectionType
                                _Type;
        [Serialize] private IntersectionType
                                _SecondType;
        [Serialize]
        public DirectionLink    inbound;
        [Serialize]
        public DirectionLink    outbound;
        [Serialize]
        public string EnterStreetName;
        [Serialize]
        public string ExitStreetName;
        [Serialize(StartAtVersion = "3.6.0.3"), OptionalMember]
        public string PrimaryExitStreetName;
        [Serialize]
        public double ExitDistance;
        [Serialize]
        public string LeftStreetName;
        [Serialize]
        public string RightStreetName;
        [Serialize]
        public float EntryHeading;
        [Serialize]
        public float ExitHeading;
        [Serialize]
        public FeatureInfo InboundStreet;
        [Serialize]
        public FeatureInfo OutboundStreet;
        [Serialize]
        public ushort InboundLink;
        [Serialize]
        public ushort OutboundLink;

        public DrivingSide DrivingSide;
        
        /// <summary>
        /// Chain links: the public constructor and ReLink set both this field and the predecessor's
        /// m_next, keeping the two directions consistent.
        /// </summary>
        internal IntersectionDescription m_last;
        internal IntersectionDescription m_next;

        /// <summary>
        /// Set by the MovementNode constructor, so a description's wrapping node can be reused
        /// instead of built again.
        /// </summary>
        internal MovementNode   Node;

        /// <summary>
        /// Stays null until the first AddNote, and GetNotes treats null as no notes.
        /// </summary>
        private ArrayList                   notes;

        private IntersectionAppearance      m_interApp;
        internal List<IntersectionBuilder.LinkHeading>   OtherIntersectionLinks;

        /// <summary>
        /// Starts at -1, a value no real count of links can take, until it is assigned.
        /// </summary>
        public int              LinksWithSameNameAsCurrent = -1;
        public int              LinksWithSameNameAsNext = -1;

        public double           MaxLeftTurnAngle;
        public double           MaxRightTurnAngle;

        public bool             OtherIntersectionLinksAllOneWay;
        public bool             OtherIntersectionLinksAllSameName;
        public bool             OtherIntersectionLinksAllNamed;
        public bool             HasStraightAhead;

        public bool             TakingThroughLink;

        public double           TurnAngle;

        internal IntersectionDescription()
        {
        }

        /// <summary>
        /// Copies the location from the intersection and starts with empty side-link lists. Linking
        /// back overwrites any successor `last` already had, so the newest description always
        /// becomes the tail of the chain.
        /// </summary>
        public IntersectionDescription(IntersectionDescription last, IntersectionAppearance interApp)
        {
            m_last             = last;
            loc                = interApp.Inter.Location;
            m_next             = null;
            m_interApp         = interApp;
            OtherLinks         = new List<StreetLink>();
            OtherHeadings      = new List<double>();

            if (m_last != null)
                m_last.m_next   = this;
        }

        /// <summary>
        /// The ordinals are bit positions in the serialized flags field, so reordering or inserting
        /// members would change the meaning of stored data.
        /// </summary>
        private enum IntersectionFlag
        {
            SideStreetDivider2,
            HasOtherSameName2,
            TurnLeft2,
            TurnRight2,
            EnterStreetFreeway2,
            ExitStreetFreeway2,
            EndOfStreet2,
            ChangesName2,
            HasLeft,
            HasRight,
            IsIllegal2,
        }

        /// <summary>
        /// Turns an ordinal into a one-bit mask. For example, TurnLeft2 has ordinal 2, giving 1
        /// &lt;&lt; 2 = 4.
        /// </summary>
        ushort GetFlagMask(IntersectionFlag bit)
        {
            return (ushort)(1 << (int)bit);
        }

        internal int    LocationIndex       { get { return m_interApp.LocationIndex; } }
        public IntersectionAppearance IntersectionAppearance { get { return m_interApp; } }
        public Intersection Intersection    { get { return m_interApp.intersection; } }

        public double   Lat                 { get { return loc.Lat; }}
        public double   Lon                 { get { return loc.Lon; }}

        /// <summary>
        /// Every trait property follows this pattern. Setting ORs the mask in. Clearing ANDs with
        /// the inverted mask, which needs the ushort cast because ~ promotes its operand to int.
        /// </summary>
        public bool     SideStreetDivider
        {
            get { return (flags & GetFlagMask(IntersectionFlag.SideStreetDivider2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.SideStreetDivider2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.SideStreetDivider2);
            }
        }
        
        public bool     HasOtherSameName
        {
            get { return (flags & GetFlagMask(IntersectionFlag.HasOtherSameName2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.HasOtherSameName2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.HasOtherSameName2);
            }
        }

        public bool     TurnLeft
        {
            get { return (flags & GetFlagMask(IntersectionFlag.TurnLeft2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.TurnLeft2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.TurnLeft2);
            }
        }

        public bool     TurnRight
        {
            get { return (flags & GetFlagMask(IntersectionFlag.TurnRight2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.TurnRight2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.TurnRight2);
            }
        }
        
        public bool     EnterStreetFreeway
        {
            get { return (flags & GetFlagMask(IntersectionFlag.EnterStreetFreeway2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.EnterStreetFreeway2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.EnterStreetFreeway2);
            }
        }

        public bool     ExitStreetFreeway
        {
            get { return (flags & GetFlagMask(IntersectionFlag.ExitStreetFreeway2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.ExitStreetFreeway2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.ExitStreetFreeway2);
            }
        }

        public bool     EndOfStreet
        {
            get { return (flags & GetFlagMask(IntersectionFlag.EndOfStreet2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.EndOfStreet2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.EndOfStreet2);
            }
        }

        public bool     ChangesName
        {
            get { return (flags & GetFlagMask(IntersectionFlag.ChangesName2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.ChangesName2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.ChangesName2);
            }
        }

        public bool     Hasleft
        {
            get { return (flags & GetFlagMask(IntersectionFlag.HasLeft)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.HasLeft);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.HasLeft);
            }
        }

        public bool     Hasright
        {
            get { return (flags & GetFlagMask(IntersectionFlag.HasRight)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.HasRight);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.HasRight);
            }
        }

        public bool     IsIllegal
        {
            get { return (flags & GetFlagMask(IntersectionFlag.IsIllegal2)) != 0; }
            set
            {
                if (value)
                    flags |=   GetFlagMask(IntersectionFlag.IsIllegal2);
                else
                    flags &=  (ushort)~GetFlagMask(IntersectionFlag.IsIllegal2);
            }
        }

        public IntersectionDescription  next     { get { return m_next; } }
        public IntersectionDescription  last     { get { return m_last; } }

        public double                   MovementDegrees   { get { return MathUtil.HeadingDiff(EntryHeading, ExitHeading); }}

        /// <summary>
        /// The `is` test guards the cast, so a non-stop intersection yields false instead of
        /// throwing. IsBreak works the same way for Break endpoints.
        /// </summary>
        internal bool                        IsWaypoint  {get{return IntersectionAppearance.intersection is StopIntersection && (IntersectionAppearance.intersection as StopIntersection).EndPoint is Waypoint;}}
        internal bool                        IsBreak  {get{return IntersectionAppearance.intersection is StopIntersection && (IntersectionAppearance.intersection as StopIntersection).EndPoint is Break;}}

        internal IntersectionType            Type { get {return _Type;} set{_Type = value;} }
        internal IntersectionType            SecondType { get {return _SecondType;} set{_SecondType = value;} }

        /// <summary>
        /// Attaches this description after `last` and clears m_next, so the chain ends here until a
        /// later description links itself behind this one.
        /// </summary>
        internal void ReLink(IntersectionDescription last)
        {
            m_last = last;
            if (m_last != null)
            {
                m_last.m_next = this;
            }
            m_next = null;
        }

        /// <summary>
        /// Only this method adds to notes, so every element is a DrivingNoteEvent and the typed
        /// ToArray in GetNotes can cast them all.
        /// </summary>
        internal void AddNote(DrivingNoteEvent note)
        {
            if (notes == null)
                notes = new ArrayList();

            notes.Add(note);
        }

        /// <summary>
        /// Never returns null: with no notes recorded, it returns an empty array.
        /// </summary>
        internal DrivingNoteEvent[] GetNotes()
        {
            if (notes == null)
                return new DrivingNoteEvent[0];

            return (DrivingNoteEvent[]) notes.ToArray(typeof(DrivingNoteEvent));
        }

        /// <summary>
        /// True when the name ends in a space plus a compass letter, such as "Main St N". Shorter
        /// strings ("N" or " N") are rejected by the length test. Unlike Prefixed, this method has
        /// no null test, so callers pass non-null strings.
        /// </summary>
        internal bool Suffixed(string s)
        {
            int len = s.Length;
            if (len < 3)
                return false;

            if (s[len - 2] != ' ')
                return false;

            switch (s[len - 1])
            {
                case 'E':
                case 'N':
                case 'S':
                case 'W':
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Mirror of Suffixed for a leading compass letter and space. "N Main St" gives true, while
        /// "NMain" and "N " give false.
        /// </summary>
        public bool Prefixed(string s)
        {
            if (s == null)
                return false;

            int len = s.Length;
            if (len < 3)
                return false;

            if (s.Length < 3)
                return false;

            if (s[1] != ' ')
                return false;

            switch (s[0])
            {
                case 'E':
                case 'N':
                case 'S':
                case 'W':
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true when the inbound and outbound names count as different roads, and false
        /// when any pair of their names matches. namesAreEmpty is set before every return, and is
        /// true only when each side yields exactly one blank name. ExtractNames takes each street
        /// by ref, so instreet and outstreet may be updated before their offsets are compared.
        /// </summary>
        public bool CompareLinkNames(FeatureInfo instreet, uint inlink, string inname, FeatureInfo outstreet, uint outlink, string outname, out bool namesAreEmpty)
        {
            namesAreEmpty = false;
            
            var innames = ExtractNames(ref instreet, inlink, inname);
            var outnames = ExtractNames(ref outstreet, outlink, outname);

            if (innames.Length == 1 && outnames.Length == 1 && StringUtil.IsBlank(innames[0]) && StringUtil.IsBlank(outnames[0]))
                namesAreEmpty = true;

            // Both links lie on the same street record, so the road cannot be changing name.
            if (instreet.offset == outstreet.offset)
                return false;

            // special case of same single name - do not say 'continue on.'
            if (innames.Length == 1 && outnames.Length == 1 && innames[0] == outnames[0])
                return false;

            // Each inbound name is tried against each outbound name, and the first match of any
            // variant ends the search.
            foreach (var on in outnames)
            {
                if (on == null)
                    continue;

                foreach (var inn in innames)
                {
                    var inname1 = inn;
                    var outnameb = on;

                    var inname2 = new[] { inn };
                    var outname2 = new[] { on };

                    var inname3 = inn;
                    var outname3 = on;

                    var inname4 = inn;
                    var outname4 = on;

                    if (inn == null)
                        continue;

                    // Prefix variant: "N Main St" compares as "Main St".
                    if (Prefixed(inn))
                    {
                        inname1 = inn.Substring(2);
                    }

                    if (Prefixed(on))
                    {
                        outnameb = on.Substring(2);
                    }

                    // Suffix variant: the compass suffix is dropped only when exactly one side
                    // carries one. For example, "Main St N" against "Main St" compares "Main St"
                    // with "Main St", while two suffixed names keep their suffixes and must match
                    // in full.
                    if (Suffixed(inn) && !Suffixed(on))
                    {
                        inname4 = inn.Substring(0,inn.Length - 2);
                    }
                    else if (!Suffixed(inn) && Suffixed(on))
                    {
                        outname4 = on.Substring(0, on.Length - 2);
                    }

                    // A bracketed tail lists alternative names. For "Rt 9 [Main/Elm]", inname3
                    // becomes "Rt 9 " and inname2 becomes ["Main","Elm"]. The Substring length
                    // drops the final character, taken as the closing bracket: with length 15 and
                    // '[' at index 5, it reads 15-5-2 = 8 characters from index 6, giving
                    // "Main/Elm".
                    var inindex = inn.LastIndexOf('[');
                    if (inindex >= 0)
                    {
                        inname3 =  inn.Substring(0, inindex);
                        inname2 = inn.Substring(inindex+1, inn.Length - inindex - 2).Split('/');
                    }
                    
                    var outindex = on.LastIndexOf('[');
                    if (outindex >= 0)
                    {
                        outname3 =  on.Substring(0, outindex);
                        outname2 = on.Substring(outindex+1, on.Length - outindex - 2).Split('/');
                    }

                    // Prefix stripping and suffix stripping are tested separately, never combined
                    // on one name.
                    if (inn == on || inname1 == on || inn == outnameb || inname1 == outnameb ||
                        inname3 == outname3 || inname4 == outname4)
                    {
                        return false;
                    }

                    // The bracketed alternatives are compared pairwise with the same one-sided
                    // suffix rule. Without brackets, each array holds just the full name, so this
                    // repeats the plain comparison.
                    foreach(var i1 in inname2)
                    {
                        foreach(var o1 in outname2)
                        {
                            inname4 = i1;
                            outname4 = o1;

                            if (Suffixed(i1) && !Suffixed(o1))  inname4 = i1.Substring(0, i1.Length - 2);
                            else if (!Suffixed(i1) && Suffixed(o1)) outname4 = o1.Substring(0, o1.Length - 2);

                            if (i1 == o1 || inname4 == outname4)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // No variant of any pair matched, so the road changes name here.
            return true;
        }

        /// <summary>
        /// Promotes SecondType to Type, clears SecondType to int_None, and returns the old Type.
        /// Passing that value to UnshoveType restores both fields, provided Type was not changed in
        /// between.
        /// </summary>
        internal IntersectionType ShoveType()
        {
            var output = Type;
            Type = SecondType;
            SecondType = IntersectionType.int_None;
            return output;
        }

        internal void UnshoveType(IntersectionType originalType)
        {
            SecondType = Type;
            Type = originalType;
        }

        /// <summary>
        /// A turn crosses traffic when it goes toward the oncoming side (left when driving on the
        /// right, right when driving on the left). It does not count as crossing when every other
        /// link is one-way leading out of the intersection.
        /// </summary>
        internal bool InstructionCrossesTraffic()
        {
            if (!CrossableTurn())
                return false;
            
            if (AllOtherLinksLeaveIntersection())
                return false;

            return true;
        }

        /// <summary>
        /// A two-way outbound link means traffic can come from it, so the answer is false at once.
        /// Otherwise every other link must be one-way and drivable away from loc, with 'T' ending
        /// at loc or 'F' starting at it. Two-way other links fail the test, and an empty OtherLinks
        /// list gives true.
        /// </summary>
        private bool AllOtherLinksLeaveIntersection()
        {
            if (outbound.Flags.DIR_TRAVEL == 'B') return false;

            foreach (var other in OtherLinks)
            {
                if (!((other.LastPoint  == loc && other.Flags.DIR_TRAVEL == 'T')
                 ||   (other.FirstPoint == loc && other.Flags.DIR_TRAVEL == 'F')))
                    return false;
            }
            
            return true;
        }

        private bool CrossableTurn()
        {
            return (DrivingSide == DrivingSide.Right && TurnLeft) || (DrivingSide == DrivingSide.Left && TurnRight);
        }

        /// <summary>
        /// Any movement other than Left or Right throws. Each side link is kept only if
        /// IsLeftStreet or IsRightStreet accepts its name and its heading.
        /// </summary>
        public List<StreetLink> GetLeftOrRightStreetLinks(MovementType turnDir)
        {
            switch (turnDir)
            {
                case MovementType.Left:
                case MovementType.Right:
                    var outputList = new List<StreetLink>();

                    for (int index = 0; index < OtherLinks.Count; index++)
                    {
                        var link      = OtherLinks[index];
                        var heading   = OtherHeadings[index];

                        if (turnDir == MovementType.Left && IsLeftStreet(link, heading))    outputList.Add(link);
                        if (turnDir == MovementType.Right && IsRightStreet(link, heading))  outputList.Add(link);

                    }
                    return outputList;
                default:
                    throw new System.ArgumentException(@"GetSideLinksOfTurnType Accepts only ""MovementType.Left"" or ""MovementType.Right"".");
            }

        }

        // Is left or right with respect to the inbound road or the outbound road.
        private bool IsLeftStreet(StreetLink streetLink, double heading)
        {
            if (streetLink.Street.IsNamed(LeftStreetName))
            {
                // Rotates headings so the direction back along the entry maps to 0 and angles grow
                // clockwise from there. With EntryHeading 0 (north), rotation is 180. An exit
                // heading of 90 (east) becomes 270, and a street heading of 270 (west) becomes 90.
                // Since 90 < 270, that street is on the left.
                double rotation = 360f - (EntryHeading + 180f) % 360f;
                if ((heading + rotation) % 360d < (ExitHeading + rotation) % 360d)
                    return true;
            }

            return false;
        }
        private bool IsRightStreet(StreetLink streetLink, double heading)
        {
            if (streetLink.Street.IsNamed(RightStreetName))
            {
                // Uses the same rotation as the left test. With entry 0 and exit 0, the exit
                // rotates to 180, and a street heading of 90 rotates to 270 > 180, so it is on the
                // right.
                double rotation = 360f - (EntryHeading + 180f) % 360f;
                if ((heading + rotation) % 360d > (ExitHeading + rotation) % 360d)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 'B' links are drivable either way. 'T' links are drivable from their last point and 'F'
        /// links from their first. Endpoints are matched by exact LatLon equality.
        /// </summary>
        internal static bool LinkCanBeTraversedFromHere(StreetLink link, LatLon loc)
        {
            return link.Flags.DIR_TRAVEL == 'B' ||
                   (link.Flags.DIR_TRAVEL == 'T' && link.LastPoint == loc) ||
                   (link.Flags.DIR_TRAVEL == 'F' && link.FirstPoint == loc);
        }

        internal bool LinkCanBeTraversedFromHere(StreetLink link)
        {
            return LinkCanBeTraversedFromHere(link, loc);
        }

        internal bool LinkCanBeTraversedFromHere(IntersectionBuilder.LinkHeading link)
        {
            return LinkCanBeTraversedFromHere(link.Link, loc);
        }

        /// <summary>
        /// Walks the outbound link and its Next successors, taking the first non-empty name on a
        /// link that is flagged neither INTERINTER nor RAMP. The counter caps the walk at ten
        /// links, and an empty string is returned when no link qualifies.
        /// </summary>
        internal string GetTargetStreetName()
        {
            string name = null;
            var l = outbound;
            int safetyMaxCounter = 10;
            while (name == null && l != null && safetyMaxCounter-- > 0)
            {
                if (!string.IsNullOrEmpty(l.Name) && !l.Flags.INTERINTER && !l.Flags.RAMP)
                    name = l.Name;
                l = l.Next;
            }
            return name ?? string.Empty;
        }
    }
}
