/*
 * Serializable holder pairing a rectangle with alpha bytes and their dimensions.
 */
using UnityEngine;
using System;

namespace Destructible2D
{
	[Serializable]
	public class D2dSnapshot
	{
		public Rect AlphaRect;
		public Byte[] AlphaData;
		public int  AlphaWidth;
		public int  AlphaHeight;
	}
}
