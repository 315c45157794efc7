using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.Navigation
{
	/// <summary>
	/// Maps a movement to a MovementDescription and then to an icon file in one folder; loaded
	/// images are cached per key and kept for the life of the instance.
	/// </summary>
	public class MovementCategorizer
	{
		private readonly string m_imagesPath;
		private readonly string[] m_progressImages;
		/// <summary>
		/// The driving side is only looked up again when the reverse-geocoded country differs from
		/// this one, so until then right-hand driving is assumed.
		/// </summary>
		private Country m_lastCountry = Country.USA;
		private DrivingSide m_drivingSide = DrivingSide.Right;
		/// <summary>
		/// Keyed by the image name without extension, so a PNG and a BMP of the same name share one
		/// entry.
		/// </summary>
		private Dictionary<string, System.Drawing.Image> imageCache = new Dictionary<string, System.Drawing.Image>();

		/// <summary>
		/// Create's a new MovementCategorizer, which category and turn icon for the given 
		/// movement.
		/// </summary>
		public MovementCategorizer()
		{
			m_imagesPath = Settings.GetTurnIconsPath();

			CheckThatDirectoryExists();

			// The progress list is read once here; images added to the folder later are not picked
			// up.
			m_progressImages = GetProgressImagesList();
		}

		/// <summary>
		/// Constructs a MovementCategorizer using turn icons images.
		/// </summary>
		/// <param name="imagesPath">The path to your turn icon images.</param>
		public MovementCategorizer(string imagesPath)
		{
			m_imagesPath = imagesPath;

			CheckThatDirectoryExists();

			m_progressImages = GetProgressImagesList();
		}


		private void CheckThatDirectoryExists()
		{
			if (!System.IO.Directory.Exists(m_imagesPath))
				throw new System.IO.DirectoryNotFoundException("Could not find the specified turn icons folder.");
		}

		private string GetPngPathWithName(string name)
		{
			string nameWithPath = System.IO.Path.Combine(m_imagesPath, name);

			// PNG is preferred when both formats exist under the same name.
			if (System.IO.File.Exists(nameWithPath + ".png")) return nameWithPath + ".png";
			if (System.IO.File.Exists(nameWithPath + ".bmp")) return nameWithPath + ".bmp";

			string exception = string.Format("Could not find an image with name \"{0}\" in any of the supported formats.", name);
			
			throw new System.IO.FileNotFoundException(exception);
		}

		/// <summary>
		/// Gets the description of the given movement.
		/// </summary>
		/// <param name="dir">The movement to get the description of.</param>
		/// <returns>
		/// An enum that describes the type of direction, and if it should
		/// be left, straight, or right if neccesary. (DriveLeft for instance is not
		/// neccesary)
		/// </returns>
		public MovementDescription GetMovementDescription(Routing.Movement dir)
		{
			return DescribeEvent(new NavigationEvent(dir, null));
		}

		internal MovementDescription DescribeEvent(NavigationEvent navEvent)
		{
			return GetMovementDescriptionInternal(navEvent);
		}

		private MovementDescription GetMovementDescriptionInternal(NavigationEvent navEvent)
		{
			// Checked before the direction type, so a departure never falls into the switch.
			if (navEvent.Dir.IsDeparture)
				return MovementDescription.Departure;

			switch (navEvent.DirectionType)
			{
				case DirectionType.RbExit:
					// The cast assumes every RbExit event carries a RoundAboutMovement; any other
					// movement type throws InvalidCastException.
					Routing.RoundAboutMovement rbDir = (Routing.RoundAboutMovement)navEvent.Dir;

					switch (rbDir.TurnDirection)
					{
						case Routing.RoundAboutTurnDirection.Left:
							return MovementDescription.RoundAboutLeft;
						case Routing.RoundAboutTurnDirection.Right:
							return MovementDescription.RoundAboutRight;
						case Routing.RoundAboutTurnDirection.None:
							return MovementDescription.RoundAboutStraight;
						case Routing.RoundAboutTurnDirection.UTurn:
							return MovementDescription.RoundAboutUTurn;
						default:
							return MovementDescription.Unknown;
					}
				// For Bear, Turn, Sharp and GetInLane, any direction other than None or Left is
				// treated as right.
				case DirectionType.Bear:
					if (navEvent.TurnDirection == TurnDirection.None)
						return MovementDescription.Straight;
					else if (navEvent.TurnDirection == TurnDirection.Left)
						return MovementDescription.BearLeft;
					return MovementDescription.BearRight;
				case DirectionType.Turn:
					if (navEvent.TurnDirection == TurnDirection.None)
						return MovementDescription.Straight;
					else if (navEvent.TurnDirection == TurnDirection.Left)
						return MovementDescription.TurnLeft;
					return MovementDescription.TurnRight;
				case DirectionType.Sharp:
					if (navEvent.TurnDirection == TurnDirection.None)
						return MovementDescription.Straight;
					else if (navEvent.TurnDirection == TurnDirection.Left)
						return MovementDescription.SharpLeft;
					return MovementDescription.SharpRight;
				case DirectionType.GetInLane:
					if (navEvent.TurnDirection == TurnDirection.None)
						return MovementDescription.Straight;
					else if (navEvent.TurnDirection == TurnDirection.Left)
						return MovementDescription.ChangeLaneLeft;
					return MovementDescription.ChangeLaneRight;
				case DirectionType.UTurn:
					return MovementDescription.UTurn;
				case DirectionType.Destination:
					return MovementDescription.Arrival;
				case DirectionType.FwEnter:
					return MovementDescription.EnterFreeway;
				case DirectionType.FwChange:
					return MovementDescription.ChangeFreeway;
				case DirectionType.FwExit:
					return MovementDescription.ExitFreeway;
				// Ferry events have no icon of their own and end up with the "container" image.
				case DirectionType.TakeFerry:
				case DirectionType.DisembarkFerry:
				case DirectionType.None:
					return MovementDescription.Unknown;
			}

			return MovementDescription.Unknown;
		}



		internal string GetImageKey(NavigationEvent navEvent)
		{
			MovementDescription movementDescription = GetMovementDescriptionInternal(navEvent);

			switch (movementDescription)
			{
				case MovementDescription.Arrival:
					return "destination";
				case MovementDescription.BearLeft:
					return "left_bear";
				case MovementDescription.BearRight:
					return "right_bear";
				case MovementDescription.ChangeFreeway:
					// A straight freeway change or exit maps to the plain "straight" icon, not a
					// freeway one.
					return GetTurnSuffix(navEvent, "fwy_change");
				case MovementDescription.ChangeLaneLeft:
					return "left_lane";
				case MovementDescription.ChangeLaneRight:
					return "right_lane";
				case MovementDescription.Departure:
					return "container";
				case MovementDescription.EnterFreeway:
					// Freeway entry takes its side from the ramp exit turn angle, not from the
					// event's TurnDirection.
					return GetTurnSuffixFreemway(navEvent, "fwy_enter");
				case MovementDescription.ExitFreeway:
					return GetTurnSuffix(navEvent, "fwy_exit");
				case MovementDescription.RoundAboutLeft:
					return "left_round" + GetLhdSuffix(navEvent);
				case MovementDescription.RoundAboutRight:
					return "right_round" + GetLhdSuffix(navEvent);
				case MovementDescription.RoundAboutStraight:
					return "straight_round" + GetLhdSuffix(navEvent);
				case MovementDescription.RoundAboutUTurn:
					return "around_round" + GetLhdSuffix(navEvent);
				case MovementDescription.SharpLeft:
					return "left_sharp";
				case MovementDescription.SharpRight:
					return "right_sharp";
				case MovementDescription.Straight:
					return "straight";
				case MovementDescription.TurnLeft:
					return "left";
				case MovementDescription.TurnRight:
					return "right";
				case MovementDescription.UTurn:
					return "uturn" + GetLhdSuffix(navEvent);
			}

			// Unknown descriptions fall back to the same "container" image used for departure.
			return "container";
		}

		/// <summary>
		/// Reverse-geocodes the first outbound point of the movement's last node; an empty
		/// OutboundPoints list throws.
		/// </summary>
		private void HandleCountryCheck(NavigationEvent navEvent)
		{
			Country curCountry = GeoCoder.ReverseGeoCode(navEvent.Dir.LastNode.OutboundPoints[0]).Country;
			if (curCountry == m_lastCountry) return;

			var repositories = ((Repositories.LocalRepository)Repositories.Repository.CurrentThreadRepository).GetRepositoriesForCountry(curCountry);
			// Only the first repository for the country is asked; an empty result throws before
			// the cached country is updated.
			var drivingSide = repositories[0].GetDrivingSide(curCountry);

			m_lastCountry = curCountry;
			m_drivingSide = drivingSide;
		}

		/// <summary>
		/// Called only for roundabouts and U-turns, so the country lookup runs only for those
		/// icons.
		/// </summary>
		private string GetLhdSuffix(NavigationEvent navEvent)
		{
			HandleCountryCheck(navEvent);

			if (m_drivingSide == DrivingSide.Left)
				return "_lhd";
			else
				return "_rhd";
		}

		private string GetTurnSuffix(NavigationEvent navEvent, string starter)
		{
			if (navEvent.TurnDirection == TurnDirection.None)
				return "straight";
			
			if (navEvent.TurnDirection == TurnDirection.Left)
				return starter + "_l";
			else
				return starter + "_r";
		}

		private string GetTurnSuffixFreemway(NavigationEvent navEvent, string starter)
		{
			var nextInter = navEvent.Dir.Dir.inter;

			// Walks the intersection chain to the first ramp exit; with none found the icon is
			// "straight".
			while (nextInter != null && nextInter.Type != Routing.IntersectionType.int_RampExit)
				nextInter = nextInter.next;

			if (nextInter == null || nextInter.TurnAngle == 0)
				return "straight";

			// A negative turn angle means left, a positive one right; zero is handled above as
			// straight.
			if (nextInter.TurnAngle < 0)
				return starter + "_l";
			else
				return starter + "_r";
		}

		/// <summary>
		/// Gets the filename of the turn icon for a certain movement.
		/// </summary>
		/// <param name="dir">The movement to get the filename of.</param>
		/// <returns>A filename with path, which can be used for creating in Image object. You can call Image.FromFile(string) to
		/// obtain the image.</returns>
		public string GetFilename(Routing.Movement dir)
		{
			return GetEventFilename(new NavigationEvent(dir, null));
		}

		internal string GetEventFilename(NavigationEvent navEvent)
		{
			return GetPngPathWithName(GetImageKey(navEvent));
		}

		private string[] GetProgressImagesList()
		{
			// Directory order is kept as returned, and GetProgressImageName indexes into it
			// assuming it runs from least to most progress.
			string[] result = System.IO.Directory.GetFiles(m_imagesPath, "progress_*");
			string[] names = ArrayUtils.ConvertAll<string, string>(result, FileNameToProgressFileName);
			return names;
		}

		/// <summary>
		/// Gets the turn image for a certain movement.
		/// </summary>
		/// <param name="dir">The movement to get the turn image from.</param>
		/// <returns>An <see cref="System.Drawing.Image"/> image from the appropriate file containing the movement.</returns>
		public System.Drawing.Image GetImage(Routing.Movement dir)
		{
			return GetImage(GetImageKey(new NavigationEvent(dir, null)));
		}

		internal System.Drawing.Image GetEventImage(NavigationEvent navEvent)
		{
			return GetImage(GetImageKey(navEvent));
		}

		/// <summary>
		/// Gets the name of the appropriate progress image for a given progress
		/// value.
		/// </summary>
		/// <param name="progress">A value from 0 - 1 representing the progress.</param>
		/// <returns>A string representation of the name of the progress image.</returns>
		public string GetProgressImageName(double progress)
		{
			if (m_progressImages.Length == 0) return null;

			// Splits 0..1 into equal bands and clamps out-of-range values; with 4 images, 0.6
			// gives (int)(2.4) = 2, and 1.0 or more gives 3.
			int imageIndex = Math.Max(0, Math.Min(m_progressImages.Length - 1, (int)(progress * m_progressImages.Length)));

			return m_progressImages[imageIndex];
		}

		/// <summary>
		/// Gets the progress image for a given progress value.
		/// </summary>
		/// <param name="progress">A value from 0 - 1 representing the progress.</param>
		/// <returns>A bitmap ready to be used.</returns>
		public System.Drawing.Image GetProgressImage(double progress)
		{
			var name = GetProgressImageName(progress);
			if (name != null)
				return GetImage(name);
			return null;
		}

		private System.Drawing.Image GetImage(string fileName)
		{
			System.Drawing.Image image;
			
			if (!imageCache.TryGetValue(fileName, out image))
			{
				var path = GetPngPathWithName(fileName);
				// Image.FromFile keeps the file open while the image lives, and cached images are
				// never disposed here.
				image = System.Drawing.Image.FromFile(path);
				// BMP has no alpha, so MakeTransparent with no argument clears the colour of the
				// bottom-left pixel.
				if (path.EndsWith(".bmp")) ((System.Drawing.Bitmap)image).MakeTransparent();
				imageCache[fileName] = image;
			}

			return image;
		}

		internal System.Drawing.Image ContainerImage
		{
			get { return GetImage("container"); }
		}

		private static string FileNameToProgressFileName(string fileName)
		{
			// Remove the directory
			int lastSlash = fileName.LastIndexOf('\\');
			if (lastSlash == -1)
				lastSlash = fileName.LastIndexOf('/');
			if (lastSlash != -1)
				fileName = fileName.Substring(lastSlash + 1);

			// Remove the extension
			int firstDot = fileName.IndexOf('.');
			if (firstDot != -1)
				fileName = fileName.Substring(0, firstDot);

			return fileName;
		}
	}
}
