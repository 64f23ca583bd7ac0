/*
 * Two path options, Linear and Smooth, valued zero and one.
 */
namespace Foliage
{
    public enum Foliage2D_PathType { Linear, Smooth}
}
