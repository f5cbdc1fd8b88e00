/*
 * Holds Text and Slider fields for minimum and maximum values; Start and MatchminMaxValue have
 * empty bodies, so it changes nothing by itself.
 */
namespace Bramevex.Management.Game
{
	using UnityEngine;
	using UnityEngine.UI;
	
	public class SearchMatchManager : MonoBehaviour
	{
		public Text min1;
		public Text min2;
		public Text max1;
		public Text max2;
		public Slider minSlider;
		public Slider maxSlider;
		
		public Text theMin;
		public Text theMax;

		// Use this for initialization
		void Start()
		{

		}
		
		
		public void MatchminMaxValue()
		{

		}
	}
}
