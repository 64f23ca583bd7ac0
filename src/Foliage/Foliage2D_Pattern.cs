/*
 * Two pattern options, Random and Consecutive, valued zero and one.
 */
namespace Foliage
{
    public enum Foliage2D_Pattern { Random, Consecutive }
}
