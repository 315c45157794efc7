/*
 * Static helpers that forward angle conversions between degrees, radians and semicircles to native
 * WGS84 routines. No state is kept, and the internal constructor keeps code outside this assembly
 * from creating instances.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace GarXface
{
    namespace Math
    {
        public class WGS84
        {
            internal WGS84()
            {
            }

            public static double degreesToRadians(double degrees)
            {
                return GarXface4.Free.WGS84_degreesToRadians(degrees);
            }

            public static double radiansToDegrees(double radians)
            {
                return GarXface4.Free.WGS84_radiansToDegrees(radians);
            }

            /// <summary>
            /// Three overloads take degrees, minutes and seconds, degrees with decimal minutes, or
            /// decimal degrees, and each returns an int semicircle count computed on the native
            /// side.
            /// </summary>
            public static int degreesToSemicircles(int degrees, uint minutes, double seconds)
            {
                return GarXface4.Free.WGS84_degreesToSemicircles(degrees, minutes, seconds);
            }

            public static int degreesToSemicircles(int degrees, double minutes)
            {
                return GarXface4.Free.WGS84_degreesToSemicircles(degrees, minutes);
            }

            public static int degreesToSemicircles(double degrees)
            {
                return GarXface4.Free.WGS84_degreesToSemicircles(degrees);
            }

            public static double semicirclesToDegrees(int semiCircles)
            {
                return GarXface4.Free.WGS84_semicirclesToDegrees(semiCircles);
            }

            /// <summary>
            /// Hidden from editor completion and throws NotSupportedException, so comparing
            /// equality on this class fails at run time. The static overload below hides the
            /// inherited object.Equals(object, object) the same way.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Equals(object obj)
            {
                throw new System.NotSupportedException();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [return: MarshalAs(UnmanagedType.U1)]
            public static bool Equals(object objA, object objB)
            {
                throw new System.NotSupportedException();
            }
        }//class
    }//namespace
}//namespace
