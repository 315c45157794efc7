namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Defines parameters (aka Hints) that can be passed to IImageStreaming.
	/// A list of formatters can be passed to StreamImage to indicate in what format they should be returned.
	/// For the C# client, this is the ImageFormatterKeys enum.
	/// </summary>
	public abstract class ImageStreamingParameters
	{
		/// <summary>
		/// IGeoStreamWriter Hint Key should contain an IEnumerable<ImageFormats> which lists the desired formats.
		/// </summary>
		public const string ImageFormatterKey = "ImageFormatter";
	}
}
