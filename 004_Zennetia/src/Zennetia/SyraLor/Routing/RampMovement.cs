/*
 * Defines the freeway transitions used in directions: changing freeways, leaving a freeway and
 * joining one. Each public movement class is paired with an internal event class. The event holds
 * the intersection description, computes a MovementType flag set from its exit side and
 * TurnDirection, and its CreateMovement builds the matching movement, stores it in m_Direction and
 * returns it. The movement constructors copy the exit side and exit number out of the event, and
 * each movement reports a fixed XmlDirectionId.
 */
namespace Zennetia.SyraLor.Routing {
    using Support;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Internal;
    
    /// <summary>
    ///   Base class for all freeway/ramp movements.
    /// </summary>
    [JSONSerializable]
    [Unobfuscated]
    [SerializeAll(AllMembers = true)]
    public abstract class RampMovement : Movement {
        
        internal RampMovement(RampMovementEvent ev) : 
                base(ev) {
        }

        protected RampMovement() {
        }
    }
    
    /// <summary>
    ///   Base class for all intersection events describing transition onto and off of a freeway.
    /// </summary>
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    abstract class RampMovementEvent : MovementEvent {
        
        protected RampMovementEvent() {
        }
        
        public RampMovementEvent(IntersectionDescription intr, Directions directions) : 
                base(intr, directions) {
        }
        
        /// <summary>
        /// Derives Left, Right or None from the intersection description. When exactly one of
        /// TurnLeft or TurnRight is set, that flag decides. Otherwise a turn angle equal to the
        /// maximum left angle but not the maximum right one means Left, and the mirror case means
        /// Right. If both flags are set, or the angle equals both maxima or neither, the result is
        /// None.
        /// </summary>
        public MovementType TurnDirection {
            get {
                MovementType rep = MovementType.None;
                if ((inter.TurnLeft && !inter.TurnRight)) {
                    rep = MovementType.Left;
                }
                else if ((inter.TurnRight && !inter.TurnLeft)) {
                    rep = MovementType.Right;
                }
                else if ((inter.TurnAngle == inter.MaxLeftTurnAngle) 
                            && (inter.TurnAngle != inter.MaxRightTurnAngle)) {
                    rep = MovementType.Left;
                }
                else if ((inter.TurnAngle == inter.MaxRightTurnAngle) 
                            && (inter.TurnAngle != inter.MaxLeftTurnAngle)) {
                    rep = MovementType.Right;
                }
                return rep;
            }
        }
    }
    
    /// <summary>
    ///   A class representing taking a freeway exit onto another freeway.
    /// </summary>
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    public class FFRampMovement : RampMovement {
        
        internal FFRampMovement(FFRampMovementEvent ev) : 
                base(ev) {
            // Only a left exit yields a turn direction, and any other exit is reported as None;
            // ExitNumber takes the event's value, which starts as an empty string.
            if (ev.LeftExit) {
                this.Direction = Navigation.TurnDirection.Left;
            }
            else {
                this.Direction = Navigation.TurnDirection.None;
            }
            this.ExitNumber = ev.ExitNumber;
        }
        
        private FFRampMovement() {
        }
        
        [Serialize]
        public Navigation.TurnDirection Direction {
            get;
            private set;
        }
        
        [Serialize]
        public string ExitNumber {
            get;
            private set;
        }

        /// <summary>
        /// Both exit movements return this id; only SFRampMovement returns a different one.
        /// </summary>
        protected internal override string XmlDirectionId {
            get { return "gb_take_exit"; }
        }
    }

    /// <summary>
    ///   An intersection event representing taking a freeway exit onto another freeway.
    /// </summary>
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    [Unobfuscated]
    class FFRampMovementEvent : RampMovementEvent {
        
        [Serialize]
        public bool LeftExit;
        
        [Serialize]
        public string ExitNumber = "";
        
        public FFRampMovementEvent(IntersectionDescription intr, Directions directions) : 
                base(intr, directions) {
        }
        
        protected FFRampMovementEvent() {}
        
        /// <summary>
        /// The result always includes ChangeFreeways. A non-left exit also adds TurnOntoStreet and
        /// TurnDirection, e.g. with only TurnRight set the result is ChangeFreeways |
        /// TurnOntoStreet | Right, while a left exit adds only MovementType.None.
        /// </summary>
        internal override MovementType GetMovementType() {
            return MovementType.ChangeFreeways
                            | (this.LeftExit ? MovementType.None : (MovementType.TurnOntoStreet | this.TurnDirection));
        }

        /// <summary>
        /// The new movement is kept in m_Direction as well as returned, so a second call replaces
        /// the stored one.
        /// </summary>
        public override Movement CreateMovement() {
            m_Direction = new FFRampMovement(this);
            return m_Direction;
        }
    }
    
    /// <summary>
    ///   A directions item representing leaving a freeway.
    /// </summary>
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    public class FSRampMovement : RampMovement {
        
        internal FSRampMovement(FSRampMovementEvent ev) : 
                base(ev) {
            // Same rule as for changing freeways: Left only for a left exit, otherwise None.
            if (ev.LeftExit) {
                this.Direction = Navigation.TurnDirection.Left;
            }
            else {
                this.Direction = Navigation.TurnDirection.None;
            }
            this.ExitNumber = ev.ExitNumber;
        }
        
        private FSRampMovement() {
        }
        
        [Serialize]
        public Navigation.TurnDirection Direction {
            get;
            private set;
        }
        
        [Serialize]
        public string ExitNumber {
            get;
            private set;
        }

        protected internal override string XmlDirectionId {
            get { return "gb_take_exit"; }
        }
    }
    
    /// <summary>
    ///   An intersection event representing leaving a freeway.
    /// </summary>
    [Unobfuscated]
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    class FSRampMovementEvent : RampMovementEvent {
        
        [Serialize]
        public bool LeftExit;
        
        public IntersectionDescription interDesc;
        
        [Serialize]
        public string ExitNumber = "";
        
        public FSRampMovementEvent(IntersectionDescription intr, Directions directions) : 
                base(intr, directions) {
        }
        
        protected FSRampMovementEvent() {}
        
        /// <summary>
        /// Same pattern as the freeway-change flags, but based on LeaveFreeway.
        /// </summary>
        internal override MovementType GetMovementType() {
            return MovementType.LeaveFreeway
                            | (this.LeftExit ? MovementType.None : (MovementType.TurnOntoStreet | this.TurnDirection));
        }
 
        public override Movement CreateMovement() {
            m_Direction = new FSRampMovement(this);
            return m_Direction;
        }
    }
    
    /// <summary>
    ///   An instruction representing beginning to drive on an interstate/freeway.
    /// </summary>
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    public class SFRampMovement : RampMovement {
        
        internal SFRampMovement(SFRampMovementEvent ev) : 
                base(ev) {
        }
        
        private SFRampMovement() {
        }

        protected internal override string XmlDirectionId {
            get { return "gb_take_ramp"; }
        }
    }
    
    /// <summary>
    ///   An intersection event representing beginning to drive on an interstate/freeway.
    /// </summary>
    [Unobfuscated]
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    class SFRampMovementEvent : RampMovementEvent {
        
        protected SFRampMovementEvent() {}
        
        public SFRampMovementEvent(IntersectionDescription intr, Directions directions) : 
                base(intr, directions) {
        }
        
        internal override MovementType GetMovementType() {
            // Joining always combines JoinFreeway with TurnDirection; there is no exit side to
            // check.
            return MovementType.JoinFreeway | this.TurnDirection;
        }

        public override Movement CreateMovement() {
            m_Direction = new SFRampMovement(this);
            return m_Direction;
        }
    }
}
