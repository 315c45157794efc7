namespace LanraVia.Crypt
{
    /// <summary>CRC-32 (IEEE, as in zip and png), computed by SharpZipLib.</summary>
    public class Crc32
    {
        readonly ICSharpCode.SharpZipLib.Checksum.Crc32 _crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        public void AddData(byte[] data)
        {
            _crc.Update(data);
        }

        public uint Crc32Value => (uint)_crc.Value;
    }
}
