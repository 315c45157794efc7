using System;

namespace ExifLibrary {
	/// <summary>
	/// Represents a valid datatype for use in the Exif IFDs.
	/// </summary>
	public enum InterOpType : ushort {
		/// <summary>
		/// A byte.
		/// </summary>
		BYTE = 1,
		/// <summary>
		/// An array of text.
		/// </summary>
		ASCII = 2,
		/// <summary>
		/// An unsigned short.
		/// </summary>
		SHORT = 3,
		/// <summary>
		/// An unsigned int.
		/// </summary>
		LONG = 4,
		/// <summary>
		/// An unsigned rational.
		/// </summary>
		RATIONAL = 5,
		/// <summary>
		/// A sbyte.
		/// </summary>
		SBYTE = 6,
		/// <summary>
		/// A byte given some context.
		/// </summary>
		UNDEFINED = 7,
		/// <summary>
		/// A signed short.
		/// </summary>
		SSHORT = 8,
		/// <summary>
		/// A signed int.
		/// </summary>
		SLONG = 9,
		/// <summary>
		/// A signed rational.
		/// </summary>
		SRATIONAL = 10,
		/// <summary>
		/// A float.
		/// </summary>
		FLOAT = 11,
		/// <summary>
		/// A double.
		/// </summary>
		DOUBLE = 12
	};

	/// <summary>
	/// Represents the file format of an image.
	/// </summary>
	public enum ImageFileFormat : int {
		/// <summary>
		/// Unknown is 0, so default(ImageFileFormat) reads as Unknown.
		/// </summary>
		Unknown = 0,
		JPEG = 1,
		TIFF = 2,
		PNG = 3,
		GIF = 4
	}

	/// <summary>
	/// Represents an Exif tag as defined in TIFF 6.0 and Exif 2.2.
	/// </summary>
	public enum ExifTag:int {
		// TIFF 6.0 Baseline tags
		/// <summary>
		/// A general indication of the kind of data contained in this subfile.
		/// </summary>
		NewSubfileType                 = 100254,
		/// <summary>
		/// This tag is depricated. A general indication of the kind of data contained in this subfile.
		/// See the 00FE tag for new designs
		/// </summary>
		SubfileType                    = 100255,
		/// <summary>
		/// The number of columns in the image, i.e., the number of pixels per row.
		/// </summary>
		ImageWidth                     = 100256,
		/// <summary>
		/// The number of rows of pixels in the image.
		/// </summary>
		ImageLength                    = 100257,
		/// <summary>
		/// The number of bits per image component. In this standard each component of the image is 8 bits, so the value for this tag is 8.
		/// See also SamplesPerPixel. If a file has more than 4 image components, this value stores only the number of bits in the first 4 components.
		/// </summary>
		BitsPerSample                  = 100258,
		/// <summary>
		/// Compression scheme.
		/// </summary>
		Compression                    = 100259,
		/// <summary>
		/// The color space of the image data.
		/// </summary>
		PhotometricInterpretation      = 100262,
		/// <summary>
		/// For black and white TIFF files that represent shades of gray, the technique used to convert from gray to black and white pixels.
		/// </summary>
		Threshholding                  = 100263,
		/// <summary>
		/// The width of the dithering or halftoning matrix used to create a dithered or halftoned bilevel file.
		/// </summary>
		CellWidth                      = 100264,
		/// <summary>
		/// The length of the dithering or halftoning matrix used to create a dithered or halftoned bilevel file.
		/// </summary>
		CellLength                     = 100265,
		/// <summary>
		/// The logical order of bits within a byte.
		/// </summary>
		FillOrder                      = 100266,
		/// <summary>
		/// The name of the document from which this image was scanned.
		/// </summary>
		DocumentName                   = 100269,
		/// <summary>
		/// A string that describes the subject of the image. For example, a firm's annual report could contain a subject of "Annual Report."
		/// </summary>
		ImageDescription               = 100270,
		/// <summary>
		/// The scanner manufacturer.
		/// </summary>
		Make                           = 100271,
		/// <summary>
		/// The scanner model name or number.
		/// </summary>
		Model                          = 100272,
		/// <summary>
		/// The byte offset to each strip.
		/// </summary>
		StripOffsets                   = 100273,
		/// <summary>
		/// The orientation of the image with respect to the rows and columns.
		/// </summary>
		Orientation                    = 100274,
		/// <summary>
		/// The number of components per pixel.
		/// </summary>
		SamplesPerPixel                = 100277,
		/// <summary>
		/// The number of rows per strip.
		/// </summary>
		RowsPerStrip                   = 100278,
		/// <summary>
		/// The number of bytes in each strip (after any compression).
		/// </summary>
		StripByteCounts                = 100279,
		/// <summary>
		/// The minimum intensity value. A value of 0 represents the minimum intensity, or black.
		/// </summary>
		MinSampleValue                 = 100280,
		/// <summary>
		/// The maximum intensity value.
		/// </summary>
		MaxSampleValue                 = 100281,
		/// <summary>
		/// The intended horizontal scanner resolution.
		/// </summary>
		XResolution                    = 100282,
		/// <summary>
		/// The intended vertical scanner resolution.
		/// </summary>
		YResolution                    = 100283,
		/// <summary>
		/// The way the components of each pixel are stored.
		/// </summary>
		PlanarConfiguration            = 100284,
		/// <summary>
		/// The page name image is scanned from.
		/// </summary>
		PageName                       = 100285,
		/// <summary>
		/// The X offset in ResolutionUnits of the left side of the image, with respect to the left side of the page.
		/// </summary>
		XPosition                      = 100286,
		/// <summary>
		/// The Y offset in ResolutionUnits of the top of the image, with respect to the top of the page. 
		/// In the TIFF coordinate scheme, the positive Y direction is down, so that YPosition is always positive.
		/// </summary>
		YPosition                      = 100287,
		/// <summary>
		/// For each string of contiguous unused bytes in a TIFF file,
		/// the byte offset of the string.
		/// </summary>
		FreeOffsets                    = 100288,
		/// <summary>
		/// For each string of contiguous unused bytes in a TIFF file, the number
		/// of bytes in the string.
		/// </summary>
		FreeByteCounts                 = 100289,
		/// <summary>
		/// The precision of the information contained in the GrayResponseCurve.
		/// </summary>
		GrayResponseUnit               = 100290,
		/// <summary>
		/// For grayscale data, the optical density of each possible pixel value.
		/// </summary>
		GrayResponseCurve              = 100291,
		/// <summary>
		/// Options for Group 3 Fax compression.
		/// </summary>
		T4Options                      = 100292,
		/// <summary>
		/// Options for Group 4 Fax compression.
		/// </summary>
		T6Options                      = 100293,
		/// <summary>
		/// The unit of measurement for XResolution and YResolution.
		/// </summary>
		ResolutionUnit                 = 100296,
		/// <summary>
		/// The page number of the page from which this image was scanned.
		/// </summary>
		PageNumber                     = 100297,
		/// <summary>
		/// Describes a transfer function for the image in tabular style.
		/// </summary>
		TransferFunction               = 100301,
		/// <summary>
		/// Name and release number of the software package that created the image.
		/// </summary>
		Software                       = 100305,
		/// <summary>
		/// Date and time of image creation.
		/// </summary>
		DateTime                       = 100306,
		/// <summary>
		/// Person who created the image.
		/// </summary>
		Artist                         = 100315,
		/// <summary>
		/// The computer and/or operating system in use at the time of image creation.
		/// </summary>
		HostComputer                   = 100316,
		/// <summary>
		/// A mathematical operator that is applied to the image data
		/// before an encoding scheme is applied.
		/// </summary>
		Predictor                      = 100317,
		/// <summary>
		/// The chromaticity of the white point of the image.
		/// </summary>
		WhitePoint                     = 100318,
		/// <summary>
		/// The chromaticity of the three primary colors of the image.
		/// </summary>
		PrimaryChromaticities          = 100319,
		/// <summary>
		/// A color map for palette color images.
		/// </summary>
		ColorMap                       = 100320,
		/// <summary>
		/// Conveys to the halftone function the range of gray levels within a
		/// colorimetrically specified color space.
		/// </summary>
		HalftoneHints                  = 100321,
		/// <summary>
		/// The tile width in pixels.
		/// </summary>
		TileWidth                      = 100322,
		/// <summary>
		/// The tile length (height) in pixels.
		/// </summary>
		TileLength                     = 100323,
		/// <summary>
		/// The byte offset of each tile.
		/// </summary>
		TileOffsets                    = 100324,
		/// <summary>
		/// The byte count of each tile.
		/// </summary>
		TileByteCounts                 = 100325,
		/// <summary>
		/// The set of inks used in a separated (PhotometricInterpretation=5) image.
		/// </summary>
		InkSet                         = 100332,
		/// <summary>
		/// The name of each ink used in a separated (PhotometricInterpretation=5) image.
		/// </summary>
		InkNames                       = 100333,
		/// <summary>
		/// The number of inks.
		/// </summary>
		NumberOfInks                   = 100334,
		/// <summary>
		/// The component values that correspond to a 0% dot and 100% dot.
		/// </summary>
		DotRange                       = 100336,
		/// <summary>
		/// A description of the printing environment for which this separation is intended.
		/// </summary>
		TargetPrinter                  = 100337,
		/// <summary>
		/// The number of extra samples per pixel.
		/// </summary>
		ExtraSamples                   = 100338,
		/// <summary>
		/// Specifies how to interpret each data sample in a pixel.
		/// </summary>
		SampleFormat                   = 100339,
		/// <summary>
		/// This field specifies the minimum sample value.
		/// </summary>
		SMinSampleValue                = 100340,
		/// <summary>
		/// ThisField specifies the maximum sample value.
		/// </summary>
		SMaxSampleValue                = 100341,
		/// <summary>
		/// Expands the range of the TransferFunction.
		/// </summary>
		TransferRange                  = 100342,

