using System;

namespace LanraVia.Dems.Gmg
{
    public partial class GlobalMapperGridOverlay
    {
        /// <summary>
        /// Reads tile tileIdx (offset and size from the tile index) into aDataBuf. A tile starts
        /// with its first sample as Int32; a tile of only that value is constant, otherwise the
        /// rest is delta-packed. The internal no-data value becomes the float no-data value.
        /// </summary>
        unsafe void LoadTile(UInt32 tileIdx, float* aDataBuf)
        {
            var info = mTileInfoList[(int)tileIdx];
            var data = new Byte[Math.Max(info.Item2, 4)];
            mFile.ReadBytes(info.Item1, data);
            fixed (Byte* p = &data[0])
            {
                Int32 startVal;
                Memcpy(&startVal, p, 4);
                if (info.Item2 <= 4)
                {
                    for (UInt32 i = 0; i < mTileSamples; i++)
                        aDataBuf[i] = startVal;
                }
                else
                {
                    LoadDeltaPackedTile(p + 4, aDataBuf, startVal);
                }
            }
            for (UInt32 i = 0; i < mTileSamples; i++)
            {
                if (aDataBuf[i] == mcNoDataValue)
                    aDataBuf[i] = mcNoDataValueFloat;
            }
        }
    }
}
