using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.ShapeUI.State;

namespace Zennetia.SyraLor.ShapeUI
{
    /// <summary>
    /// A map layer of editable shapes: it draws them through its current state (plain, selecting
    /// or editing), keeps the selected shape and finds the shapes of an area.
    /// </summary>
    public class ShapeLayer : IMapRenderer
    {
        private readonly List<ShapeEntity> shapes = new List<ShapeEntity>();
        private IState state;
        private ShapeEntity selection;

        public ShapeLayer(IMap map)
        {
            Map = map;
            state = new DefaultState(this);
        }

        /// <summary>The map the layer is drawn on.</summary>
        public IMap Map { get; set; }

        /// <summary>The shape that failed validation while being edited, drawn as such.</summary>
        public ShapeEntity InvalidShape { get; set; }

        public void Add(ShapeEntity shape)
        {
            shapes.Add(shape);
            Invalidate();
        }

        /// <summary>The state the mouse and drawing go through; the old state is ended, the new begun.</summary>
        public IState State
        {
            get { return state; }
            set
            {
                state.End();
                state = value;
                state.Begin();
                Invalidate();
            }
        }

        public ShapeEntity Selection
        {
            get { return selection; }
            set
            {
                selection = value;
                Invalidate();
            }
        }

        /// <summary>Selects the shape (null clears the selection) in the selection state.</summary>
        public void Select(ShapeEntity shape)
        {
            Selection = shape;
            State = new SelectState(this, shape);
        }

        /// <summary>The shapes whose bounds meet the map's view.</summary>
        public IEnumerable<ShapeEntity> QueryShapes(IMap map)
        {
            return QueryShapes(map.GetBoundingBox());
        }

        /// <summary>The shapes whose bounds meet the box.</summary>
        public List<ShapeEntity> QueryShapes(BoundingBox box)
        {
            var area = new RTreeRect(box);
            return shapes.FindAll(shape => shape.BoundingBox != null && shape.BoundingBox.Intersects(area));
        }

        /// <summary>Asks the map control showing the layer to draw again.</summary>
        public void Invalidate()
        {
            var control = Map as System.Windows.Forms.Control;
            if (control != null) control.Invalidate();
        }

        public void Repaint()
        {
            var control = Map as System.Windows.Forms.Control;
            if (control != null) control.Refresh();
        }

        public RenderMode RequiredRendermodes
        {
            get { return RenderMode.PostLabelling; }
        }

        public void Render(Graphics graphics, RenderContext rc)
        {
            state.Render(graphics, rc);
        }
    }
}
