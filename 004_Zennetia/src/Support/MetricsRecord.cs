/*
 * Holds a flat set of public numeric fields: five doubles plus several integer and unsigned
 * values, with no behavior of its own.
 */
namespace Support
{
    using System;
    internal class MetricsRecord
    {
        public double FirstDouble;
        public double SecondDouble;
        public double ThirdDouble;
        public int Counter;
        public double FourthDouble;
        public double FifthDouble;
        public uint Identifier;
        public int Index;
        public int Size;
        public int Mode;
        public int Total;
    }
}
