/*
 * Composite renderer that holds IMapRenderer children in an ArrayList and forwards render passes
 * and hit tests to them. Render visits children in list order and calls only those whose
 * RequiredRendermodes overlap the current mode. HitTest walks the list in reverse and returns the
 * first non-null handler. Visible gates both operations, and Add, Remove, HitTest and the mode
 * union lock on the list itself.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Zennetia.SyraLor
{
    /// <summary>
    ///     Maintains an ArrayList of IMapRenderers (and IMapMouseHandlers)...
    /// </summary>
    [Serializable]
    public class RendererList : ArrayList, IMapRenderer, IMapMouseHandler
    {
	    private RenderMode _rendererModes; 
	    private bool _visible = true;

        public RendererList()
        {} 

        public RendererList(params IMapRenderer [] renderers)
        {
            foreach(IMapRenderer iMapRenderer in renderers)
                Add(iMapRenderer);
            
        }

        #region IMapRenderer Members

	    public bool Visible
	    {
		    get
		    {
			    return _visible;
		    }
		    set
		    {
			    _visible = value;
		    }
	    }


	    /// <summary>
	    /// The bitwise AND skips children that did not ask for this pass, so a child with only
	    /// PreLabelling is never called during PostLabelling.
	    /// </summary>
	    public virtual void Render(Graphics graphics,RenderContext rc)
	    {
		    if(_visible)
		    {
			    foreach(IMapRenderer renderer in this)
				    if ((renderer.RequiredRendermodes & rc.Mode) != RenderMode.None)
					    renderer.Render(graphics, rc);
		    }
	    }

        public override int Add(object value)
        {
            // Only Add is overridden, so rejecting non-renderers here is what lets Render cast
            // every element to IMapRenderer.
            if (!(value is IMapRenderer))
                throw new ObjectDoesNotDeriveCorrectInterfaceException("Object must support IMapRenderer");
            lock (this)
                return base.Add(value);
        }
        
        public override void Remove(object value)
        {
            lock(this)
                base.Remove(value);
        }

		#endregion

		#region IMapMouseHandler Members

    		/// <summary>
    		/// Because children are rendered in list order, the last item is drawn on top. Testing
    		/// from the end therefore lets the topmost hit win. A hidden list returns null.
    		/// </summary>
    		public IMapMouseHandler HitTest(int x, int y, IMap aMap)
		{
			if(_visible)
				lock(this)
				{
					// loop through list of layers top down...
					for(int i=Count-1;i>=0;i--)
					{
						object r =this[i];
						if(r is IMapMouseHandler)
						{
							IMapMouseHandler h=((IMapMouseHandler)r).HitTest(x,y,aMap);
							if(h!=null)
								return h;
						}
					}
				}
			
			return null;
		}

		public MapMouseEventsHandler MapMouseEventsHandler
		{
			get
			{
				return null;
			}

		}

                #endregion

                public RenderMode RequiredRendermodes
                {
                    get
                    {
                        // The result is the OR of all children's modes, so an empty list yields
                        // RenderMode.None and its parent skips it.
                        _rendererModes = RenderMode.None;
                        lock (this)
                        {
                            foreach (IMapRenderer renderer in this)
                                _rendererModes |= renderer.RequiredRendermodes;
                            return _rendererModes;
                        }
                    }
                }
    }
}
