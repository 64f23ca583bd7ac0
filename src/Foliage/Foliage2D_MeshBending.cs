/*
 * Enumerates the two mesh bending options, Simple (zero) and Smart (one).
 */
namespace Foliage
{
	public enum Foliage2D_MeshBending
	{
		Simple, Smart
	}
}