		// JPEG Related tags
		/// <summary>
		/// This field indicates the process used to produce the compressed data. <br/>
		/// 1 = baseline sequential process. <br/>
		/// 14 = lossless process with Huffman coding.
		/// </summary>
		JPEGProc                       = 100512,
		/// <summary>
		/// Indicates whether or not the byte stream is JPEG compressed and,
		/// if it is, the offset from the start of the TIFF file to the beginning of the stream.
		/// </summary>
		JPEGInterchangeFormat          = 100513,
		/// <summary>
		/// Indicates the length in bytes of the interchange format stream.
		/// </summary>
		JPEGInterchangeFormatLength    = 100514,
		/// <summary>
		/// Indicates the interval between each restart marker.
		/// </summary>
		JPEGRestartInterval            = 100515,
		/// <summary>
		/// This field points to a list of lossless predictor-selection values.
		/// </summary>
		JPEGLosslessPredictors         = 100517,
		/// <summary>
		/// This field points to a list of point transform values.
		/// </summary>
		JPEGPointTransforms            = 100518,
		/// <summary>
		/// This field points to a list of offsets to the quantization tables.
		/// </summary>
		JPEGQTables                    = 100519,
		/// <summary>
		/// This field points to a list of offsets to the DC Huffman tables.
		/// </summary>
		JPEGDCTables                   = 100520,
		/// <summary>
		/// This field points to a list of offsets to the Huffman AC tables.
		/// </summary>
		JPEGACTables                   = 100521,

		// YCbCr related tags
		/// <summary>
		/// Matrix transform for transformation from RGB to YCbCr image data.
		/// </summary>
		YCbCrCoefficients              = 100529,
		/// <summary>
		/// Specifies the subsampling factors used for the chrominance components
		/// of a YCbCr image.
		/// </summary>
		YCbCrSubSampling               = 100530,
		/// <summary>
		/// Specifies the positioning of subsampled chrominance components
		/// relative to luminance samples.
		/// </summary>
		YCbCrPositioning               = 100531,
		/// <summary>
		/// Specifies a pair of headroom and footroom image data values
		/// (codes) for each pixel component.
		/// </summary>
		ReferenceBlackWhite            = 100532,

		/// <summary>
		/// Copyright notice.
		/// </summary>
		Copyright                      = 133432,
		/// <summary>
		/// Offset to Sub-IFD containing Exif related information.
		/// </summary>
		EXIFIFDPointer                 = 134665,
		/// <summary>
		/// Offset to Sub-IFD containing GPS related information.
		/// </summary>
		GPSIFDPointer                  = 134853,

		// Windows Tags Used by Windows Shell Properties
		/// <summary>
		/// Title (0x9c9b)
		/// </summary>
		WindowsTitle                   = 140091,
		/// <summary>
		/// Comments (0x9c9c)
		/// </summary>
		WindowsComment                 = 140092,
		/// <summary>
		/// Subject/Author (0x9c9d)
		/// </summary>
		WindowsAuthor                  = 140093,
		/// <summary>
		/// Subject/Tags (0x9c9e)
		/// </summary>
		WindowsKeywords                = 140094,
		/// <summary>
		/// Subject (0x9c9f)
		/// </summary>
		WindowsSubject                 = 140095,
		/// <summary>
		/// Subject/Rating (0x4746)
		/// </summary>
		Rating                         = 118246,
		/// <summary>
		/// Also Subject/Rating, but as a percent (0x4749)
		/// </summary>
		RatingPercent                  = 118249,

		/// <summary>
		/// Tag padding in Zeroth IFD
		/// </summary>
		ZerothIFDPadding               = 159932,

