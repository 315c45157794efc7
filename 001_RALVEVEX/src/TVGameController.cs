namespace RALVEVEX
{
	using System;

	/// <summary>
	/// Managed wrapper over one native game controller, with the same ownership rules as TVEngine:
	/// the core pointer is owned unless borrowed from the list, destroyed on replace or Dispose,
	/// and there is no finalizer.
	/// </summary>
	public class TVGameController : IDisposable
	{
		/// <summary>
		/// Null until SetCorePointer. All methods use it without a null check.
		/// </summary>
		unsafe private CTVGameController *pGameController;		

		/// <summary>
		/// Set by the list's getters: the controller stays the list's, and this wrapper never
		/// destroys it.
		/// </summary>
		internal bool bBorrowed;

		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary> 
		/// <param name="pCore">Core pointer</param>
		public unsafe void SetCorePointer(CTVGameController *pCore)
		{
			// The previous controller is destroyed before it is replaced. Passing in the same
			// pointer again would leave a freed pointer stored.
			if (pGameController != null && !bBorrowed)
				Module1.DeleteGameController(pGameController, 1u);

			bBorrowed = false;
			pGameController = pCore;
		}
		
		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary> 
		public unsafe CTVGameController *GetCorePointer()
		{
			return pGameController;
		}
		
		unsafe public int GetIndex() 
		{
			// Reads the index field directly from the native object, which faults if no core
			// pointer is set.
			return pGameController->iIndex;
		}

		unsafe public void SetIndex(int iIndex) 
		{
			pGameController->iIndex = iIndex;
		}

		/// <summary>
		/// Returns the type of the device.
		/// </summary>
		unsafe public int GetControllerType()
		{
			return Module1.TVGameController_GetControllerType(pGameController);
		}

		/// <summary>
		/// Returns the subtype of the device.
		/// </summary>
		unsafe public int GetControllerSubType()
		{
			return Module1.TVGameController_GetControllerSubType(pGameController);
		}

		/// <summary>
		/// Returns the number of buttons for this device.
		/// </summary>
		unsafe public int GetButtonCount()
		{
			return Module1.TVGameController_GetButtonCount(pGameController);
		}

		/// <summary>
		/// Polls the gamecontroller status.
		/// </summary>
		unsafe public void Poll()
		{
			Module1.TVGameController_Poll(pGameController);
		}

		/// <summary>
		/// Returns the product name of the device.
		/// </summary>
		unsafe public string GetProductName()
		{
			// The native string is copied into a managed string. The buffer is not freed here.
			return Module1.ConvertCharToString(Module1.TVGameController_GetProductName(pGameController));
		}

		/// <summary>
		/// Returns the instance name of the device.
		/// </summary>
		unsafe public string GetInstanceName()
		{
			return Module1.ConvertCharToString(Module1.TVGameController_GetInstanceName(pGameController));
		}

		/// <summary>
		/// Returns true if the device is connected.
		/// </summary>
		unsafe public bool IsConnected()
		{
			return Module1.TVGameController_IsConnected(pGameController);
		}

		/// <summary>
		/// Initializes this device.
		/// </summary>
		unsafe public bool Initialize()
		{
			return Module1.TVGameController_Initialize(pGameController);
		}

		/// <summary>
		/// Returns true if the device is in use.
		/// </summary>
		unsafe public bool InUse()
		{
			return Module1.TVGameController_InUse(pGameController);
		}

		/// <summary>
		/// Destroys this device.
		/// </summary>
		unsafe public void Destroy()
		{
			// This is separate from Dispose: it calls the native Destroy but keeps the pointer, so
			// Dispose still runs the native destructor afterwards.
			Module1.TVGameController_Destroy(pGameController);
		}

		/// <summary>
		/// Return the status of a selected button.
		/// </summary> 
		/// <param name="iButtonIndex">Index of the button.</param>
		unsafe public bool GetButtonState(int iButtonIndex)
		{
			return Module1.TVGameController_GetButtonState(pGameController, iButtonIndex);
		}

		/// <summary>
		/// Gets the count of available axis on the currently selected controller.
		/// </summary>
		unsafe public int GetAxisCount()
		{
			return Module1.TVGameController_GetAxisCount(pGameController);
		}

		/// <summary>
		/// Returns the instance GUID of the device.
		/// </summary>
		unsafe public string GetInstanceGUID()
		{
			return Module1.ConvertCharToString(Module1.TVGameController_GetInstanceGUID(pGameController));
		}

		/// <summary>
		/// Returns the product GUID of the device.
		/// </summary>
		unsafe public string GetProductGUID()
		{
			return Module1.ConvertCharToString(Module1.TVGameController_GetProductGUID(pGameController));
		}
    private unsafe void ReleaseCorePointer()
		{ /* Dispose of unmanaged resources. */
			// Nulling the pointer makes repeated Dispose calls safe no-ops.
			if(this.pGameController !=null && !this.bBorrowed)
				Module1.DeleteGameController(this.pGameController, 1u);
			this.pGameController=null;
    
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
