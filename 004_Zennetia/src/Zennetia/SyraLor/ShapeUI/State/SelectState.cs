/*
 * Tracks the shape under the mouse as Highlight, and on a left click hands the layer a fresh
 * SelectState whose Selection is that shape. Mouse moves query the layer's index at the cursor and
 * pick among the shapes that pass HitTest. Render draws the highlighted shape with a temporary
 * thick outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.SyraLor.ShapeUI.State
{
    public class SelectState : BaseState, ISelectState
    {
        public SelectState( ShapeLayer layer, ShapeEntity optSelection )
            : base( layer )
        {
            Selection = optSelection;
        }

        private ShapeEntity m_highlight;

        public ShapeEntity Highlight
        {
            get
            {
                return m_highlight;
            }
            // Clears the previous shape's flag before flagging the new one, so this state flags at
            // most one shape.
            set
            {
                if( m_highlight != null )
                {
                    m_highlight.IsHighlighted = false;
                }
                m_highlight = value;
                if( m_highlight != null )
                {
                    m_highlight.IsHighlighted = true;
                }
            }
        }

        private ShapeEntity m_selection;

        public ShapeEntity Selection
        {
            get
            {
                return m_selection;
            }
            protected set
            {
                m_selection = value;
            }
        }

        public override void Render( Graphics graphics, RenderContext rc )
        {
            Pen penFallback = null;
            // The saved pen is restored after RenderShapes, so the thick outline lasts only for
            // this pass; each swap raises OutlineChanged.
            if( Highlight != null )
            {
                // Render highlight
                penFallback = Highlight.Outline;
                Highlight.Outline = new Pen( Color.DarkMagenta, 7.0f );
                Highlight.Outline.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }

            RenderShapes( graphics, rc );

            if( Highlight != null )
            {
                // End render highlight
                Highlight.Outline = penFallback;
            }
        }

        public override bool OnMouseMove( object sender, MouseEventArgs e )
        {
            // Highlight shapes under the cursor
            var loc = Unproject( e.Location );
            // The point-sized index query only narrows the candidates, and HitTest does the exact
            // check.
            var shapes = m_layer.QueryShapes( new BoundingBox( loc ) ).FindAll( s => s.HitTest( loc ) );

            var oldHighlight = Highlight;

            if( shapes.Count == 0 )
            {
                Highlight = null;
            }
            else
            {
                // The smallest area wins, with higher Priority breaking ties. For example, areas 5
                // and 12 pick the area-5 shape, and two area-5 shapes with priorities 1 and 3 pick
                // priority 3.
                shapes.Sort( ( a, b ) =>
                {
                    int c = a.GetArea().CompareTo( b.GetArea() );
                    if( c != 0 )
                    {
                        return c;
                    }
                    return -a.Priority.CompareTo( b.Priority ); // negated to put priorities in descending order
                } );
                Highlight = shapes[ 0 ];
            }

            // Repaints only when the highlighted shape changed.
            if( oldHighlight != Highlight )
            {
                m_layer.Repaint();
            }

            return Highlight != null;
        }

        public override bool OnMouseClick( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Left && Highlight != null )
            {
                // Any other click returns false and keeps this state.
                m_layer.State = new SelectState( m_layer, Highlight );
                return true;
            }

            return false;
        }

        public override bool OnMouseLeave( object sender, EventArgs e )
        {
            Highlight = null;
            m_layer.Repaint();
            return true;
        }
    }
}
