/*
 * Plain data record of one pixel's alpha value and coordinates.
 */
using UnityEngine;

namespace Destructible2D
{
	public class D2dSplitPixel
	{
		public byte Alpha;
		public int  X;
		public int  Y;
	}
}
