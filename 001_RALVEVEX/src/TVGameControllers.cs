namespace RALVEVEX
{
	using System;

	/// <summary>
	/// Wrapper over the native controller list, with the same owning-pointer lifecycle as TVEngine
	/// and no finalizer.
	/// </summary>
	public class TVGameControllers : IDisposable
	{
		unsafe private CTVGameControllers *pGameControllers;		

		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary> 
		/// <param name="pCore">Core pointer</param>
		public unsafe void SetCorePointer(CTVGameControllers *pCore)
		{
			// Any list object already held is destroyed before the new pointer is stored.
			if (pGameControllers != null)
				Module1.DeleteGameControllers(pGameControllers, 1u);

			pGameControllers = pCore;
		}
		
		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary> 
		public unsafe CTVGameControllers *GetCorePointer()
		{
			return pGameControllers;
		}
		
		unsafe public int GetIndex() 
		{
			// Reads the index field directly from the native object, with no null check.
			return pGameControllers->iIndex;
		}

		unsafe public void SetIndex(int iIndex) 
		{
			pGameControllers->iIndex = iIndex;
		}

		/// <summary>
		/// Returns number of items in gameController list.
		/// </summary>
		unsafe public int Count()
		{
			return Module1.TVGameControllers_Count(pGameControllers);
		}

		/// <summary>
		/// Clear the gameController list.
		/// </summary>
		unsafe public void Clear()
		{
			Module1.TVGameControllers_Clear(pGameControllers);
		}

		/// <summary>
		/// Removes a specified controller from list.
		/// </summary> 
		/// <param name="pGC">TVGameController to remove.</param>
		unsafe public void Remove(TVGameController pGC)
		{
			// A null controller is forwarded as a null pointer.
			CTVGameController *myNew = null;
			if (pGC != null)
				myNew = pGC.GetCorePointer();
            // Removal goes by the controller's native pointer, so only a wrapper taken from this
            // list can match an entry.
            Module1.TVGameControllers_Remove(pGameControllers, myNew);
		}

		/// <summary>
		/// Remove specified controller by index from gameController.
		/// </summary> 
		/// <param name="iGameControllerIndex">Index of controller.</param>
		unsafe public void RemoveEx(int iGameControllerIndex)
		{
			Module1.TVGameControllers_RemoveEx(pGameControllers, iGameControllerIndex);
		}

		/// <summary>
		/// Get all the game controllers on the system.
		/// </summary>
		unsafe public void GetControllers()
		{
			Module1.TVGameControllers_GetControllers(pGameControllers);
		}

		/// <summary>
		/// Returns a object from the list.
		/// </summary> 
		/// <param name="iGameControllerIndex">Index of gameController.</param>
		unsafe public TVGameController Item(int iGameControllerIndex)
		{
			TVGameController res=null;
			// Returns null when the native side gives no controller for the index.
			CTVGameController *p1=Module1.TVGameControllers_Item(pGameControllers,iGameControllerIndex);
			if (p1==null)
				return null;
			// The returned wrapper borrows the pointer that the list holds, so disposing it leaves
			// the native controller in the list.
			res = new TVGameController();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}

		/// <summary>
		/// Returns a controller from the list.
		/// </summary> 
		/// <param name="iGameControllerIndex">Index of the gameController in the list.</param>
		unsafe public TVGameController GetController(int iGameControllerIndex)
		{
			TVGameController res=null;
			CTVGameController *p1=Module1.TVGameControllers_GetController(pGameControllers,iGameControllerIndex);
			if (p1==null)
				return null;
			res = new TVGameController();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}

		/// <summary>
		/// Returns a specified controller in the list by name.
		/// </summary> 
		/// <param name="sName">Name of the gameController.</param>
		unsafe public TVGameController GetControllerByName(String sName)
		{
		    sbyte *string2;
            TVGameController res = null;
            // The lookup name is freed right after the native call, before the result is wrapped.
            string2 = Module1.ConvertStringToChar(sName);
			CTVGameController *p1=Module1.TVGameControllers_GetControllerByName(pGameControllers,string2);
            Module1.delete(string2);
			if (p1==null)
				return null;
			res = new TVGameController();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}
	    
		/// <summary>
		/// Returns a specified controller in the list by product name.
		/// </summary> 
		/// <param name="sProductName">Product name of the gameController.</param>
		unsafe public TVGameController GetControllerByProductName(String sProductName)
		{
		    sbyte* string2;
            TVGameController res = null;
            string2 = Module1.ConvertStringToChar(sProductName);
			CTVGameController *p1=Module1.TVGameControllers_GetControllerByProductName(pGameControllers,string2);
            Module1.delete(string2);
			if (p1==null)
				return null;
			res = new TVGameController();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}

		/// <summary>
		/// Returns a specified controller in the list by instance name.
		/// </summary> 
		/// <param name="sInstanceName">Instance name of the gameController.</param>
		unsafe public TVGameController GetControllerByInstanceName(String sInstanceName)
		{
		    sbyte *string2;
            TVGameController res = null;
            string2 = Module1.ConvertStringToChar(sInstanceName);
			CTVGameController *p1=Module1.TVGameControllers_GetControllerByInstanceName(pGameControllers,string2);
            Module1.delete(string2);
			if (p1==null)
				return null;
			res = new TVGameController();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}
    private unsafe void ReleaseCorePointer()
		{ /* Dispose of unmanaged resources. */
			if(this.pGameControllers !=null)
				Module1.DeleteGameControllers(this.pGameControllers, 1u);
			this.pGameControllers=null;
    
		}

		protected virtual void Dispose(bool disposing)
		{ /* If disposing equals true, dispose all managed 
			 and unmanaged resources. */
			if(disposing){this.ReleaseCorePointer();}
		}
		/* Implement IDisposable. */
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
