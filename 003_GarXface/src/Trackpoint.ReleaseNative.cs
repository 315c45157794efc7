using GarXface4;

namespace GarXface
{
	public partial class Trackpoint
	{
		/// <summary>
		/// Frees the native record when this wrapper allocated it; a borrowed record stays with its
		/// owner.
		/// </summary>
		private unsafe void ReleaseNative(){
			if (!m_bCreatedInternal && m_pTrkPt != null)
			{
				Trkpt4.destruct(m_pTrkPt);
				Memory.Delete(m_pTrkPt);
				m_pTrkPt = null;
			}
		}
	}
}
