using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	/// <summary>
	/// Holds the points of a route path and its cost profile.
	/// </summary>
	internal class RoutePath{
		Zennetia.SyraLor.LatLon[] list;
		CostProfile cost;
		/// <summary>
		/// Creates an empty path.
		/// </summary>
		public RoutePath()
		{
		}
		
		/// <summary>
		/// The points of the path.
		/// </summary>
		public Zennetia.SyraLor.LatLon[] Points{
			// This is null until it is set, because the constructor assigns nothing. Only this
			// assembly can set it.
			get{
				return this.list;
			}
			internal set{
				this.list = value;
			}
		}
		
		internal CostProfile Cost{
			get{
				return this.cost;
			}
			set{
				this.cost = value;
			}
		}
	}
}
