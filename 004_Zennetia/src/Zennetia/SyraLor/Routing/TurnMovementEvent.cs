/*
 * Event record for a turn at an intersection, from which a TurnMovement is built. Setting
 * InterDesc stores the description and copies the exit street name, the turn flags and the
 * end-of-street flag from it. IsUTurn and GetMovementType classify the movement angle. GetTurnNum
 * derives the turn's ordinal from the left or right counts. CreateMovement hands this event and
 * its description to the TurnMovement constructor.
 */
using System;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    using Zennetia.SyraLor.Routing;
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    class TurnMovementEvent : MovementEvent
    {
        #region Attributes		
        [Serialize]
        public int NumLefts;

        [Serialize]
        public int NumRights;

        [Serialize]
        public string PrevLeft;

        [Serialize]
        public string PrevRight;

        [Serialize]
        public bool TurnLeft;

        [Serialize]
        public bool TurnRight;

        [Serialize]
        bool m_EndOfStreet;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        IntersectionDescription idesc;
        /// <summary>
        /// Both flags default to true. TurnMovement uses a turn count only when the flag for the
        /// turn's own direction is true.
        /// </summary>
        public bool ConfidentAboutNumLefts = true;
        public bool ConfidentAboutNumRights = true;
        #endregion

        #region Constructors
        protected TurnMovementEvent()
        {
        }

        public TurnMovementEvent(IntersectionDescription intr, Directions directions)
            : base(intr, directions)
        {
        }
        #endregion

        #region Properties
        public IntersectionDescription InterDesc
        {
            get
            {
                return idesc;
            }
            set
            {
                // The copied bool flags are snapshots; a later change to the description object
                // does not update them.
                idesc = value;
                TargetStreet = idesc.ExitStreetName;

                TurnLeft = idesc.TurnLeft;
                TurnRight = idesc.TurnRight;
                m_EndOfStreet = idesc.EndOfStreet;
            }
        }

        public bool IsUTurn
        {
            get
            {
                if (idesc.Type == IntersectionType.int_UTurn)
                {
                    return true;
                }

                // Before any angle test, both the first and the last link must touch a real
                // intersection at either end.
                bool firstLinkAtIntersection = FirstLink.m_From.Inter.isRealIntersection || FirstLink.m_To.Inter.isRealIntersection;
                bool lastLinkAtIntersection = LastLink.m_From.Inter.isRealIntersection || LastLink.m_To.Inter.isRealIntersection;

                if (!firstLinkAtIntersection || !lastLinkAtIntersection)
                {
                    return false;
                }

                double deg = Math.Abs(idesc.MovementDegrees);

                // For example, an angle of -150 counts only when both links carry the MULTIDIGIT
                // flag, while anything beyond 170 in either direction counts on its own.
                return (deg > 170 || (idesc.inbound.Flags != null && idesc.outbound.Flags != null && idesc.outbound.Flags.MULTIDIGIT && idesc.inbound.Flags.MULTIDIGIT && deg > 135));
            }
        }
        #endregion

        #region Methods
        internal override MovementType GetMovementType()
        {
            MovementType tp = MovementType.Turn;

            // Unlike IsUTurn, this skips the link check, and its multidigit branch tests the
            // signed angle. So -150 qualifies, but 150 does not and falls through to Left or
            // Right.
            if (Math.Abs(idesc.MovementDegrees) > 170 || (idesc.inbound.Flags != null && idesc.outbound.Flags != null && idesc.outbound.Flags.MULTIDIGIT && idesc.inbound.Flags.MULTIDIGIT && idesc.MovementDegrees < -135))
            {
                tp |= MovementType.UTurn;
            }
            else if (TurnLeft)
            {
                tp |= MovementType.Left;
            }
            else if (TurnRight)
            {
                tp |= MovementType.Right;
            }

            return tp;
        }

        public int GetTurnNum()
        {
            if (TurnLeft)
            {
                // The count is offset by one, so NumLefts 2 gives 3; with neither flag set the
                // result is 0.
                return NumLefts + 1;
            }

            if (TurnRight)
            {
                return NumRights + 1;
            }

            return 0;
        }

        public bool EndOfStreet
        {
            get
            {
                return m_EndOfStreet;
            }

        }
        /// <summary>
        /// Creates a movement that corresponds to the current event
        /// </summary>
        /// <returns>The movement.</returns>
        public override Movement CreateMovement()
        {
            // InterDesc must be set first, because the constructor reads its fields; the new
            // movement is also kept in m_Direction.
            m_Direction = new TurnMovement(this, InterDesc);
            return m_Direction;
        }
        #endregion
    }
}