		// Exif IFD specific tags
		/// <summary>
		/// Version of Exif being used.
		/// </summary>
		ExifVersion                    = 236864,
		/// <summary>
		///  Version of the supported Flashpix format.
		/// </summary>
		FlashpixVersion                = 240960,
		/// <summary>
		/// The color space information tag is always recorded
		/// as the color space specifier.
		/// </summary>
		ColorSpace                     = 240961,
		/// <summary>
		/// Specifies the channels and specifies the compression methods.
		/// </summary>
		ComponentsConfiguration        = 237121,
		/// <summary>
		/// Gets the specific compression mode used for the image.
		/// </summary>
		CompressedBitsPerPixel         = 237122,
		/// <summary>
		/// Gets the pixel X dimension of main image.
		/// </summary>
		PixelXDimension                = 240962,
		/// <summary>
		/// Gets the pixel Y dimension of main image.
		/// </summary>
		PixelYDimension				   = 240963,
		/// <summary>
		/// Manufacturer specific information.
		/// </summary>
		MakerNote                      = 237500,
		/// <summary>
		/// User comments.
		/// </summary>
		UserComment                    = 237510,
		/// <summary>
		/// A tag used to record related sound file.
		/// </summary>
		RelatedSoundFile               = 240964,
		/// <summary>
		/// Date and time of the original image data generation. 
		/// </summary>
		DateTimeOriginal               = 236867,
		/// <summary>
		/// Gets the date and time when the image was stored as digital data.
		/// </summary>
		DateTimeDigitized              = 236868,
		/// <summary>
		/// This tag is used to record fractions of seconds for the DateTime tag.
		/// </summary>
		SubSecTime                     = 237520,
		/// <summary>
		/// This tag is used to record fractions of seconds for the DateTimeOriginal tag.
		/// </summary>
		SubSecTimeOriginal             = 237521,
		/// <summary>
		/// This tag is used to record fractions of seconds for the DateTimeDigitized tag.
		/// </summary>
		SubSecTimeDigitized            = 237522,
		/// <summary>
		/// Exposure time, given in seconds (sec).
		/// </summary>
		ExposureTime                   = 233434,
		/// <summary>
		/// The actual F-number (F-stop) of lens when the image was taken.
		/// </summary>
		FNumber                        = 233437,
		/// <summary>
		/// Exposure program that the camera used when image was taken.
		/// </summary>
		ExposureProgram                = 234850,
		/// <summary>
		/// Spectral sensitivity.
		/// </summary>
		SpectralSensitivity            = 234852,
		/// <summary>
		/// Indicates the ISO Speed and ISO Latitude of the camera or input device
		/// as specified in ISO 12232.
		/// </summary>
		ISOSpeedRatings                = 234855,
		/// <summary>
		/// Indicates the Opto-Electric Conversion Function (OECF) specified in
		/// ISO 14524.
		/// </summary>
		OECF                           = 234856,
		/// <summary>
		/// Shutter speed.
		/// </summary>
		ShutterSpeedValue              = 237377,
		/// <summary>
		/// The actual aperture value of lens when the image was taken.
		/// </summary>
		ApertureValue                  = 237378,
		/// <summary>
		/// Brightness value.
		/// </summary>
		BrightnessValue                = 237379,
		/// <summary>
		/// The value of exposure bias.
		/// </summary>
		ExposureBiasValue              = 237380,
		/// <summary>
		/// Gets the smallest F number of the lens.
		/// </summary>
		MaxApertureValue               = 237381,
		/// <summary>
		/// Gets the distance to the subject, given in meters.
		/// </summary>
		SubjectDistance                = 237382,
		/// <summary>
		/// Gets the metering mode.
		/// </summary>
		MeteringMode                   = 237383,
		/// <summary>
		/// Gets the kind of light source.
		/// </summary>
		LightSource                    = 237384,
		/// <summary>
		/// Gets the status of flash when the image was shot.
		/// </summary>
		Flash                          = 237385,
		/// <summary>
		/// Gets the actual focal length (mm) of the lens.
		/// </summary>
		FocalLength                    = 237386,
		/// <summary>
		/// Subject area/point
		/// </summary>
		SubjectArea                    = 237396,
		/// <summary>
		/// Flash energy.
		/// </summary>
		FlashEnergy                    = 241483,
		/// <summary>
		/// Sprcial Spatial Frequency Response.
		/// </summary>
		SpatialFrequencyResponse       = 241484,
		/// <summary>
		/// Number of pixels per FocalPlaneResolutionUnit in image width direction for main image.
		/// </summary>
		FocalPlaneXResolution          = 241486,
		/// <summary>
		/// Number of pixels per FocalPlaneResolutionUnit in image height direction for main image.
		/// </summary>
		FocalPlaneYResolution          = 241487,
		/// <summary>
		/// Gets the unit for measuring FocalPlaneXResolution and FocalPlaneYResolution.
		/// </summary>
		FocalPlaneResolutionUnit       = 241488,
		/// <summary>
		/// Gets the location of the main subject in the scene.
		/// </summary>
		SubjectLocation                = 241492,
		/// <summary>
		/// Gets the exposure index selected on the camera.
		/// </summary>
		ExposureIndex                  = 241493,
		/// <summary>
		/// Gets the image sensor type on the camera.
		/// </summary>
		SensingMethod                  = 241495,
		/// <summary>
		/// Gets the image source.
		/// </summary>
		FileSource                     = 241728,
		/// <summary>
		/// Gets the type of scene.
		/// </summary>
		SceneType                      = 241729,
		/// <summary>
		/// Gets the color filter array (CFA) geometric pattern of the image sensor
		/// when a one-chip color area sensor is used.
		/// </summary>
		CFAPattern                     = 241730,
		/// <summary>
		/// Gets the image custom rendered.
		/// </summary>
		CustomRendered                 = 241985,
		/// <summary>
		/// Gets the exposure mode (auto, manual, etc.) that the camera used when image was taken.
		/// </summary>
		ExposureMode                   = 241986,
		/// <summary>
		/// Gets the white balance (auto, manaul) mode that the camera used.
		/// </summary>
		WhiteBalance                   = 241987,
		/// <summary>
		/// Gets the digital zoom ratio when the image was shot.
		/// </summary>
		DigitalZoomRatio               = 241988,
		/// <summary>
		/// Gets the equivalent focal length assuming a 35mm film camera (mm).
		/// </summary>
		FocalLengthIn35mmFilm          = 241989,
		/// <summary>
		/// Gets the type of scene that was shot.
		/// </summary>
		SceneCaptureType               = 241990,
		/// <summary>
		/// Gets the digital gain control (degree of overall image gain adjustment).
		/// </summary>
		GainControl                    = 241991,
		/// <summary>
		/// Gets the direction of contrast processing applied when the image was recorded.
		/// </summary>
		Contrast                       = 241992,
		/// <summary>
		/// Gets the direction of saturation processing applied when the image was recorded.
		/// </summary>
		Saturation                     = 241993,
		/// <summary>
		/// Gets the direction of sharpness processing applied when the image was recorded.
		/// </summary>
		Sharpness                      = 241994,
		/// <summary>
		/// Gets device settings description.
		/// </summary>
		DeviceSettingDescription       = 241995,
		/// <summary>
		/// Gets the distance to the subject.
		/// </summary>
		SubjectDistanceRange           = 241996,
		/// <summary>
		/// Gets the unique image ID.
		/// </summary>
		ImageUniqueID                  = 242016,
		/// <summary>
		/// Camera owner name.
		/// </summary>	
		CameraOwnerName                = 242032,
		/// <summary>
		/// Serial number of the camera body.
		/// </summary> 
		BodySerialNumber               = 242033,
		/// <summary>
		/// Lens specifications.
		/// </summary>
		LensSpecification              = 242034,
		/// <summary>
		/// Lens make. 
		/// </summary>
		LensMake                       = 242035,
		/// <summary>
		/// Lens model.
		/// </summary>
		LensModel                      = 242036,
		/// <summary>
		/// Lens serial number
		/// </summary>
		LensSerialNumber               = 242037,
		/// <summary>
		/// Offset to Interoperability IFD.
		/// </summary>
		InteroperabilityIFDPointer     = 240965,

