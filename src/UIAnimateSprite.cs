using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UIAnimateSprite : MonoBehaviour
{
	private Image image;

	public Sprite[] sprites;		// sets however many sprites you want the image to cycle through.
	
	void Start()
	{
		image = GetComponent<Image>(); // gets the image from the attached Image object.
	}
	
	void OnEnable()
	{
		StartCoroutine(Animate());
	}

	IEnumerator Animate()
	{
		int index = 0;
        // Length is read once; an empty array throws on the first frame.
        int length = sprites.Length;
		
		while(true)	// Infinite loop    
        {
			// Waiting first lets Start assign image before its first use, since OnEnable runs
			// earlier.
			yield return new WaitForEndOfFrame();   // Wait for the end of the current frame
			image.sprite = sprites[index];	// set this animation frame to this sprite. 
			index++;	// Go to the next sprite
			if (index == length)	// If past the last frame
			{
				index = 0;     // Go back  
			}
		}
	}
}
