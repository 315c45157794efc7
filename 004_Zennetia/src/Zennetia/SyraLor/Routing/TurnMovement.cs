/*
 * Turns a TurnMovementEvent and its IntersectionDescription into a serializable turn instruction.
 * The constructor copies the intersection details and picks a left, right or no turn direction. It
 * then either keeps a numbered turn count or replaces it with a value above MaxNumDeclaredTurns.
 * XmlDirectionId picks a text key from the stored flags in a fixed order of priority.
 */
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
	[SerializeAll(AllMembers = true)]
	[JSONSerializable]
	public class TurnMovement : Movement
	{
		#region Constants		
		/// <summary>
		/// When the count is not used, TurnNum is set to this value plus one, that is 6.
		/// </summary>
		const int MaxNumDeclaredTurns = 5;
		#endregion

		#region Attributes		
		/// <summary>
		/// Stored under the name given in SerializeAs rather than under the field's own name.
		/// </summary>
		[Serialize(SerializeAs = "m_InterseciontType")]
		IntersectionType m_IntersectionType;

		[Serialize]
		bool m_EndOfStreet;

		[Serialize]
		string m_EnterStreetName;

		[Serialize]
		IntersectionType m_lastType;

        [Serialize]
        bool isUTurn;

        /// <summary>
        /// Serialized only from the stated version onward, and marked optional.
        /// </summary>
        [Serialize(StartAtVersion = "4.8.0.0")]
        [OptionalMember]
        bool _movementTransitionsFromOnStreetToOffStreet;
        #endregion

        #region constructors
        internal TurnMovement(TurnMovementEvent ev, IntersectionDescription idesc)
            : base(ev)
        {
            m_lastType = idesc.last.Type;
            m_IntersectionType = idesc.Type;
            m_EnterStreetName = idesc.EnterStreetName;
            m_EndOfStreet = idesc.EndOfStreet;
            isUTurn = ev.IsUTurn;
            CurrentStreet = idesc.EnterStreetName;

		    // Left takes precedence when both turn flags are set.
		    if (ev.TurnLeft)
		    {
			    Direction = TurnDirection.Left;
		    }
		    else if (ev.TurnRight)
		    {
			    Direction = TurnDirection.Right;
		    }
		    else
		    {
			    Direction = TurnDirection.None;
		    }

            var movementIsNotBetweenOffStreetToOnStreet = ComplexIntersection.MovementIsNotBetweenOnStreetToOffStreet(idesc);
            var movementIsToOrFromOffStreet = idesc.inbound.OffStreet || idesc.outbound.OffStreet;

		    // The count is used only when the event is confident about the count for the turn's
		    // own direction. In addition, either the ComplexIntersection check must return false
		    // or neither the inbound nor the outbound link may be off street.
		    if ((ev.TurnLeft && ev.ConfidentAboutNumLefts) || (ev.TurnRight && ev.ConfidentAboutNumRights))
		    {
		        if (!movementIsNotBetweenOffStreetToOnStreet || !movementIsToOrFromOffStreet)
		        {
		            TurnNum = ev.GetTurnNum();
		            // A first turn closer than 170 yards becomes 0. For example, TurnLeft with
		            // NumLefts 0 gives 1, and at 100 yards it is reset to 0.
		            if ( TurnNum == 1 && MathUtil.DistToUnits(ev.distance, DistanceUnit.YARDS) < 170d )
		            {
		                TurnNum = 0;
		            }
		            PrevRight = ev.PrevRight;
		            PrevLeft = ev.PrevLeft;
		            // PrevRight is used when both neighbours are named, and PrevLeft only when
		            // PrevRight is null.
		            PrevStreet = ev.PrevRight ?? ev.PrevLeft;
		            // Jumps past the fallback assignment; both paths still set the off-street
		            // transition flag.
		            goto done;
		        }
		    }

		    TurnNum = MaxNumDeclaredTurns + 1;
        done:
            _movementTransitionsFromOnStreetToOffStreet = idesc.outbound.JustOffStreetAP;
		}

		/// <summary>
		/// Only used for serialization
		/// </summary>
		TurnMovement()
		{
		}
        #endregion
        
        #region properties
        [Serialize]
		public string CurrentStreet { get; private set; }

	    [Serialize]
		public TurnDirection Direction { get; private set; }

	    [Serialize]
		public int TurnNum { get; private set; }

	    [Serialize]
		public string PrevRight { get; private set; }

	    [Serialize]
		public string PrevLeft { get; private set; }

	    [Serialize]
		public string PrevStreet { get; private set; }

		IntersectionType LastType
		{
			get
			{
				return m_lastType;
			}
			set
			{
				m_lastType = value;
			}
		}

        protected internal override string XmlDirectionId
	    {
	        get
	        {
	            // Keys are checked in order: U-turn, then end of street at a T intersection, then
	            // the off-street transition, then the plain turn key.
	            if (isUTurn)
	            {
	                return "gb_make_uturn";
	            }

	            if (m_EndOfStreet && m_IntersectionType == IntersectionType.int_T)
	            {
	                // A null or blank m_EnterStreetName falls back to the unnamed street text.
	                if (m_EnterStreetName != null && !string.IsNullOrEmpty(m_EnterStreetName.Trim()))
	                {
	                    return "gb_turn_at_end_of_x";
	                }
	                return "gb_turn_at_end_of_street";
	            }

                if (_movementTransitionsFromOnStreetToOffStreet)
                {
                    // An off-street transition with no turn direction gives the continue key
                    // instead of the off-street turn key.
                    if (Direction == TurnDirection.None)
                    {
                        return "gb_continue_AP";
                    }

                    return "gb_turn_instruction_OffStreetAP";
                }
                
	            return "gb_turn_instruction";
	        }
	    }
        #endregion
    }
}