		/// <summary>
		/// Tag padding in EXIF IFD.
		/// </summary>
		ExifIFDPadding                 = 259932,
		/// <summary>
		/// Offset schema.
		/// </summary>
		OffsetSchema                   = 259933,

		// GPS Tags
		/// <summary>
		/// GPS tag version.
		/// </summary>
		GPSVersionID                   = 300000,
		/// <summary>
		/// North or South latitude.
		/// </summary>
		GPSLatitudeRef                 = 300001,
		/// <summary>
		/// Gets the latitude.
		/// </summary>
		GPSLatitude                    = 300002,
		/// <summary>
		/// East or West longitude.
		/// </summary>
		GPSLongitudeRef                = 300003,
		/// <summary>
		/// Gets the longitude.
		/// </summary>
		GPSLongitude                   = 300004,
		/// <summary>
		/// Altitude reference (below or above sea level).
		/// </summary>
		GPSAltitudeRef                 = 300005,
		/// <summary>
		/// Gets the altitude based on the reference in GPSAltitudeRef.
		/// </summary>
		GPSAltitude                    = 300006,
		/// <summary>
		/// Gets the GPS time stamp.
		/// </summary>
		GPSTimeStamp                   = 300007,
		/// <summary>
		/// Gets the GPS satellites used for measurements.
		/// </summary>
		GPSSatellites                  = 300008,
		/// <summary>
		/// Gets the status of the GPS receiver when the image was recorded.
		/// </summary>
		GPSStatus                      = 300009,
		/// <summary>
		/// Gets the GPS measurement mode.
		/// </summary>
		GPSMeasureMode                 = 300010,
		/// <summary>
		/// Gets the GPS DOP (data degree of precision).
		/// </summary>
		GPSDOP                         = 300011,
		/// <summary>
		/// Gets the unit used to express the GPS receiver speed of movement.
		/// </summary>
		GPSSpeedRef                    = 300012,
		/// <summary>
		/// Gets the speed of GPS receiver movement.
		/// </summary>
		GPSSpeed                       = 300013,
		/// <summary>
		/// Gets the reference for giving the direction of GPS receiver movement.
		/// </summary>
		GPSTrackRef                    = 300014,
		/// <summary>
		/// Gets the direction of GPS receiver movement.
		/// </summary>
		GPSTrack                       = 300015,
		/// <summary>
		/// Gets the reference for giving the direction of the image when it is captured.
		/// </summary>
		GPSImgDirectionRef             = 300016,
		/// <summary>
		/// Gets the direction of the image when it was captured.
		/// </summary>
		GPSImgDirection                = 300017,
		/// <summary>
		/// Gets the geodetic survey data used by the GPS receiver.
		/// </summary>
		GPSMapDatum                    = 300018,
		/// <summary>
		/// North or South latitude of the destination point.
		/// </summary>
		GPSDestLatitudeRef             = 300019,
		/// <summary>
		/// Gets the latitude of the destination point.
		/// </summary>
		GPSDestLatitude                = 300020,
		/// <summary>
		/// East or West longitude of the destination point.
		/// </summary>
		GPSDestLongitudeRef            = 300021,
		/// <summary>
		/// Gets the longitude of the destination point.
		/// </summary>
		GPSDestLongitude               = 300022,
		/// <summary>
		/// Gets the reference used for giving the bearing to the destination point.
		/// </summary>
		GPSDestBearingRef              = 300023,
		/// <summary>
		/// Gets the bearing to the destination point.
		/// </summary>
		GPSDestBearing                 = 300024,
		/// <summary>
		/// Gets the reference unit used for giving the distance to the destination point.
		/// </summary>
		GPSDestDistanceRef             = 300025,
		/// <summary>
		/// Gets the distance to the destination point.
		/// </summary>
		GPSDestDistance                = 300026,
		/// <summary>
		/// Gets the name of the method used for location finding. 
		/// </summary>
		GPSProcessingMethod            = 300027,
		/// <summary>
		/// Gets the name of the GPS area.
		/// </summary>
		GPSAreaInformation             = 300028,
		/// <summary>
		/// Gets the reference unit used for giving the satellite's UTC (Universal Time Coordinate).
		/// </summary>
		GPSDateStamp                   = 300029,
		/// <summary>
		/// Gets whether differential correction is applied to the GPS receiver.
		/// </summary>
		GPSDifferential                = 300030,
		/// <summary>
		/// Interoperability index.
		/// </summary>
		InteroperabilityIndex          = 400001,
		/// <summary>
		/// Interoperability version.
		/// </summary>
		InteroperabilityVersion        = 400002,

		/// <summary>
		/// Width of the related image.
		/// </summary>
		RelatedImageWidth              = 404097,
		/// <summary>
		/// Height of the related image.
		/// </summary>
		RelatedImageHeight             = 404098,

		// Thumbnail tags in EXIF

