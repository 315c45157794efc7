using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;


namespace Support
{
	/// <summary>
	/// Sound player that plays nothing.
	/// </summary>
	internal class NullSoundPlayer
		: Zennetia.SyraLor.Navigation.ISoundPlayer
	{
		#region ISoundPlayer Members

		/// <summary>
		/// Always reports zero and ignores writes, so callers see a muted player.
		/// </summary>
		public ushort Volume {
			get { return 0; }
			set {}
		}

		/// <summary>
		/// Returns at once without touching the file, so callers never block here.
		/// </summary>
		public void PlaySync(string filename)
		{
		}

		#endregion
	}
}
