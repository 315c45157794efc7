namespace Support
{
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Internal;

	/// <summary>
	/// This is used internally.
	/// </summary>
	internal class GbfsCompression
	{
		/// <summary>
		/// This is used internally.
		/// </summary>
		[Unobfuscated]
		internal static void GbfsDecompress(byte[] source, byte[] dest)
		{
			// Both buffers go to the native call unchanged; the caller sizes dest.
			NativeBindings.Decompress(source, dest);
		}
	}
}