		/// <summary>
		/// Thumb: Pixels per row
		/// </summary>
		ThumbnailImageWidth            = 500256,
		/// <summary>
		/// Thumb: Rows per image
		/// </summary>
		ThumbnailImageLength           = 500257,
		/// <summary>
		/// Thumb: Bits per component
		/// </summary>
		ThumbnailBitsPerSample         = 500258,
		/// <summary>
		/// Thumb: Compression Scheme
		/// </summary>
		ThumbnailCompression           = 500259,
		/// <summary>
		/// Thumb: Pixel composition
		/// </summary>
		ThumbnailPhotometricInterpretation = 500262,
		/// <summary>
		/// Thumb: Orientation of image
		/// </summary>
		ThumbnailOrientation           = 500274,
		/// <summary>
		/// Thumb: Number of components
		/// </summary>
		ThumbnailSamplesPerPixel       = 500277,
		/// <summary>
		/// Thumb: Image data arrangement
		/// </summary>
		ThumbnailPlanarConfiguration   = 500284,
		/// <summary>
		/// Thumb: Subsampling ratio of Y to C
		/// </summary>
		ThumbnailYCbCrSubSampling      = 500530,
		/// <summary>
		/// Thumb: Y and C positioning
		/// </summary>
		ThumbnailYCbCrPositioning      = 500531,
		/// <summary>
		/// Thumb: Image resolution in width direction
		/// </summary>
		ThumbnailXResolution           = 500282,
		/// <summary>
		/// Thumb: Image resolution in height direction
		/// </summary>
		ThumbnailYResolution           = 500283,
		/// <summary>
		/// Thumb: Unit of X and Y resolution
		/// </summary>
		ThumbnailResolutionUnit        = 500296,
		/// <summary>
		/// Thumb: Image data location
		/// </summary>
		ThumbnailStripOffsets          = 500273,
		/// <summary>
		/// Thumb: Number of rows per strip
		/// </summary>
		ThumbnailRowsPerStrip          = 500278,
		/// <summary>
		/// Thumb: Bytes per compressed strip
		/// </summary>
		ThumbnailStripByteCounts       = 500279,
		/// <summary>
		/// Thumb: Offset to JPEG SOI
		/// </summary>
		ThumbnailJPEGInterchangeFormat = 500513,
		/// <summary>
		/// Thumb: Bytes of JPEG data
		/// </summary>
		ThumbnailJPEGInterchangeFormatLength = 500514,
		/// <summary>
		/// Thumb: Transfer function
		/// </summary>
		ThumbnailTransferFunction      = 500301,
		/// <summary>
		/// Thumb: White point chromaticity
		/// </summary>
		ThumbnailWhitePoint            = 500318,
		/// <summary>
		/// Thumb: Chromaticities of primaries
		/// </summary>
		ThumbnailPrimaryChromaticities = 500319,
		/// <summary>
		/// Thumb: Color space transform
		/// </summary>
		ThumbnailYCbCrCoefficients     = 500529,
		/// <summary>
		/// Thumb: Pair of black and white
		/// </summary>
		ThumbnailReferenceBlackWhite   = 500532,
		/// <summary>
		/// Thumb: File change date and time
		/// </summary>
		ThumbnailDateTime              = 500306,
		/// <summary>
		/// Thumb: Planar Image Description
		/// </summary>
		ThumbnailImageDescription      = 500270,
		/// <summary>
		/// Thumb: Image input equipment manufacturer
		/// </summary>
		ThumbnailMake                  = 500271,
		/// <summary>
		/// Thumb: Image input equipment model
		/// </summary>
		ThumbnailModel                 = 500272,
		/// <summary>
		/// Thumb: Software used
		/// </summary>
		ThumbnailSoftware              = 500305,
		/// <summary>
		/// Thumb: Person who created the image
		/// </summary>
		ThumbnailArtist                = 500315,
		/// <summary>
		/// Thumb: Copyright holder
		/// </summary>
		ThumbnailCopyright             = 533432,

		// JFIF Specific Tags

		/// <summary>
		/// JFIF version number.
		/// </summary>
		JFIFVersion                    = 700001,
		/// <summary>
		/// Units for X and Y densities.
		/// </summary>
		JFIFUnits                      = 700101,
		/// <summary>
		/// Horizontal pixel density.
		/// </summary>
		XDensity                       = 700102,
		/// <summary>
		/// Vertical pixel density.
		/// </summary>
		YDensity                       = 700103,
		/// <summary>
		/// Thumbnail horizontal pixel count.
		/// </summary>
		JFIFXThumbnail                 = 700201,
		/// <summary>
		/// Thumbnail vertical pixel count.
		/// </summary>
		JFIFYThumbnail                 = 700202,
		/// <summary>
		/// Thumbnail image data.
		/// </summary>
		JFIFThumbnail                  = 700203,

		// APP1 JFXX Specific Tags
	 
		/// <summary>
		/// JFXX extension code.
		/// </summary>
		JFXXExtensionCode              = 800001,
		/// <summary>
		/// Thumbnail horizontal pixel count.
		/// </summary>
		JFXXXThumbnail                 = 800101,
		/// <summary>
		/// Thumbnail vertical pixel count.
		/// </summary>
		JFXXYThumbnail                 = 800102,
		/// <summary>
		/// Thumbnail color palette data.
		/// </summary>
		JFXXPalette                    = 800201,
		/// <summary>
		/// Thumbnail image data.
		/// </summary>
		JFXXThumbnail                  = 800202,

		// PNG specific tags

		/// <summary>
		/// Title of the image.
		/// </summary>
		PNGTitle                       = 900000,
		/// <summary>
		/// Author of the image.
		/// </summary>
		PNGAuthor                      = 900001,
		/// <summary>
		/// Description of the image.
		/// </summary>
		PNGDescription                 = 900002,
		/// <summary>
		/// Copyright notice for the image.
		/// </summary>
		PNGCopyright                   = 900003,
		/// <summary>
		/// Timestamp at which the image was created.
		/// </summary>	
		PNGCreationTime                = 900004,
		/// <summary>
		/// Software used to create the image.
		/// </summary>
		PNGSoftware                    = 900005,
		/// <summary>
		/// Legal disclaimers about the image.
		/// </summary>
		PNGDisclaimer                  = 900006,
		/// <summary>
		/// Warning of nature of content.
		/// </summary>
		PNGWarning                     = 900007,
		/// <summary>
		/// Device used to create the image.
		/// </summary>
		PNGSource                      = 900008,
		/// <summary>
		/// Miscellaneous comment.
		/// </summary>
		PNGComment                     = 900009,
		/// <summary>
		/// Uncompressed Latin-1 encoded key/value text metadata.
		/// </summary>
		PNGText                        = 900100,
		/// <summary>
		/// Time stamp of last modification time.
		/// </summary>
		PNGTimeStamp                   = 900200,

		// GIF specific tags

		/// <summary>
		/// Comment extension.
		/// </summary>
		GIFComment                     = 1000000,
	}

	/// <summary>
	/// Represents the sub-IFDs that exist in an Exif-compliant file.
	/// </summary>
	public enum IFD:int {
		/// <summary>
		/// The 0th IFD stores the actual image data. This is the default IFD.
		/// </summary>
		Zeroth = 100000,
		/// <summary>
		/// The Exif IFD contains some advanced or auxillary Exif tags.
		/// </summary>
		EXIF = 200000,
		/// <summary>
		/// The GPS IFD contains GPS tags.
		/// </summary>
		GPS = 300000,
		/// <summary>
		/// The Interop IFD contains Interoperability tags.
		/// </summary>
		Interop = 400000,
		/// <summary>
		/// The 1st IFD contains a thumbnail for the 0th IFD image data.
		/// </summary>
		First = 500000,
		/// <summary>
		/// The MakerNote IFD contains a MakerNote tag.
		/// </summary>
		MakerNote = 600000,
		/// <summary>
		/// The JFIF IFD contains a JFIF file application header (APP0 JFIF).
		/// </summary>
		JFIF = 700000,
		/// <summary>
		/// The JFXX IFD contains a JFIF extension file application header (APP0 JFXX).
		/// </summary>
		JFXX = 800000,
		/// <summary>
		/// The PNG IFD contains PNG specific tags.
		/// </summary>
		PNG = 900000,
		/// <summary>
		/// The GIF IFD contains GIF specific tags.
		/// </summary>
		GIF = 1000000,
		/// <summary>
		/// Unknown IFD.
		/// </summary>
		Unknown = 0
	}

