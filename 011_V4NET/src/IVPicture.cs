/*
 * Declares a picture field: its stored picture type, a default quality, and reading or writing a
 * picture as an untyped object with optional type and quality.
 */
using System;

namespace V4NET
{
	/// <summary>
	/// Summary description for Picture.
	/// </summary>
	public unsafe interface IVPicture : IDisposable
	{
		EVPictType PictureType { get;}

		int DefQuality { get; set; }

		object ReadPicture();
		void WritePictureAs(object inPic);
		void WritePictureAs(object inPic, EVPictType inType);
		void WritePictureAs(object inPic, EVPictType inType, int inQuality);
	}
}
