/*
 * Serializable notification holding an id and message text.
 */
using UnityEngine;

namespace Bramevex
{
	namespace Core
	{
		[System.Serializable]
		public class Notification
		{
			public string id;
			public string message;
		}
	}	
}
