/*
 * Keeps the display in landscape by allowing auto-rotation only between the two landscape
 * orientations.
 */
using UnityEngine;

public class ScreenHandler : MonoBehaviour
{
    // Use this for initialization
    private void Start ()
    {   
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.AutoRotation;

    }
}
