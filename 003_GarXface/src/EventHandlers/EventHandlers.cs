using System.Runtime.InteropServices; 

namespace GarXface.EventHandlers
{
	/// <summary>
	/// Handler for Search: Exit
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe delegate bool InquireAbortHandler();


	/// <summary>
    /// Handler for Workout Transfer: Total
    /// </summary>
    public unsafe delegate void NotifyTotalHandler(int total);

	/// <summary>
    /// Handler for Workout Transfer: Current
    /// </summary>
    public unsafe delegate void NotifyCurrentHandler(int current);

	/// <summary>
    /// Handler for Workout Transfer: WAS_CANCELED
    /// </summary>
    public unsafe delegate void NotifyTransferCanceledHandler();

	/// <summary>
	/// Summary description for Workout Transfer: COMPLETED
	/// </summary>
    public unsafe delegate void NotifyTransferCompleteHandler();
}
