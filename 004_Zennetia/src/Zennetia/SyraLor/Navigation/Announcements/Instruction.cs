using System;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    /// <summary>
    /// One spoken instruction, filled in by AnnouncementBuilderBase.BuildInstruction from a
    /// navigation event: its kind, the distance to say, a qualifier, and for a paired
    /// announcement the two instructions it joins. Its text is resolved from the announcement
    /// messages, whose phrases read these fields.
    /// </summary>
    [Unobfuscated]
    internal abstract class Instruction
    {
        [Unobfuscated]
        internal TurnType type = TurnType.None;

        /// <summary>Distance to say, in metres; null when none is said.</summary>
        [Unobfuscated]
        internal int? dist;

        [Unobfuscated]
        internal DirectionQualifier qualifier;

        [Unobfuscated]
        internal UnitSystem units;

        /// <summary>0 for a single instruction, 1 and 2 within a pair.</summary>
        [Unobfuscated]
        internal int InstructionNumber;

        [Unobfuscated]
        internal NavigationEvent Event;

        [Unobfuscated]
        internal Instruction FirstChild;

        [Unobfuscated]
        internal Instruction SecondChild;

        protected Instruction()
        {
        }

        protected Instruction(Instruction clone)
        {
            type = clone.type;
            dist = clone.dist;
            qualifier = clone.qualifier;
            units = clone.units;
            InstructionNumber = clone.InstructionNumber;
            Event = clone.Event;
            FirstChild = clone.FirstChild;
            SecondChild = clone.SecondChild;
        }

        /// <summary>The movement the instruction is about.</summary>
        [Unobfuscated]
        internal Routing.Movement Dir
        {
            get { return Event == null ? null : Event.Dir; }
        }

        /// <summary>The text of the instruction.</summary>
        internal abstract LazyString InstructionString { get; }

        public abstract Instruction Clone();
    }

    /// <summary>An instruction whose text comes from the announcement phrases of a messages bundle.</summary>
    [Unobfuscated]
    internal class XmlInstruction : Instruction
    {
        /// <summary>The phrase the text of one instruction is resolved from.</summary>
        internal const string InstructionPhrase = "gb_instruction";

        private readonly PhraseFormatter formatter;

        public XmlInstruction(PhraseFormatter formatter)
        {
            this.formatter = formatter;
        }

        public XmlInstruction(XmlInstruction clone)
            : base(clone)
        {
            formatter = clone.formatter;
        }

        /// <summary>The street the movement leads onto, as it is said.</summary>
        [Unobfuscated]
        internal virtual string PrimaryTargetStreet
        {
            get { return Dir == null ? null : Dir.Street; }
        }

        internal override LazyString InstructionString
        {
            get { return formatter(InstructionPhrase, this); }
        }

        public override Instruction Clone()
        {
            return new XmlInstruction(this);
        }
    }
}
