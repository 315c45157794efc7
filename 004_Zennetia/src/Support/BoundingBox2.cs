/*
 * Keeps an integer axis-aligned rectangle as a min and a max corner, and grows it to cover points
 * or other boxes. Start from EmptyBounds and call ExpandTo once per point to get the tightest box
 * around them.
 */
using System;

namespace Support {
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

internal class BoundingBox2 {
internal int minX;

internal int minY;

internal int maxX;

internal int maxY;

internal BoundingBox2( Point topLeft, Point bottomRight )
        : this( topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y )
    {
    }

/// <summary>
/// The max corner is topLeft plus size, so Width and Height give back size's Width and Height.
/// </summary>
internal BoundingBox2( Point topLeft, Size size )
        : this( topLeft.X, topLeft.Y, topLeft.X + size.Width, topLeft.Y + size.Height )
    {
    }

internal BoundingBox2()
        : this( 0, 0, 0, 0 )
    {
    }

internal BoundingBox2( int minX, int minY, int maxX, int maxY )
    {
        this.minX = minX;
        this.minY = minY;
        this.maxX = maxX;
        this.maxY = maxY;
    }

internal int Width
    { get { return maxX - minX; } }

internal int Height
    { get { return maxY - minY; } }

internal Point TopLeft
    { get { return new Point( minX, minY ); } }

internal Point BottomRight
    { get { return new Point( maxX, maxY ); } }

internal void ExpandTo( Point point )
    {
        // A point becomes a zero-size box, e.g. (3,4) gives min and max both (3,4), so the box
        // union below handles it.
        ExpandTo( new BoundingBox2( point, point ) );
    }

internal void ExpandTo( BoundingBox2 other )
    {
        minX = Math.Min( minX, other.minX );
        minY = Math.Min( minY, other.minY );
        maxX = Math.Max( maxX, other.maxX );
        maxY = Math.Max( maxY, other.maxY );
    }

/// <summary>
/// The min edges start at int.MaxValue and the max edges at int.MinValue, so the first ExpandTo
/// replaces every edge; the parameterless constructor's zero box would instead keep (0,0) inside.
/// </summary>
internal static BoundingBox2 EmptyBounds { get { return new BoundingBox2( int.MaxValue, int.MaxValue, int.MinValue, int.MinValue ); } }
}
}
