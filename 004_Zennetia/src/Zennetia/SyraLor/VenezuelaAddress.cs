/*
 * Venezuela address type whose Building field is filled from the native record's post code string.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
 [JSONSerializable]
 public class VenezuelaAddress : Address
 {
  [Serialize]
  public string Building;
  internal VenezuelaAddress(GBMarshalHelper.gb_address gba) : base(gba)
  {
   Building = StringUtil.ResolveSyraLorString(gba.post_code);
  }
  public VenezuelaAddress() : base() { }
 }
}
