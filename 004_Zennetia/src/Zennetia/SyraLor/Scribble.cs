/*
 * Keeps an ordered list of latitude/longitude points and draws them as a connected polyline after
 * labelling, converting each point to screen coordinates through the map on every render rather
 * than storing pixel positions.
 */
using System.Collections;
using System.Drawing;

namespace Zennetia.SyraLor
{
	public class Scribble : IMapRenderer
	{
        ArrayList store;
        Pen scribblePen = new Pen(Color.Black);

		public Scribble()
		{
            store = new ArrayList();
		}

        public LatLon[] Points
        {
            get
            {
                // Returns a new array on each call, so changing it does not change the stored
                // points.
                return (LatLon[])store.ToArray(typeof(LatLon));
            }
        }

        public void AddPoint( LatLon l )
        {
            store.Add(l);
        }

        public void Clear()
        {
            store.Clear();
        }

        public System.Drawing.Pen RenderPen
        {
            get
            {
                return scribblePen;
            }
            set
            {
                scribblePen = value;
            }
        }
        #region IMapRenderer Members

        public RenderMode RequiredRendermodes
        {
            get
            {
                return RenderMode.PostLabelling;
            }
        }

        public void Render(Graphics graphics, RenderContext rc)
        {
            if ( rc.Mode == RenderMode.PostLabelling )
            {
                IMap map = rc.Map;
                Point[] points = new Point[store.Count];
                int i = 0;
                int x;
                int y;
                foreach( LatLon l in store )
                {
                    map.LatLontoXY(out x, out y, l);
                    points[i++] = new Point(x,y);
                }
                // A null pen skips drawing; otherwise each point is joined to the next, so three
                // points give two lines and zero or one point draws nothing.
                if ( RenderPen != null )
                {
                    for ( i = 0; i < points.Length - 1; i++ )
                    {
                        graphics.DrawLine(RenderPen, points[i], points[i+1]);
                    }
                }
            }
        }

        #endregion
    }
}
