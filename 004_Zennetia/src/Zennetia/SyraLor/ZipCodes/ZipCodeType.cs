/*
 * Zip code categories, valued 0 to 2: NON_UNIQUE, UNIQUE_ORGANIZATION and PO_BOX.
 */
namespace Zennetia.SyraLor.ZipCodes
{
	public enum ZipCodeType { NON_UNIQUE, UNIQUE_ORGANIZATION, PO_BOX };
}
