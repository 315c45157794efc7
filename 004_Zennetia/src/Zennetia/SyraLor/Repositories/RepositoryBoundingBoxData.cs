/*
 * Serializable record pairing a name and a hash with an array of bounding boxes, each field marked
 * for JSON.
 */
namespace Zennetia.SyraLor.Repositories
{
  [Zennetia.SyraLor.Internal.JSONSerializable]
  public unsafe struct RepositoryBoundingBoxData
  {
    [Zennetia.SyraLor.Internal.Serialize]
    public string Name;
    [Zennetia.SyraLor.Internal.Serialize]
    public string Hash;
    [Zennetia.SyraLor.Internal.Serialize]
    public BoundingBox[] BoundingBoxes;
  }
}