	/// <summary>
	/// Represents an ExposureProgram value.
	/// </summary>
	public enum ExposureProgram : ushort {
		/// <summary>
		/// The underlying type is ushort, matching the Exif SHORT type. Values 0 to 8 are
		/// contiguous, and NotDefined, being 0, is also the default.
		/// </summary>
		NotDefined = 0,
		Manual = 1,
		Normal = 2,
		AperturePriority = 3,
		ShutterPriority = 4,
		Creative = 5,
		Action = 6,
		Portrait = 7,
		Landscape = 8
	}

	/// <summary>
	/// Represents a possible Orientation tag for the 0th IFD. This is hijacked from TIFF but used name is to be Exif standard.
	/// </summary>
	public enum Orientation : ushort {
		/// <summary>
		/// There is no 0 member, so default(Orientation) has no name and is not Normal; a 0 should
		/// be treated as missing. Values 1 to 4 keep width and height. Values 5 to 8 swap them when
		/// displayed, so a stored 4000 x 3000 image with RotatedLeft shows as 3000 x 4000.
		/// </summary>
		Normal = 1,
		Flipped = 2,
		Rotated180 = 3,
		FlippedAndRotated180 = 4,
		FlippedAndRotatedLeft = 5,
		RotatedLeft = 6,
		FlippedAndRotatedRight = 7,
		RotatedRight = 8
	}

	/// <summary>
	/// Represents the color space of the image data.
	/// </summary>
	public enum PhotometricInterpretation : ushort {
		/// <summary>
		/// For bilevel and grayscale images: 0 is imaged as white. If this value is specified for PhotometricInterpretation, pixel value 0 is imaged as white.
		/// </summary>
		WhiteIsZero = 0,
		/// <summary>
		/// For bilevel and grayscale images: 0 is imaged as black. If this value is specified for PhotometricInterpretation, pixel value 0 is imaged as black.
		/// </summary>
		BlackIsZero = 1,
		/// <summary>
		/// RGB color model.
		/// </summary>
		RGB = 2,
		/// <summary>
		/// Color map indexed.
		/// </summary>
		RGBPalette = 3,
		/// <summary>
		/// Transparency mask.
		/// </summary>
		TransparencyMask = 4,
		/// <summary>
		/// CMYK color space.
		/// </summary>
		Seperated = 5, // CMYK
		/// <summary>
		/// YCbCr color space.
		/// </summary>
		YCbCr = 6,
		/// <summary>
		/// 1976 CIE L*a*b*.
		/// </summary>
		CIELab = 8, // 1976 CIE L*a*b*
		/// <summary>
		/// ICC L*a*b*.
		/// </summary>
		ICCLab = 9, // ICC L*a*b*
		/// <summary>
		/// ITU L*a*b*.
		/// </summary>
		ITULab = 10, // ITU L*a*b*
		/// <summary>
		/// Color filter array.
		/// </summary>
		CFA = 32803,
		/// <summary>
		/// Linear Raw.
		/// </summary>
		LinearRaw = 34892,
		/// <summary>
		/// Pixar LogL.
		/// </summary>
		Pixar_LOGL = 32844,
		/// <summary>
		/// Pixar LogLUV.
		/// </summary>
		PixarLOGLUV = 32845,
	}

	/// <summary>
	/// Represents how the components of each pixel are stored.
	/// </summary>
	public enum PlanarConfiguration : ushort {
		/// <summary>
		/// The component values for each pixel are stored contiguously.
		/// </summary>
		ChunkyFormat = 1,
		/// <summary>
		/// The components are stored in separate component planes.
		/// </summary>
		PlanarFormat = 2
	}

	/// <summary>
	/// Resolution unit to use for both X and Y resolution.
	/// </summary>
	public enum ResolutionUnit : ushort {
		/// <summary>
		/// Inch as resolution unit.
		/// </summary>
		Inches = 2,
		/// <summary>
		/// Centimeter as resolution unit.
		/// </summary>
		Centimeters = 3
	}

	/// <summary>
	/// Represents the YCbCrPositioning tag.
	/// </summary>
	public enum YCbCrPositioning : ushort {
		/// <summary>
		/// "Centered" positioning mode. <br/>
		/// @image html yuv-lumachroma-centered422.png "YCbCr positioning mode = centered" <br/><br/>
		/// @image html yuv-lumachroma-centered420.png "YCbCr positioning mode = centered"
		/// </summary>
		Centered = 1,
		/// <summary>
		/// "Cosited" positioning mode. <br/>
		/// @image html yuv-lumachroma-cosited422.png "YCbCr positioning mode = cosited" <br/><br/>
		/// @image html yuv-lumachroma-cosited420.png "YCbCr positioning mode = cosited"
		/// </summary>
		CoSited = 2
	}

	/// <summary>
	/// Represents a possible NewSubfileType value.
	/// </summary>
	[Flags]
	public enum NewSubfileType:uint {
		/// <summary>
		/// Reduced resolution.
		/// </summary>
		ReducedResolution = 1,
		/// <summary>
		/// Pages in a multi page file.
		/// </summary>
		MultiPage = 2,
		/// <summary>
		/// Transparency mask.
		/// </summary>
		TransparencyMask = 4,
		/// <summary>
		/// MRC specific.
		/// </summary>
		MRCSpecific = 16
	}

	/// <summary>
	/// Represents a possible NewSubfileType for use in the deprecated SubfileType tag.
	/// </summary>
	public enum SubfileType:ushort {
		/// <summary>
		/// Full-resolution image data.
		/// </summary>
		FullResolution = 1,
		/// <summary>
		/// Reduced resolution image data.
		/// </summary>
		ReducedResolution = 2,
		/// <summary>
		/// A single page of a multi-page image.
		/// </summary>
		MultiPage = 3
	}

	/// <summary>
	/// Options for Group 3 Fax compression.
	/// </summary>
	[Flags]
	public enum T4Options:uint {
		/// <summary>
		/// Two dimensional encoding.
		/// </summary>
		TwoDimensionalEncoding = 1,
		/// <summary>
		/// Uncompressed mode.
		/// </summary>
		Uncompressed = 2,
		/// <summary>
		/// Fill bits.
		/// </summary>
		FillBits = 4
	}

	/// <summary>
	/// Options for Group 4 Fax compression.
	/// </summary>
	[Flags]
	public enum T6Options:uint {
		/// <summary>
		/// Uncompressed mode.
		/// </summary>
		Uncompressed = 2
	}

