/*
 * Provides four-way Direction arithmetic for stepping across a grid: reversing a direction,
 * rotating it a quarter turn and moving a point one cell. Opposite and both rotations throw
 * ArgumentException for any value other than the four named directions.
 */
using System;

namespace Support {
using Point = System.Drawing.Point;
using Direction = Zennetia.SyraLor.Clustering.Direction;

internal class DirectionHelper {
internal static Direction Opposite( Direction direction )
    {
        switch( direction )
        {
            case Direction.Up: return Direction.Down;
            case Direction.Down: return Direction.Up;
            case Direction.Left: return Direction.Right;
            case Direction.Right: return Direction.Left;
            default: throw new ArgumentException( "Invalid direction" );
        }
    }

internal static Point MovePoint( Point point, Direction direction )
    {
        // Point is a struct, so the caller's point is left untouched; a direction outside the four
        // cases returns the point unmoved instead of throwing.
        Point result = new Point( point.X, point.Y );

        switch( direction )
        {
            // Up lowers Y, so Y grows downward as in screen coordinates; e.g. (5,5) moved Up gives
            // (5,4).
            case Direction.Up: result.Y -= 1; break;
            case Direction.Down: result.Y += 1; break;
            case Direction.Left: result.X -= 1; break;
            case Direction.Right: result.X += 1; break;
        }

        return result;
    }

internal static Direction RotateClockwise( Direction direction )
    {
        switch( direction )
        {
            // The clockwise cycle is Up, Right, Down, Left, so four calls return the input.
            case Direction.Up: return Direction.Right;
            case Direction.Right: return Direction.Down;
            case Direction.Down: return Direction.Left;
            case Direction.Left: return Direction.Up;
            default: throw new ArgumentException( "Invalid direction" );
        }
    }

internal static Direction RotateCounterClockwise( Direction direction )
    {
        switch( direction )
        {
            case Direction.Up: return Direction.Left;
            case Direction.Right: return Direction.Up;
            case Direction.Down: return Direction.Right;
            case Direction.Left: return Direction.Down;
            default: throw new ArgumentException( "Invalid direction" );
        }
    }
}
}
