/*
 * Base for a shape drawn on a ShapeLayer and kept in an R-tree index, holding its style, tag,
 * priority and bounding box and announcing changes through events. Subclasses supply the geometry,
 * drawing, area, hit test and editing state, and call ShapeChanged after altering geometry.
 * Selection lives on the owning layer rather than on the shape, so at most one shape per layer
 * reports IsSelected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.ShapeUI.State;

namespace Zennetia.SyraLor.ShapeUI
{
    public abstract class ShapeEntity : IRTreeItem
    {
        /// <summary>
        /// Every event here is raised with null EventArgs, so handlers must not read the argument.
        /// </summary>
        public event EventHandler<EventArgs> TagChanged;
        public event EventHandler<EventArgs> OutlineChanged;
        public event EventHandler<EventArgs> FillChanged;
        public event EventHandler<EventArgs> GeometryChanged;
        public event EventHandler<EventArgs> BoundingBoxChanged;
        public event EventHandler<EventArgs> IsSelectedChanged;
        public event EventHandler<EventArgs> IsHighlightedChanged;

        protected ShapeLayer m_layer;

        private object m_tag;
        public object Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                // TagChanged is raised on every assignment, even when the value is unchanged;
                // Outline and Fill behave the same way.
                m_tag = value;
                FireEvent( TagChanged, null );
            }
        }

        private Pen m_outline = Pens.Black;
        public Pen Outline
        {
            get
            {
                return m_outline;
            }
            set
            {
                m_outline = value;
                FireEvent( OutlineChanged, null );
            }
        }

        private Brush m_fill = Brushes.Gray;
        public Brush Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                m_fill = value;
                FireEvent( FillChanged, null );
            }
        }

        /// <summary>
        /// Always raises GeometryChanged. BoundingBoxChanged follows only when shapeChanged is true
        /// and oldBB is null or differs from the current BoundingBox, so subclasses must update
        /// BoundingBox before calling. For example, moving a shape to a new box raises both events,
        /// while an edit that keeps the same box raises only GeometryChanged.
        /// </summary>
        protected void ShapeChanged( RTreeRect oldBB, bool shapeChanged )
        {
            FireEvent( GeometryChanged, null );
			if( shapeChanged )
			{
			    if( oldBB == null || !this.BoundingBox.Equals( oldBB ) )
			    {
			        FireEvent( BoundingBoxChanged, null );
				}
		    }
		}

        /// <summary>
        /// The Priority and BoundingBox setters raise no events.
        /// </summary>
        private double m_priority;
        public double Priority
        {
            get
            {
                return m_priority;
            }
            set
            {
                m_priority = value;
            }
        }

        private RTreeRect m_boundingBox;
        public RTreeRect BoundingBox
        {
            get
            {
                return m_boundingBox;
            }
            set
            {
                m_boundingBox = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_layer.Selection == this;
            }
            // Assigning the current value does nothing. True makes this shape the layer's
            // selection, replacing any other shape, while false clears the layer's selection.
            // IsSelectedChanged is not raised here.
            set
            {
                if( IsSelected != value )
                {
                    if( value )
                    {
                        m_layer.Selection = this;
                    }
                    else
                    {
                        m_layer.Selection = null;
                    }
                }
            }
        }

        private bool m_isHighlighted;
        public bool IsHighlighted
        {
            get
            {
                return m_isHighlighted;
            }
            set
            {
                m_isHighlighted = value;
                FireEvent( IsHighlightedChanged, null );
            }
        }

        internal void RaiseIsSelectedChanged()
        {
            FireEvent( IsSelectedChanged, null );
        }

        /// <summary>
        /// The layer must be non-null, because IsSelected dereferences it.
        /// </summary>
        public ShapeEntity( ShapeLayer layer )
        {
            m_layer = layer;
        }

        public abstract bool ValidateShape();

        public abstract void Render( Graphics graphics, RenderContext rc );

        public abstract double GetArea();

        public abstract IState BeginEditing();

        public abstract bool HitTest( LatLon loc );

        /// <summary>
        /// Fires an event. Assumes the sender is 'this'.
        /// This method exists for a couple of reasons.
        /// 1) To simplify null checks
        /// 2) Because events have struct semantics and thus can't be refactored without it.
        /// </summary>
        protected void FireEvent<T>( EventHandler<T> eventDel, T e ) where T : EventArgs
        {
            if( eventDel != null )
            {
                eventDel( this, e );
            }
        }
    }
}