	/// <summary>
	/// The GainControl tag.
	/// </summary>
	public enum GainControl:ushort {
		/// <summary>
		/// No gain.
		/// </summary>
		None = 0,
		/// <summary>
		/// Low gain up.
		/// </summary>
		LowGainUp = 1,
		/// <summary>
		/// High gain up.
		/// </summary>
		HighGainUp = 2,
		/// <summary>
		/// Low gain down.
		/// </summary>
		LowGainDown = 3,
		/// <summary>
		/// High gain down.
		/// </summary>
		HighGainDown = 4
	}

	/// <summary>
	/// The Threshholding tag.
	/// </summary>
	public enum Threshholding:ushort {
		/// <summary>
		/// No dithering or halftoning has been applied to the image data. Or
		/// the method used to get the black and white data is unknown.
		/// </summary>
		BiLevel = 1,
		/// <summary>
		/// An ordered dither technique for dithering or halflining has been applied to the image data.
		/// </summary>
		HalfTone = 2,
		/// <summary>
		/// A randomized process such as error diffusion has been applied to the image data.
		/// </summary>
		ErrorDiffuse = 3
	}

	/// <summary>
	/// Represents a possible Fill order.
	/// </summary>
	public enum FillOrder:ushort {
		/// <summary>
		/// Pixels are arranged within a byte such that pixels with lower column values
		/// are stored in the higher-order bits of the byte.
		/// </summary>
		MSB2LSB = 1,
		/// <summary>
		/// Pixels are arranged within a byte such that pixels with lower column values
		/// are stored in the lower-order bits of the byte.
		/// </summary>
		LSB2MSB = 2
	}

	/// <summary>
	/// The possible sensing methods.
	/// <seealso cref="ExifTag.SensingMethod"/>
	/// </summary>
	public enum SensingMethod:ushort {
		/// <summary>
		/// There is no 0 member and 6 is skipped. A raw 0 or 6 casts to an unnamed value that
		/// Enum.IsDefined rejects.
		/// </summary>
		NotDefined = 1,
		OneChipColorAreaSensor = 2,
		TwoChipColorAreaSensor = 3,
		ThreeChipColorAreaSensor = 4,
		ColorSequentialAreaSensor = 5,
		TriLinearSensor = 7,
		ColorSequentialLinearSensor = 8
	}

	/// <summary>
	/// The WhiteBalance tag.
	/// </summary>
	public enum WhiteBalance:ushort {
		/// <summary>
		/// Auto white balance.
		/// </summary>
		Auto = 0,
		/// <summary>
		/// Manual white balance.
		/// </summary>
		Manual = 1
	}

	/// <summary>
	/// Represents a possible Flash tag.
	/// </summary>
	[Flags]
	public enum Flash:ushort {
		/// <summary>
		/// This is a [Flags] enum with a 0 member, so HasFlag(FlashDidNotFire) is true for every
		/// value; test the FlashFired bit instead. A raw 25 = 16 + 8 + 1 reads as AutoMode |
		/// CompulsoryFlashMode | FlashFired.
		/// </summary>
		FlashDidNotFire = 0,
		FlashFired = 1,
		StrobeReturnLightDetected = 2,
		StrobeReturnLightNotDetected = 4,
		CompulsoryFlashMode = 8,
		AutoMode = 16,
		NoFlashFunction = 32,
		RedEyeReductionMode = 64
	}

	/// <summary>
	/// Represents a possible light source tag.
	/// </summary>
	public enum LightSource:ushort {
		/// <summary>
		/// Unknown light source.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Daylight.
		/// </summary>
		Daylight = 1,
		/// <summary>
		/// Fluorescent.
		/// </summary>
		Fluorescent = 2,
		/// <summary>
		/// Tungsten light.
		/// </summary>
		Tungsten = 3,
		/// <summary>
		/// Flash.
		/// </summary>
		Flash = 4,
		/// <summary>
		/// Fine weather.
		/// </summary>
		FineWeather = 9,
		/// <summary>
		/// Cloudy weather.
		/// </summary>
		CloudyWeather = 10,
		/// <summary>
		/// Shade.
		/// </summary>
		Shade = 11,
		/// <summary>
		/// Daylight fluorescent.
		/// </summary>
		DaylightFluorescent = 12,
		/// <summary>
		/// Day white flourescent.
		/// </summary>
		DayWhiteFluorescent = 13,
		/// <summary>
		/// Cool white floursecent.
		/// </summary>
		CoolWhiteFluorescent = 14,
		/// <summary>
		/// White flourescent.
		/// </summary>
		WhiteFluorescent = 15,
		/// <summary>
		/// Standard light type A.
		/// </summary>
		StandardLightA = 17,
		/// <summary>
		/// Standard light type B.
		/// </summary>
		StandardLightB = 18,
		/// <summary>
		/// Standard light type C.
		/// </summary>
		StandardLightC = 19,
		/// <summary>
		/// D55.
		/// </summary>
		D55 = 20,
		/// <summary>
		/// D65.
		/// </summary>
		D65 = 21,
		/// <summary>
		/// D75.
		/// </summary>
		D75 = 22,
		/// <summary>
		/// D50.
		/// </summary>
		D50 = 23,
		/// <summary>
		/// ISO Studio tungsten.
		/// </summary>
		ISOStudioTungsten = 24,
		/// <summary>
		/// Other light sources.
		/// </summary>
		OtherLightSource = 255
	}

	/// <summary>
	/// Represents a possible metering mode tag.
	/// </summary>
	public enum MeteringMode:ushort {
		/// <summary>
		/// Unknown is 0 and is the default.
		/// </summary>
		Unknown = 0,
		Average = 1,
		CenterWeightedAverage = 2,
		Spot = 3,
		MultiSpot = 4,
		Pattern = 5,
		Partial = 6,
		/// <summary>
		/// Other is 255, and 7 to 254 have no name.
		/// </summary>
		Other = 255
	}

	/// <summary>
	/// Represents a possible GIF Separator.
	/// </summary>
	public enum GIFSeparator:byte {
		/// <summary>
		/// The type is byte-sized, so a byte read from the stream casts directly; any other byte
		/// matches no member.
		/// </summary>
		ImageDescriptor = 0x2C,
		Extension = 0x21,
		Terminator = 0x3B
	}

	/// <summary>
	/// Represents a possible GIF Label/Extension Identifier.
	/// </summary>
	public enum GIFExtensionLabel:byte {
		/// <summary>
		/// In the GIF format this label follows the Extension separator byte 0x21, so the two enums
		/// are read in that order.
		/// </summary>
		GraphicControlExtension = 0xF9,
		CommentExtension = 0xFE,
		PlainTextExtension = 0x01,
		ApplicationExtension = 0xFF
	}
	
	/// <summary>
	/// Represents a possible JFIF Extension type.
	/// </summary>
	public enum JFIFExtension:byte {
		/// <summary>
		/// 0x12 has no name, so a raw 0x12 casts to an unnamed value.
		/// </summary>
		ThumbnailJPEG = 0x10,
		ThumbnailPaletteRGB = 0x11,
		Thumbnail24BitRGB = 0x13
	}

