using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Concurrency;


namespace Support {
	class WinSoundPlayer : ISoundPlayer {
		#region API Functions
		[DllImport("winmm.DLL", SetLastError = true)]
		private static extern int PlaySound(string pszSound, IntPtr hmod, SoundFlags fdwSound);

		[DllImport("winmm.DLL", SetLastError = true)]
		public static extern int waveOutGetVolume(IntPtr hwo, out UInt32 dwVolume);

		[DllImport("winmm.DLL", SetLastError = true)]
		public static extern int waveOutSetVolume(IntPtr hwo, UInt32 dwVolume);
		#endregion

		#region API Enum
		/// <summary>
		/// Flags for the <see cref="PlaySound"/> function
		/// </summary>
		[Flags]
		private enum SoundFlags {
			Sync = 0x00000000, // play synchronously (default)
			Async = 0x0001, // play asynchronously  
			NoDefault = 0x0002, // don't use default sound  
			Memory = 0x0004, // lpszSoundName points to a memory file  
			Loop = 0x0008, // loop the sound until next sound  
			NoStop = 0x0010, // don't stop any currently playing sound  
			NoWait = 0x2000, // don't wait if the driver is busy  
			Alias = 0x00010000, // name is a registry alias  
			AliasId = 0x00110000, // alias is a predefined ID  
			Filename = 0x00020000, // name is file name  
			Resource = 0x00040004 // name is resource name or atom  
		}
		#endregion

		/// <summary>
		/// Gets or sets the sound volume. This affects all sound output.
		/// Valid values are from 0 (silence) to 65535 (full volume). 
		/// </summary>
		public ushort Volume {
			get {
				uint volume;
				// The return code is ignored. If the call fails, volume keeps its default of 0.
				waveOutGetVolume(IntPtr.Zero, out volume);

				// waveOut volumes actually consist of 2 16-bit values. 
				uint leftChannel = (volume & 0xFFFF);
				uint rightChannel = (volume >> 16);

				// Average the 2 channels. Not completely accurate, but it's good enough. 
				return (ushort)((leftChannel + rightChannel) / 2);
			}

			set {
				uint leftChannel = value;
				// The same level is written to both channels. Example: 0x4000 becomes 0x40004000.
				uint rightChannel = (uint)value << 16;
				uint volume = leftChannel | rightChannel;

				waveOutSetVolume(IntPtr.Zero, volume);
			}
		}

		#region ISoundPlayer Members


		public virtual void PlaySync(string filename) {
			// With the Sync flag this call blocks until the file has finished playing. The result
			// code is discarded, so a file that is missing or cannot be played is not reported.
			PlaySound(filename, IntPtr.Zero, SoundFlags.Filename | SoundFlags.Sync);
			return;
		}
		#endregion
	}
}
