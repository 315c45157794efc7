using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>  This class attempts to ease the given of a set of points, and
    /// a set of notes for those points, and then creates a set of driving directions
    /// for those points.
    /// </summary>
    public class DirectionsFactory
    {
        /// <summary>  This object holds the directions that the DirectionsFactory
        /// is creating.  Initially it is completley empty, but as the algorithm
        /// proceeds through the points and notes, it adds events and movements to itself
        /// until it is finally completed.
        /// </summary>
        Directions m_Directions = new Directions();
        /// <summary>  This object holds the description of the intersection that
        /// the DirectionsFactory is currently creating movements for.
        /// </summary>
        IntersectionDescription m_CurIntersectDesc;
        /// <summary>  This object holds the description of the intersection that
        /// the DirectionsFactory was currently creating movements for before the
        /// current one.
        /// </summary>
        IntersectionDescription m_PrevIntersectDesc;
        /// <summary>  This object holds the point that represents the end of the
        /// current movement being worked on.
        /// </summary>
        int            m_CurTurnEndIndex;
        /// <summary>  This object holds the point that represents the end of the
        /// last movement worked on.
        /// </summary>
        int            m_PrevTurnEndIndex;
        /// <summary>  This object holds the event that was last added to the directions.
        /// Ex: a turn-event, depart-event, arrival-event, etc.
        /// </summary>
        DrivingEvent   m_CurDrivingEvent;
        /// <summary>  This object holds the event that was added directions prior
        /// to the currently working event. Note: if the current event is the DepartEvent
        /// for the directions, then this object will remain null, since there are no events
        /// prior.
        /// </summary>
        DrivingEvent   m_PrevDrivingEvent;
        /// <summary>  This object holds the description more in depth information about
        /// the movement that the DirectionsFactory is currently working with. Ex: the
        /// exit street, the type of turn, etc.
        /// </summary>
        MovementInfo   m_CurMoveInfo;
        /// <summary>  This object describes the type of movement that the Directions
        /// are currently is working with.
        /// </summary>
        MovementType   m_CurMoveType;
        /// <summary>  This object is optional, and holds the note-type of the current
        /// movement. In the case that a note is associated with a movement, one of the
        /// following movements should be set as the NoteType:
        /// 
        ///     "StateChangesNoteEvent"
        ///     "NameChangeNoteEvent"
        ///     "FreewayEndsNoteEvent"
        ///     "TollwayBeginsNoteEvent"
        ///     "TollwayEndsNoteEvent"
        /// </summary>
        NoteType?      m_CurNoteType;        
        /// <summary>  This object holds the intersection appearance of the first
        /// point that needs to be added to the directions.
        /// </summary>
        IntersectionAppearance m_StartingAppearance;
        #region TurnPreventionVariables

        /// <summary>  This object holds the index of the "first" point in the Points[]. A point
        /// is said to be first if that point has not been added yet to the current directions.
        /// Points are added in the order that they are given in the Points array. And after a
        /// direction is added, the m_FirstPointIndex is set to the index of the last point added.
        /// 
        /// Ex: {[0,1,2], [3,4,5]} If movement 1 (which stretches from index 0 to index 2 in the points[]),
        /// is added first to the DirectionsFactory's list of movements, then m_FirstPointIndex is initially
        /// set to 0 before any movements are added. DirectionsPlanner then adds a directions
        /// for movement 1, which contains the points with index 0,1,2. Since this has been added,
        /// IndexOfFirstPoint is changed to 2.   Later, a second movement is added(movement 2),
        /// that movement contains the points with index 3,4,5.  Since 2 is the maximum point added
        /// to the current directions yet, only the directions for movement2 is created.   After
        /// the directions for movement2 is created, the m_FirstPointIndex is set to 5.
        /// </summary>
        int            m_FirstPointIndex;
        #endregion
        /// <summary>  This array of LatLon points describes the points that the
        /// DirectionsFactory is requested to generate directions for.
        /// </summary>
        LatLon[]       m_Points;       
        /// <summary>  Creates a new DirectionsFactory with the given list of poitns.
        /// </summary>
        public DirectionsFactory( LatLon[] oPoints )
        {

            // At least two points are needed, since a route has a start and an end.
            if( oPoints.Length > 1)
            {
                m_Points = oPoints;
            }
            else
            {
                throw new DirectionsFactoryPointsException("DirectionsFactory requires at least 2 points");
            }
            // -1 lets the first movement start at index 0 and still pass the check that a movement
            // may not begin before the previous one ended.
            m_PrevTurnEndIndex = -1;
        }
        
        /// <summary>
        /// This property returns the points that the DirectionsFactory was set up to work with
        /// on construction.
        /// </summary>
        internal LatLon[] Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }
        /// <summary>  This method adds a new movement that the DirectionsFactory should
        /// create directions for.
        /// 
        /// Once all of the movements have been added that you want are added, then call
        /// GenerateDirections() to create the Driections.
        /// 
        /// Note: The very first movement added must have a Movement of MovementType.Depart.
        /// The very last movement added must have a MovementType of MovementType.Arrive.
        /// All other movements inbetween must not have a MovementType.Depart or MovementType.Arrive.
        /// Thus, all other movements cannot take on the form of:
        /// 
        ///     MovementType.Arrive | MovementType.Turn
        ///     MovementType.Depart | MovementType.Link
        ///     MovementType.Arrive | MovementType.Depart
        /// 
        /// </summary>
        /// <param name="oStartIndex"> The index of where the movement should begin. The
        /// point at this index must not be the last point at the index currently in the
        /// current movemnet being worked on.
        /// 
        /// Ex: The DirectionsFactory has already added a Depart and a Turn Movement with
        /// a loop that begins at point index 3.  Thus, as long as the current movement being
        /// worked on has already including the point 3, then your movement that you want
        /// to add, your start index cannot be 3. If you input an index greated than 3(like
        /// 5 for instance), then the loop-turn will not be added to the directions. Only
        /// movements you have added that end on 5 will be added, and the loop is not included.
        /// </param>
        /// <param name="oEndIndex"> The index of where the movement should finish at.The
        /// point at this index must not be the first point at the index in the
        /// current movemnet being worked on.
        /// 
        /// Ex: The DirectionsFactory has already added a Depart and a Turn Movement with
        /// a loop that begins at point index 3.  Thus, as long as the current movement being
        /// worked on has already including the point 3, then your movement that you want
        /// to add, your start index cannot be 3. If you input an index greated than 3(like
        /// 5 for instance), then the loop-turn will not be added to the directions. Only
        /// movements you have added that end on 5 will be added, and the loop is not included.
        /// </param>
        /// <param name="oType"> The type of movement that this movement between the two
        /// points should pertain to.
        /// </param>
        /// <param name="oInfo"> The extra information describing the movement that should go with
        /// this directions.
        /// </param>
        public void AddMovement( int oStartIndex, int oEndIndex, MovementType oType, MovementInfo oInfo )
        {
            // Plain movements carry no note type.
            AddMovement( oStartIndex, oEndIndex, oType, null, oInfo );
        }

        /// <summary>  This method adds a new note to the point at the given noteLocationIndex in the points array.
        /// </summary>
        /// <param name="noteLocationIndex">This this the index of the point in the point array that the note
        /// should be added to.
        /// </param>
        /// <param name="type"> This is the type of note that should be added at the given Point.
        /// </param>
        /// <param name="info"> This object holds the information about the road on the left or right hand
        /// side that the note is pertaining to. For example, if you are currently trvelling from Point0 to
        /// Point1, and at Point1     the street that's on the left hand side of your directions changes
        /// from "Queen St"(whose in the MovementInfo object) to "main St", then you can set the info to be
        /// a new MovementInfo object with the new information about the "Main Street" that your driving onto.
        /// </param>
        public void AddNote(int noteLocationIndex, NoteType type, MovementInfo info )
        {
            // A note is a zero-length movement at one point, with MovementType.None and the given
            // note type.
            AddMovement(noteLocationIndex, noteLocationIndex, MovementType.None, type, info );
        }

        /// <summary>  This private method adds a movment to the directions.
        /// </summary>
        /// <param name="oStartIndex"> The index into m_Points[] that the movement should
        /// be about to begin at.
        ///
        /// This index must lie between 0 and m_Points.Length - 1, otherwise an exception occurs.
        /// 
        /// If the Start Index lies before the end index of the previously added movement,
        /// then an exception occurs.
        /// </param>
        /// <param name="oEndIndex"> The index into m_Points[] that the movement should
        /// be about to end at.
        ///
        /// This index must lie between 0 and m_Points.Length - 1, otherwise an exception occurs.
        /// </param>
        /// <param name="oType"> The type of the movement to add. Note, if this is a note type,
        /// then it should be set to MovementType.None;
        /// </param>
        /// <param name="oNoteType"> The note type that this movement describes. If this movement
        /// is not a note, then this parameter should be set to null;
        /// </param>
        /// <param name="oInfo"> The extra information that accompanies this movement description
        /// such as the approaching street, the type of the turn, etc.
        /// 
        /// This field can be set to null if the developer deems so. If this field is null, then
        /// a new MovementInfo with default values is used instead.
        /// </param>
        private void AddMovement(int oStartIndex, int oEndIndex, MovementType oType, NoteType? oNoteType, MovementInfo oInfo)
        {
            //Validate the indexes into the points.
            if( oStartIndex < 0 || oStartIndex >= Points.Length)
                throw new IndexOutOfRangeException("DirectionsFactory recieved turn-start-index of " + oStartIndex + ", out of range of Points[]");

            if( oEndIndex < 0 || oEndIndex >= Points.Length)
                throw new IndexOutOfRangeException("DirectionsFactory recieved turn-end-index of " + oEndIndex + ", out of range of Points[]");

            // m_CurIntersectDesc stays null until a depart has been recorded, so any other first
            // movement is refused.
            if( m_CurIntersectDesc == null && !IsType(oType, MovementType.Depart))
                throw new DirectionsFactoryMovementsException("The first movement added must have a MovementType of MovementType.Depart");

            if (oStartIndex > oEndIndex)
                throw new DirectionsFactoryPointsException("A movement's start index into the points array cannot be greater than the movement's end index.");

            // A start equal to the previous end is allowed, so a note or the next movement can sit
            // on the point where the last one ended.
            if (oStartIndex < m_PrevTurnEndIndex)
                throw new DirectionsFactoryPointsException("The current turn cannot lie within the previous turn.");
            

            //Make sure the start point lies within the loaded map data.
            LatLon startPoint = Points[oStartIndex];
            // A null address is taken to mean the point lies outside the loaded map data; only the
            // start point is checked.
            Address lookup    = GeoCoder.ReverseGeoCode( startPoint );
            if( lookup == null )
            {
                throw new DirectionsFactoryDataException("All added movements must be within a currently loaded Zennetia GBFS file");
            }
            
            // Later steps read the speed limit, street and headings from the info, so a null is
            // replaced with defaults.
            if( oInfo == null)
            {
                oInfo = new MovementInfo();
            }

            // A depart only records the starting state and adds the way-point link; its links and
            // event are built when the next movement arrives.
            if (IsType(oType, MovementType.Depart))
            {
                SetCurEventInfo(oStartIndex, oType, oInfo);
            }
            else
            {
                AddRoadMovement(oStartIndex, oEndIndex, oType, oNoteType, oInfo);
            }
            //Remember where this movement ends
            m_PrevTurnEndIndex = oEndIndex;
        }

        /// <summary>  This method adds a new movement into the middle of the directions, that
        /// involves a real-road with real intersections.
        /// </summary>
        void AddRoadMovement(int oStartIndex, int oEndIndex, MovementType oType, NoteType? oNoteType, MovementInfo oInfo)
        {
            int turnStartIndex;
            // Walks forward from the first point not yet covered to this movement's start, as a
            // side effect sets m_CurTurnEndIndex, and gives the stretch driven since the last
            // recorded intersection.
            LatLon[] movementPoints = RetrieveSubMovementPoints(m_FirstPointIndex, oStartIndex, true, out turnStartIndex);
            movementPoints = RemoveYTurnPoints(movementPoints);
            IntersectionAppearance interAppearance = CreateIntersectionAppearance(movementPoints[movementPoints.Length - 1], m_CurIntersectDesc.IntersectionAppearance);

            m_CurIntersectDesc.outbound = CreateDirectionLink(m_CurIntersectDesc.IntersectionAppearance, interAppearance, movementPoints, m_CurMoveInfo);
            m_CurIntersectDesc.ExitHeading = (float) m_CurIntersectDesc.outbound.StartHeading;

            m_Directions.AddLink(m_CurIntersectDesc.outbound);

            // This emits the event for the movement recorded by the previous call, not for this
            // one, so it must run before AddNote below replaces m_CurIntersectDesc, m_CurMoveType
            // and m_CurMoveInfo. The last movement added is emitted by GenerateDirections.
            CreateMovementEvent();
            
            // Walks backwards from this movement's start towards the first uncovered point, giving
            // the approach into the new turn; turnStartIndex is set only when a point more than
            // 100 meters back was found before the branch that uses it.
            LatLon[] turnPoints = RetrieveSubMovementPoints(oStartIndex, m_FirstPointIndex, false, out turnStartIndex);
            turnPoints = RemoveYTurnPoints(turnPoints);

            DirectionLink inboundLink;
            IntersectionAppearance interEnd;
            // When both stretches share their first and last points, the approach is the link just
            // added, so it is reused and no second link is put into the directions.
            if( movementPoints[0] == turnPoints[0] && movementPoints[movementPoints.Length - 1] == turnPoints[turnPoints.Length - 1])
            {
                interEnd = m_CurIntersectDesc.outbound.m_To;
                inboundLink = m_CurIntersectDesc.outbound;
            }
            else if( movementPoints[movementPoints.Length - 1] == turnPoints[0] )
            {
                //     Movement --->   
                // -x-x-x-x---<
                //   Turn <---         
                IntersectionAppearance interStart = m_CurIntersectDesc.outbound.m_To;
                interEnd = CreateIntersectionAppearance(Points[oStartIndex], interStart);

                inboundLink = CreateDirectionLink(interStart, interEnd, turnPoints, oInfo);
                
                m_Directions.AddLink(inboundLink);
                IntersectionDescription midInter = CreateInterDesc(m_CurIntersectDesc, interStart, m_CurIntersectDesc.outbound, inboundLink );
                // -1 keeps m_FirstPointIndex as it is; only the end of the whole movement moves
                // it.
                AddNote(-1,  midInter, oInfo, oType, oNoteType);
            }
            else
            {
                // Otherwise there is a gap between the end of the forward stretch and the start of
                // the approach, so a middle link fills it and two intersections are recorded, one
                // at each end of that link.
                IntersectionAppearance interStart = m_CurIntersectDesc.outbound.m_To;
                IntersectionAppearance midEnd = CreateIntersectionAppearance(turnPoints[0], interStart);

                // Covers from where the forward search stopped to where the backward search found
                // the turn back; both indexes come from the two searches above.
                LatLon[] movPoints = RetrieveSubMovementPoints( m_CurTurnEndIndex, turnStartIndex );
                movPoints = RemoveYTurnPoints(movPoints);
                DirectionLink midLink = CreateDirectionLink( interStart, midEnd, movPoints, oInfo );
                m_Directions.AddLink(midLink);
                IntersectionDescription midInter = CreateInterDesc(m_CurIntersectDesc, interStart, m_CurIntersectDesc.outbound, midLink );
                AddNote(-1, midInter, oInfo, oType, oNoteType);

                interEnd = CreateIntersectionAppearance(Points[oStartIndex], midEnd);

                inboundLink = CreateDirectionLink(midEnd, interEnd, turnPoints, oInfo);
                m_Directions.AddLink(inboundLink);

                //Create the lastIntersectionDesc
                IntersectionDescription lastInter = CreateInterDesc(m_CurIntersectDesc, midEnd, midLink, inboundLink);
                // Each AddNote here shifts current into previous, so the intersections are chained
                // in driving order: middle, then last, then the end point below.
                AddNote(-1, lastInter, oInfo, oType, oNoteType);
            }

            // The end point of the movement sits at the point at oStartIndex; oEndIndex is used
            // only for arrivals.
            IntersectionDescription endMovementIntersection = new IntersectionDescription(m_CurIntersectDesc, interEnd);
            endMovementIntersection.Type = IntersectionType.int_EndPoint;
            endMovementIntersection.loc = Points[oStartIndex];

            endMovementIntersection.inbound = inboundLink;
            endMovementIntersection.EntryHeading = (float) endMovementIntersection.inbound.EndHeading;
            // An arrival also gets an outbound link from its start point to its end point, so the
            // arrival event has a link to measure and to point at. With equal indexes this link
            // has two identical points.
            if (IsType(oType, MovementType.Arrive))
            {
                IntersectionAppearance arriveEnd = CreateIntersectionAppearance(Points[oEndIndex], interEnd);
                endMovementIntersection.outbound = CreateDirectionLink(
                    interEnd,
                    arriveEnd,
                    new LatLon[] {interEnd.Inter.Location, arriveEnd.Inter.Location},
                    oInfo);
                m_Directions.AddLink(endMovementIntersection.outbound);
            }
            // Moves m_FirstPointIndex to this movement's start, so the next forward search begins
            // here.
            AddNote(oStartIndex, endMovementIntersection, oInfo, oType, oNoteType);
        }

        /// <summary>  This method makes the given intersection the current one, and records
        /// the movement that is described at it.
        /// </summary>
        /// <param name="startPointIndex"> The index of the points that is the start
        /// of the movement. If this is -1, then the first point index is left unchanged.
        /// </param>
        /// <param name="currentIntersection"> The intersection that becomes the current one.
        /// </param>
        /// <param name="oInfo"> More information about the movement.
        /// </param>
        /// <param name="oType"> The type of the movement.
        /// </param>
        /// <param name="oNoteType"> The specific type of the note, or null.
        /// </param>
        void AddNote( int startPointIndex, IntersectionDescription currentIntersection,
            MovementInfo oInfo, MovementType oType, NoteType? oNoteType)
        {
            // -1 leaves the first uncovered point unchanged; intermediate intersections pass it so
            // only the end of a movement moves it forward.
            if( startPointIndex > -1 )
                m_FirstPointIndex = startPointIndex;

            // The outgoing current values become the previous ones before being replaced;
            // CreateMovementEvent reads them later.
            m_PrevDrivingEvent  = m_CurDrivingEvent;
            m_PrevIntersectDesc = m_CurIntersectDesc;
            m_CurIntersectDesc  = currentIntersection;
            m_CurMoveInfo       = oInfo;
            m_CurMoveType       = oType;
            m_CurNoteType       = oNoteType;
        }

        /// <summary>  This method returns a subsection of Points[], based on a start and end
        /// point index.  This method makes sure that the subsection of points from index startPointindex
        /// to index oPointIndex form a continuous contigous section.
        /// </summary>
        /// <param name="oPointIndex"> The index to be used as the ending point of the subset.
        /// </param>
        LatLon[] RetrieveSubMovementPoints( int startPointindex, int oPointIndex)
        {
            // Both ends are included, so indexes 3 to 5 give 3 points; the end must not be before
            // the start.
            int length = (oPointIndex - startPointindex) + 1;
            LatLon[] subset = new LatLon[length];
            Array.Copy(m_Points, startPointindex, subset, 0, length);
            return subset;
        }

        
        /// <summary>  This private method retrieves the points of a continuous subsection of movement
        /// defined by two point indexes, and returns that subset of points within those bounds.
        /// 
        /// This method will also strip off for you any large y-turn movements that occur in the following manner:
        /// 
        /// e.g:
        ///     A      B               [x] = a point.
        ///     [x] = [=] = [x]         [-=[ = 2 points which have [to look more like hte movement.
        ///                     |   C
        ///                     [x]
        ///                     
        /// If you request a subset of the points to be returned from point A to B. This method will
        /// cut only that part of the route out. Even if the road between a and b is
        /// a 2-way road. This method will return the points for a subsection from A to B, and
        /// will not return the points A to B to C.   Road distances are used in this algorithm
        /// to determine where the subsection should begin and end.
        /// </summary>
        /// <param name="startPointIndex"> The index of the point where the search begins.
        /// Distances to the start point are measured in meters; the first point that lies more
        /// than 100 meters from it is taken as the point where a turn back begins.
        /// </param>
        /// <param name="endPointIndex"> The index of the point that is the target point being
        /// searched for.
        /// </param>
        /// <param name="done"> This specifies the direction to search when searching for the end
        /// point. If true, then the search continues from the start point towards the end of the
        /// points[] array. If false, then the search continues from the start point, in the opposite
        /// direction of points[] & towards 0. </param>
        /// <param name="turnForwardIndex"> This is the index of where the subset of points begins,
        /// after considering y-turns, or -1 if no such index was found.
        /// </param>
        LatLon[] RetrieveSubMovementPoints(int startPointIndex, int endPointIndex, bool done, out int turnForwardIndex)
        {
            int direction;
            if (done)
                direction = 1;
            else
                direction = -1;

            int turnBackwardsIndex = -1;
                
            bool fractional = true;
            int i = startPointIndex;

            //Retrieve the indexes of the points that we need to begin the subset at, and end the subset at.
            while (fractional)
            {
                LatLon temp = Points[i];
                // The search stops at the first point equal in value to the target point, not only
                // at the target index, so a route that passes the same location earlier stops
                // there.
                if (temp == Points[endPointIndex])
                    break;
                double tempDist = Points[startPointIndex].DistanceTo(temp, DistanceUnit.METERS);
                // The first point found more than 100 meters from the start point is where a turn
                // back is taken to begin. For example, with points 0, 40, 90 and 130 meters away,
                // index 3 is taken.
                if (turnBackwardsIndex == -1 && tempDist > 100)
                    turnBackwardsIndex = i;
                // Keeps walking only while i lies between the two indexes, whichever order they
                // are in, since the walk can go either way.
                fractional = (i >= Math.Min(startPointIndex, endPointIndex) && !(i > Math.Max(startPointIndex, endPointIndex)));
                i += direction;
            }

            turnForwardIndex = -1;
            int start, end;
            // Forward search: the stretch runs from the start to the turn-back point if one was
            // found, otherwise to the target. Both cases store the end in m_CurTurnEndIndex, which
            // the backward search and the middle link depend on.
            if (done)
            {
                if (turnBackwardsIndex != -1)
                {
                    // start is before end in every branch, since the subset is always copied in
                    // array order even for a backward search.
                    start = startPointIndex;
                    end = m_CurTurnEndIndex = turnBackwardsIndex;
                }
                else
                {
                    start = startPointIndex;
                    end = m_CurTurnEndIndex = endPointIndex;
                }
            }
            else
            {
                // Backward search: if the forward stretch already ends at this movement's start,
                // the approach runs from the target index up to the start.
                if (Points[m_CurTurnEndIndex] == Points[startPointIndex])
                {
                    start = endPointIndex;
                    end = startPointIndex;
                }
                else
                {
                    if (turnBackwardsIndex != -1)
                    {
                        // If the forward stretch already reaches past the turn-back point, the
                        // approach starts where the forward stretch ended, so no points are
                        // covered twice.
                        if (m_CurTurnEndIndex >= turnBackwardsIndex)
                        {
                            start = m_CurTurnEndIndex;
                            end = startPointIndex;
                        }
                        else
                        {
                            // Only this branch reports a turn-back index to the caller; every
                            // other path leaves turnForwardIndex at -1.
                            start = turnForwardIndex = turnBackwardsIndex;
                            end = startPointIndex; //the direction is - 1
                        }
                    }
                    else
                    {
                        start = m_CurTurnEndIndex;
                        end = startPointIndex;
                    }
                }
            }


            // Both ends are included, so start 2 and end 6 give 5 points.
            int length = (end - start) + 1;
            LatLon[] subset = new LatLon[length];
            Array.Copy(m_Points, start, subset, 0, length);
            return subset;
        }

        /// <summary>
        ///  This method compares two mod-types(such as MovementType.Turn) properly and
        ///  returns true if the two values share any flag.
        /// </summary>
        /// <param name="type"> The type that should be compared
        /// </param>
        /// <param name="checkAgainst"> The type that should be check against.
        /// </param>
        bool IsType(MovementType type, MovementType checkAgainst)
        {
            // True when the two values share any flag, so Turn | Left matches both Turn and Left.
            // A type with no flags set matches nothing.
            return !((type & checkAgainst) == 0);
        }

        /// <summary>  This method removes any consecutive duplicate points from the given set of points.
        /// </summary>
        /// <param name="pts"> The array of points that should be cleaned.
        /// </param>
        LatLon[] RemoveYTurnPoints(LatLon[] pts)
        {
            // Only duplicates next to each other are dropped: A, A, B, A gives A, B, A.
            List<LatLon> points = new List<LatLon>();
            LatLon last = LatLon.Empty;
            foreach (LatLon latLon in pts)
            {
                if (latLon != last)
                    points.Add(latLon);

                last = latLon;
            }

            return points.ToArray();
        }

        /// <summary>  This method creates a new instance of IntersectionDescription and sets the right
        /// variables for it.
        /// </summary>
        /// <param name="prevInterDesc">The previous intersection description.
        /// </param>
        /// <param name="appearance">The intersection that this new intersection description should be at
        /// </param>
        /// <param name="inLink">The direction link coming into this new intersection.
        /// </param>
        /// <param name="outLink">The direction link coming out of this new intersection.
        /// </param>
        IntersectionDescription CreateInterDesc(IntersectionDescription prevInterDesc, IntersectionAppearance appearance, DirectionLink inLink, DirectionLink outLink)
        {
            IntersectionDescription theInterDesc = new IntersectionDescription(prevInterDesc, appearance );
            // The flag is OR-ed in, so any type the copied description already has is kept.
            theInterDesc.Type |= IntersectionType.int_EndPoint;
            theInterDesc.loc    = appearance.intersection.Location;
            theInterDesc.inbound    = inLink;
            theInterDesc.outbound   = outLink;             
                                
            //Set the headings correctly.
            if( inLink != null )
                theInterDesc.EntryHeading   = (float) inLink.EndHeading;
            if( outLink != null )
                theInterDesc.ExitHeading    = (float) outLink.StartHeading;
            return theInterDesc;
        }

        /// <summary>  This method quickly creates a new intersection appearance
        /// based on a given point, and an IntersectionAppearance that will represent the
        /// currently selected route for this appearance.
        /// </summary>
        IntersectionAppearance CreateIntersectionAppearance(LatLon loc, IntersectionAppearance inAppearance )
        {
            IntersectionAppearance appearance = new IntersectionAppearance();
            appearance.intersection = new StopIntersection();
            appearance.intersection.Location = loc;
            appearance.route = inAppearance;
            return appearance;
        }

        /// <summary>  This method creates a new WayPointLink, with the given information.
        /// </summary>
        /// <param name="interDesc">The intersection at which this WayPointLink starts with.
        /// </param>
        /// <param name="oInfo">Information relating to the new way-point link.
        /// </param>
        WayPointLink CreateWayPointLink(IntersectionAppearance interDesc, MovementInfo oInfo)
        {
            // The way-point link begins and ends at the same appearance and has a single point.
            RouteStop ridxWpStop = new RouteStop(interDesc.intersection.Location);
            AddressEx toAddress = new AddressEx(-1, new string[] { oInfo.ExitStreet }, oInfo.City, oInfo.Region, "", oInfo.Country );
            Intersection.Link startLink = new Intersection.Link();
            startLink.flags = new RouteFlag();
            startLink.flags.speed_lim = oInfo.GetSpeedLimit(oInfo.SpeedLimitUnit);
            startLink.flags.mSpeedUnits = oInfo.SpeedLimitUnit;
            startLink.flags.cflags = new char[12];
            LatLon[] interPoints = new LatLon[] { interDesc.Inter.Location };
            return new WayPointLink(ridxWpStop,
                    interDesc, interDesc, toAddress, interPoints, startLink);
        }

        /// <summary>  This method creates a new link between two intersections
        /// based on a set of points and a set of extra information added to the directions
        /// for driving along the stretch of road between those two points.
        /// </summary>
        /// <param name="oStartApp"> The start point for the link being returned.
        /// </param>
        /// <param name="oEndApp"> The end poer for the link being returned.
        /// </param>
        /// <param name="oPoints"> An array of points that describes the stretch of the road
        /// that the directions is going diving along.
        /// </param>
        /// <param name="oInfo"> More information associated with travelling the description given
        /// above. More specifically this source of information is usefull for things like..
        /// The reason for reaching the end of the link. i.e: speed limit changes, tollway ends, name changes...
        /// </param>
        DirectionLink CreateDirectionLink(IntersectionAppearance oStartApp, IntersectionAppearance oEndApp, LatLon[] oPoints, MovementInfo oInfo)
        {
            Intersection.Link link          = new Intersection.Link();
            link.flags = new RouteFlag();
            link.flags.speed_lim = oInfo.GetSpeedLimit(oInfo.SpeedLimitUnit);
            link.flags.mSpeedUnits = oInfo.SpeedLimitUnit;
            link.flags.cflags = new char[12];

            AddressEx toAddress = new AddressEx(-1, new string[] { oInfo.ExitStreet}, oInfo.City, oInfo.Region, "", oInfo.Country ); 

            DirectionLink inLink   = new DirectionLink(oPoints, toAddress, oStartApp, oEndApp, link );
            return     inLink;
        }

        /// <summary>  This method calculates the distance travelled from the last point of the last
        /// movement went along, to the given intersection, defined as parameter "cdCurInterDesc".
        /// </summary>
        /// <param name="cdCurInterDesc"> The intersection description to calculate to the distance
        /// to.
        /// </param>
        /// <param name="c"> An optional Movement type used for return values.. Ex: Get the distance
        /// to the start of the turn, or, the distance to the end of the turn. Etc...
        /// </param>
        double GetDistanceBetweenTwoMovements(IntersectionDescription cdCurInterDesc, MovementType c, DistanceUnit unit)
        {
            //Some intersections do not have a last movement associated with them, example, Depart Movement. Since it has no last movement
            //associated with it.
            if (IsType(c, MovementType.Depart))
                return 0;

            Movement lastMove = null;
            //loop through until we can find the last movement in the list of directs.
            for (int i = m_Directions.Count - 1; i >= 0; i--)
            {
                Movement move = m_Directions[i] as Movement;
                if (move != null)
                {
                    lastMove = move;
                    break;
                }
            }

            IntersectionDescription nodetocalc = lastMove.FirstNode.Description;
            DirectionLink itemItertor = nodetocalc.outbound;

            DistanceMeter meter = new DistanceMeter();
            // Adds up the points of each link from that movement's first intersection, following
            // Next, until the link leaving the given intersection is reached; that link itself is
            // not counted. The chain must reach that link.
            while (itemItertor != cdCurInterDesc.outbound)
            {
                meter.AddPoints(itemItertor.Points);
                itemItertor = itemItertor.Next;
            }
            return meter.Distance(unit);
        }

        /// <summary>  This method creates a new movemnt event, and attaches it to the end of the driectioms.
        /// </summary>
        void CreateMovementEvent()
        {
            //Create the correct type of movement event.
            DrivingEvent newevent = null;
            // The checks run in this order and the first shared flag wins, so a type that also
            // carries Turn becomes a turn event whatever else it holds.
            if (IsType(m_CurMoveType, MovementType.Turn))
            {
                newevent = new TurnMovementEvent( m_CurIntersectDesc, m_Directions)
                                        {
                                            InterDesc = m_CurIntersectDesc,
                                            TurnLeft = IsType(m_CurMoveType, MovementType.Left),
                                            TurnRight = IsType(m_CurMoveType, MovementType.Right),
                                            FirstLink = m_CurIntersectDesc.inbound,
                                            LastLink = m_CurIntersectDesc.outbound,
                                            NumLefts = 6, NumRights = 6
                                        };
            }
            /* create depart movements since this is the first movement in the bunch */
            else if (IsType(m_CurMoveType, MovementType.Depart))
            {
                DepartureMovementEvent departMovement = new DepartureMovementEvent(m_CurIntersectDesc, m_Directions);
                //Set its target street
                departMovement.TargetStreet = m_CurMoveInfo.ExitStreet;
                departMovement.heading = m_CurMoveInfo.ExitHeading;

                //Create the depart events
                DepartEvent distance = new DepartEvent(m_CurIntersectDesc, m_Directions);

                // The depart event is linked directly before the departure movement, ahead of the
                // chain set by m_CurDrivingEvent.prev below.
                distance.next = departMovement;
                departMovement.prev = distance;

                newevent = departMovement;
            }
            /* create arrive movements */
            else if (IsType(m_CurMoveType, MovementType.Arrive))
            {
                ArrivalMovementEvent arriveMovement = new ArrivalMovementEvent(m_CurIntersectDesc, m_Directions);
                arriveMovement.interDesc = m_CurIntersectDesc;
                arriveMovement.TargetStreet = m_CurMoveInfo.ExitStreet;
                arriveMovement.heading = m_CurMoveInfo.ExitHeading;
                arriveMovement.distance = GetDistanceBetweenTwoMovements(
                    m_CurIntersectDesc, m_CurMoveType, DistanceUnit.RADIANS);

                // The arrive event gets its own copy of the intersection, whose inbound link is
                // the arrival link added in AddRoadMovement.
                ArriveEvent arriveEvent = new ArriveEvent(
                    new IntersectionDescription(m_CurIntersectDesc, m_CurIntersectDesc.IntersectionAppearance)
                    { inbound = m_CurIntersectDesc.outbound }, m_Directions);

                arriveEvent.prev = arriveMovement;
                arriveMovement.next = arriveEvent;

                newevent = arriveMovement;
            }
            /* create freeway join, split, change etc movements. */
            else if (IsType(m_CurMoveType, MovementType.JoinFreeway))
            {
                newevent = new SFRampMovementEvent(m_CurIntersectDesc, m_Directions);
            }
            else if (IsType(m_CurMoveType, MovementType.LeaveFreeway))
            {
                newevent = new FSRampMovementEvent(m_CurIntersectDesc, m_Directions);
            }
            else if (IsType(m_CurMoveType, MovementType.ChangeFreeways))
            {
                newevent = new FFRampMovementEvent(m_CurIntersectDesc, m_Directions);
            }
            else if (IsType(m_CurMoveType, MovementType.Split))
            {
                //Make sure that a split cannot be place on a straight through intersection,
                //since they are illegal. This is accomplished by checking whether the movement
                //turns left or right, or whether both the entry and exit headings are known.
                if (IsType(m_CurMoveType, MovementType.Left)
                    || IsType(m_CurMoveType, MovementType.Right)
                    || (m_CurMoveInfo.EntryHeading != -1.0f && m_CurMoveInfo.ExitHeading != -1.0f))
                {

                    m_CurIntersectDesc.TurnLeft = IsType(m_CurMoveType, MovementType.Left);
                    m_CurIntersectDesc.TurnRight = IsType(m_CurMoveType, MovementType.Right);
                    newevent = new SplitMovementEvent(m_CurIntersectDesc, m_Directions);
                    ((SplitMovementEvent)newevent).interDesc = m_CurIntersectDesc;
                }

            }
            /* create a ferry embark-disembark movement event. */
            else if (IsType(m_CurMoveType, MovementType.EmbarkFerry) ||
                    IsType(m_CurMoveType, MovementType.DisembarkFerry) ||
                    IsType(m_CurMoveType, MovementType.ChangeFerry))
            {
                if (IsType(m_CurMoveType, MovementType.EmbarkFerry))
                    m_CurIntersectDesc.Type = IntersectionType.int_EmbarkFerry;
                else if (IsType(m_CurMoveType, MovementType.DisembarkFerry))
                    m_CurIntersectDesc.Type = IntersectionType.int_DisembarkFerry;
                else
                    m_CurIntersectDesc.Type = IntersectionType.int_ChangeFerry;

                newevent = new FerryMovementEvent(m_CurIntersectDesc, m_Directions);

            }
            /* create a roundabout event. */
            else if (IsType(m_CurMoveType, MovementType.Roundabout))
            {
                newevent = new RoundAboutMovementEvent(m_CurIntersectDesc, m_CurIntersectDesc, m_Directions);
            }

            // Only movement events get a distance, heading and street and go into the list; notes
            // are handled separately below. Distances are in radians.
            if (newevent is MovementEvent)
            {
                newevent.distance = GetDistanceBetweenTwoMovements(m_CurIntersectDesc, m_CurMoveType, DistanceUnit.RADIANS);
                newevent.heading = m_CurMoveInfo.ExitHeading;
                // The target street comes from the outbound link here, not from the movement info,
                // and replaces any street set in the branches above.
                newevent.TargetStreet = m_CurIntersectDesc.outbound.Name;
                m_Directions.directs.Add(((MovementEvent)newevent).CreateMovement());

            }

            // A note is added after the movement of the same step, so at one intersection the
            // movement comes first. A note added through AddNote carries MovementType.None, so it
            // normally yields only the note.
            if (m_CurNoteType != null)
            {
                //If a note type was set, then create the correct type of driving note, and add it to the directions.
                DrivingNoteEvent drivingNoteEvent = null;
                switch (m_CurNoteType)
                {
                    case NoteType.StateChange:
                        drivingNoteEvent = new StateChangesNoteEvent(
                                m_CurIntersectDesc.loc, m_CurMoveInfo.Region, m_CurIntersectDesc, m_CurMoveInfo.Country, m_Directions);
                        break;

                    case NoteType.NameChange:
                        drivingNoteEvent = new NameChangeNoteEvent(m_CurIntersectDesc, m_Directions);
                        break;

                    case NoteType.FreewayEnds:
                        drivingNoteEvent = new FreewayEndsNoteEvent(m_CurIntersectDesc, m_Directions);
                        break;

                    case NoteType.TollwayBegins:
                        drivingNoteEvent = new TollwayBeginsNoteEvent(m_CurIntersectDesc, m_Directions);
                        break;

                    case NoteType.TollwayEnds:
                        drivingNoteEvent = new TollwayEndsNoteEvent(m_CurIntersectDesc, m_Directions);
                        break;
                }

                if (drivingNoteEvent != null)
                {
                    drivingNoteEvent.TargetStreet = m_CurMoveInfo.ExitStreet;
                    // MovementType.None is passed so the depart shortcut of zero distance does not
                    // apply to notes.
                    drivingNoteEvent.NoteDistance = GetDistanceBetweenTwoMovements(m_CurIntersectDesc, MovementType.None, DistanceUnit.RADIANS);
                    m_Directions.directs.Add(drivingNoteEvent.CreateNote(m_Directions));
                }
            }

            // The previous event is linked only when an event was made, so a skipped split does
            // not break the chain.
            if (newevent != null)
            {
                m_CurDrivingEvent = newevent;
                m_CurDrivingEvent.prev = m_PrevDrivingEvent;
            }
        }

        /// <summary>  This method starts the directions with the departure movement at
        /// startPointIndex, and sets the correct information regarding the current event.
        /// </summary>
        void SetCurEventInfo( int startPointIndex, MovementType oType, MovementInfo oInfo)
        {
            // The start has no earlier route, so its appearance has no inbound appearance.
            m_StartingAppearance = CreateIntersectionAppearance(Points[startPointIndex], null);
            DirectionLink wayPtLink = CreateWayPointLink(m_StartingAppearance, oInfo);
            m_Directions.AddLink(wayPtLink);
            // Two descriptions at the same start point: the first only leaves along the way-point
            // link and the second only arrives on it. The second becomes current, so the departure
            // is emitted by the next AddMovement or by GenerateDirections.
            IntersectionDescription firstInterDesc =  CreateInterDesc( null, m_StartingAppearance, null, wayPtLink );
            DepartEvent departEvent	=  new DepartEvent(firstInterDesc, m_Directions);
            IntersectionDescription secondInterDesc =  CreateInterDesc( firstInterDesc, m_StartingAppearance, wayPtLink, null );
            

            m_PrevIntersectDesc = firstInterDesc;
            m_CurIntersectDesc  = secondInterDesc;
            m_PrevDrivingEvent  = departEvent;
            m_CurMoveInfo		= oInfo;
            m_CurMoveType		= oType;
            // A depart never carries a note.
            m_CurNoteType       = null;
            m_FirstPointIndex   = startPointIndex;
            
        }

        /// <summary>  This method generates the directions that was created from the movements
        /// already added to the DirectionsFactory. The directions are based on
        /// the contigous hand appended movements added using the AddMovement().
        /// methods.
        /// 
        /// Note: Depart movements and arrival movements must be added to the directions using
        /// AddMovement() before generating the directions.
        /// </summary>
        public Directions GenerateDirections()
        {
            // Both are set once a depart has been added, so this fails when AddMovement was never
            // called with a depart.
            if (m_CurIntersectDesc == null || m_PrevIntersectDesc == null)
            {
                throw new DirectionsFactoryMovementsException("Departure and Arrival movements must be created using AddMovement() before GenerateDirections() can be called");
            }

            // The type checked is the one recorded by the last AddMovement or AddNote, so a note
            // added after the arrival also fails this check.
            if (!IsType(m_CurMoveType, MovementType.Arrive))
                throw new DirectionsFactoryMovementsException("The final movement added must be an Arrival");

            // The last movement added is still pending, because each movement is emitted only when
            // the next one is added; this emits it.
            CreateMovementEvent();
            return m_Directions;
        }
    }

}
