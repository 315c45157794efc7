/*
 * Internal sound player contract with a volume setting and a PlaySync method that takes a file
 * name.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation
{
    [Unobfuscated]
    internal interface ISoundPlayer
    {
        [Unobfuscated]
        ushort Volume { get; set; }
        [Unobfuscated]
        void PlaySync(string filename);
    }
}