	/// <summary>
	/// Represents a possible JFIF unit type.
	/// </summary>
	public enum JFIFDensityUnit:byte {
		/// <summary>
		/// No units, XDensity and YDensity specify the pixel aspect ratio.
		/// </summary>
		None = 0,
		/// <summary>
		/// Pixel density is given in dots per inch.
		/// </summary>
		DotsPerInch = 1,
		/// <summary>
		/// Pixel density is given in dots per centimeter.
		/// </summary>
		DotsPerCm = 2
	}

	/// <summary>
	/// Gray response units for grayscale images.
	/// </summary>
	public enum GrayResponseUnit:ushort {
		/// <summary>
		/// A value n means units of 10 to the power -n: Tenth = 1 is 0.1, and HundredThousandth = 5
		/// is 0.00001.
		/// </summary>
		Tenth = 1,
		Hundreth = 2,
		Thousandth = 3,
		TenThousandth = 4,
		HundredThousandth = 5
	}

	/// <summary>
	/// Represents a possible ExposureMode tag.
	/// </summary>
	public enum ExposureMode:ushort {
		/// <summary>
		/// The camera automatically sets exposure.
		/// </summary>
		Auto = 0,
		/// <summary>
		/// Manual exposure.
		/// </summary>
		Manual = 1,
		/// <summary>
		/// The camera has made more than a single exposure, e.g. for stitching them into a panorama.
		/// </summary>
		AutoBracket = 2,
	}

	/// <summary>
	/// Represents a possible SceneCaptureType tag.
	/// </summary>
	public enum SceneCaptureType:ushort {
		/// <summary>
		/// Standard is 0, so it is also the default value.
		/// </summary>
		Standard = 0,
		Landscape = 1,
		Portrait = 2,
		NightScene = 3
	}

	/// <summary>
	/// Represents a possible saturation tag.
	/// </summary>
	public enum Saturation:ushort {
		/// <summary>
		/// Normal is 0, so an unset field reads as Normal.
		/// </summary>
		Normal = 0,
		Low = 1,
		High = 2
	}

	/// <summary>
	/// Represents a possible Sharpness tag.
	/// </summary>
	public enum Sharpness:ushort {
		/// <summary>
		/// Normal is 0, so an unset field reads as Normal.
		/// </summary>
		Normal = 0,
		Soft = 1,
		Hard = 2
	}

	/// <summary>
	/// Represents a possible SubjectDistanceRange tag.
	/// </summary>
	public enum SubjectDistanceRange:ushort {
		/// <summary>
		/// Unknown is 0, so an unset field reads as Unknown.
		/// </summary>
		Unknown = 0,
		Macro = 1,
		CloseView = 2,
		DistantView = 3
	}

	/// <summary>
	/// Represents a possible SceneType tag.
	/// </summary>
	public enum SceneType:byte {
		/// <summary>
		/// Only 1 is named; any other byte casts to an unnamed value.
		/// </summary>
		DirectlyPhotographedImage = 1
	}

	/// <summary>
	/// Represents a possible FilSource tag.
	/// </summary>
	public enum FileSource:byte {
		/// <summary>
		/// Only 0x3 is named; any other byte casts to an unnamed value.
		/// </summary>
		DSC = 0x3
	};

	/// <summary>
	/// Whether the Latitude is North or South.
	/// </summary>
	public enum GPSLatitudeRef:byte {
		/// <summary>
		/// Values are the ASCII codes of the reference character Exif stores, so the byte read from
		/// the tag casts directly. The latitude rational itself is unsigned, and South makes it
		/// negative: 33.5 with South is -33.5.
		/// </summary>
		North = 0x4E,
		South = 0x53
	}

	/// <summary>
	/// Whether the Longitude is East or West.
	/// </summary>
	public enum GPSLongitudeRef:byte {
		/// <summary>
		/// West makes the longitude negative: 151.2 with West is -151.2. Declaring West before East
		/// has no effect, because the values are explicit.
		/// </summary>
		West = 0x57,
		East = 0x45
	}

	/// <summary>
	/// Represents a possible GPS MeasureMode.
	/// </summary>
	public enum GPSMeasureMode:byte {
		/// <summary>
		/// Values are digit characters, not numbers, so (GPSMeasureMode)3 matches nothing.
		/// </summary>
		TwoDimensional = 0x32,
		ThreeDimensional = 0x33
	}

	/// <summary>
	/// Represents a possible GPS altitude reference.
	/// </summary>
	public enum GPSAltitudeRef:byte {
		/// <summary>
		/// Unlike the letter-coded GPS references, these are numeric 0 and 1. An altitude of 12
		/// with BelowSeaLevel is -12 metres.
		/// </summary>
		AboveSeaLevel = 0,
		BelowSeaLevel = 1
	}

	/// <summary>
	/// Represents a possible GPS status flag.
	/// </summary>
	public enum GPSStatus:byte {
		/// <summary>
		/// Measurement in progress.
		/// </summary>
		MeasurementInProgress = 0x41,
		/// <summary>
		/// Measurement interoperability.
		/// </summary>
		MeasurementInteroperability = 0x56
	}

	/// <summary>
	/// Represents a possible GPS Speed reference.
	/// </summary>
	public enum GPSSpeedRef:byte {
		/// <summary>
		/// These bytes repeat in GPSDistanceRef, and 0x4E is also GPSLatitudeRef.North, so compare
		/// raw bytes only within one enum. 10 Knots is 18.52 km/h, and 10 MilesPerHour is about
		/// 16.09 km/h.
		/// </summary>
		KilometersPerHour = 0x4B,
		MilesPerHour = 0x4D,
		Knots = 0x4E
	}

	/// <summary>
	/// Represents a possible GPS Track reference.
	/// </summary>
	public enum GPSDirectionRef:byte {
		/// <summary>
		/// True and magnetic bearings differ by the local declination: magnetic 90 with a
		/// declination of 10 degrees east is true 100.
		/// </summary>
		TrueDirection = 0x54,
		MagneticDirection = 0x4D
	}

	/// <summary>
	/// Represents a possible GPS distance unit.
	/// </summary>
	public enum GPSDistanceRef:byte {
		/// <summary>
		/// This enum shares its byte values with GPSSpeedRef, so interpret a value with the enum of
		/// the tag it came from.
		/// </summary>
		Kilometers = 0x4B,
		Miles = 0x4D,
		Knots = 0x4E
	}

	/// <summary>
	/// Represents a possible GPS differential correction value.
	/// </summary>
	public enum GPSDifferential:ushort {
		/// <summary>
		/// Measurement without differential correction.
		/// </summary>
		MeasurementWithoutDifferentialCorrection = 0,
		/// <summary>
		/// DGPS correction applied.
		/// </summary>
		DifferentialCorrectionApplied = 1
	}

	/// <summary>
	/// Info is 0, so default(Severity) is Info.
	/// </summary>
	public enum Severity
	{
		Info,
		Warning,
		Error,
	};
}
