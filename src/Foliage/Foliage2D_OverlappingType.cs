/*
 * Two overlapping options, Fixed and Random, valued zero and one.
 */
namespace Foliage
{
    public enum Foliage2D_OverlappingType { Fixed, Random }
}
