/*
 * Exposes the attached Renderer's sorting order and sorting layer, by ID or by name, as component
 * properties, fetching and caching that Renderer on first access.
 */
using UnityEngine;

namespace Destructible2D
{
	/// <summary>
	/// RequireComponent keeps a Renderer on the object, which every accessor below relies on.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Renderer))]
	[AddComponentMenu("Destructible 2D/D2D Sorter")]
	public class D2dSorter : MonoBehaviour
	{
		/// <summary>
		/// NonSerialized, so the cache starts null after load and is filled again by GetComponent.
		/// </summary>
		[System.NonSerialized]
		private Renderer tempRenderer;

		public int SortingOrder
		{
			get
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				return tempRenderer.sortingOrder;
			}

			set
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				tempRenderer.sortingOrder = value;
			}
		}

		public int SortingLayerID
		{
			get
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				return tempRenderer.sortingLayerID;
			}

			set
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				tempRenderer.sortingLayerID = value;
			}
		}

		public string SortingLayerName
		{
			get
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				return tempRenderer.sortingLayerName;
			}

			set
			{
				if (tempRenderer == null) tempRenderer = GetComponent<Renderer>();

				tempRenderer.sortingLayerName = value;
			}
		}
	}
}
