/*
 * Serializable match record: two player ids, their stakes mise1 and mise2, a pause flag and time,
 * and currentplay. Square reads id and idjoueur2 from DataStore.match.
 */
using UnityEngine;
using Bramevex;
using Bramevex.Util;
using UnityEngine.UI;
using Bramevex.Core;
using Bramevex.Interface;


namespace Bramevex
{
	namespace Core
	{
		[System.Serializable]
		public class Match
		{

			public string id;
			public string idjoueur1;
			public string idjoueur2;
			public string idconffinal;
			public string datematch;
			public Time heurematch;
			public double mise1;
			public double mise2;
			public string remarque;
			public string ispaused;
			public Time datepause;
			public string currentplay;
		}
	}
}
