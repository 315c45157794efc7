/*
 * Data types for a freehand drawing: a point with double coordinates, an element that holds a
 * type, colour, size, points and labels, and a sketch that is a list of elements. The lists of
 * each new element start empty, never null.
 */
using System;
using System.Collections.Generic;


namespace LanraVia
{
    namespace Sketch
    {
        public class Point
        {
            public double X { get; set; }
            public double Y { get; set; }

            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }

            /// <summary>
            /// Float arguments are widened to double.
            /// </summary>
            public Point(float x, float y)
            {
                X = x;
                Y = y;
                    }
        }

        public class SketchElement
        {
            public eSketchType Type { get; set; }
            public int Color { get; set; }
            public float Size { get; set; }
            public List<Point> Points { get; set; }
           public    List< string> Labels { get; set; }

            public SketchElement()
            {
                Points = new List<Point>();
                Labels = new List<string>();
            }
        }

        public class Sketch : List<SketchElement>
        {
        }

    }
}
