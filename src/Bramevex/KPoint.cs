/*
 * Serializable integer grid point; Vector2 converts it to floats.
 */
using UnityEngine;

namespace Bramevex
{
	namespace Core
	{
		[System.Serializable]
		public class KPoint
		{
			public int x;
			public int y;

			public Vector2 Vector2
			{
				get { return new Vector2(x, y); }
			}
		}
	}
}
