using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// After waitDelay seconds with no key press or mouse movement, this pauses the game, hides the
/// gameplay systems and plays the video. Any input stops it and restarts the countdown.
/// </summary>
public class ShowcaseVideoPlayer : MonoBehaviour
{

    // systems which should be disabled when the video playes
    public List<GameObject> gameplaySystems;

    //the visualization for the video
    public GameObject videoVisualization;
    //the video player
    public VideoPlayer videoPlayer;

    //the delay before the video starts in seconds
    public float  waitDelay;

    //save the original time scale
    private float originalTimeScale;
    //how long should we wait until we play the video?
    private float waitTime;
    //store the old mose position to detect mouse movement
    private Vector3 _oldMousePos;

    private void Start()
    {
        _oldMousePos = Input.mousePosition;

        //setup and stup the video component
        originalTimeScale = Time.timeScale;
        // Calling StopVideo here makes the video start hidden with the systems active. The time
        // scale captured just above is the one every stop restores.
        waitTime = waitDelay;
        StopVideo();
    }

    /// <summary>
    /// start avideo
    /// </summary>
    private void PlayVideo()
    {
        //pause the game
        Time.timeScale = 0;
        
        //display the vis
        videoVisualization.SetActive(true);
        //disable the gameplay systems
        foreach (GameObject system in gameplaySystems)
        {
            system.SetActive(false);
        }

        //start playback of the video
        videoPlayer.Play();

    }

    /// <summary>
    /// stop the video
    /// </summary>
    private void StopVideo()
    {
        //unpause the game -> set timescale back
        Time.timeScale = originalTimeScale;

        videoVisualization.SetActive(false);
        foreach (GameObject system in gameplaySystems)
        {
            system.SetActive(true);
        }
        videoPlayer.Stop();
    }

    private void Update()
    {
        // A positive waitTime means the countdown is running, and zero or less means the video is
        // playing.
        if (waitTime > 0)
        {
            //check for user input
            if (Input.anyKeyDown || _oldMousePos != Input.mousePosition)
            {
                //reset wait time
                waitTime = waitDelay;
            }

            // Time.deltaTime isn't used while the video plays, so the zero time scale doesn't
            // stall the input check that stops it.
            waitTime -= Time.deltaTime;

            if(waitTime <= 0)
            {
                PlayVideo();
            }
        }
        else
        {
            if (Input.anyKeyDown || _oldMousePos != Input.mousePosition)
            {
                waitTime = waitDelay;
                StopVideo();
            }
        }
        // Stored every frame, so movement is judged frame to frame.
        _oldMousePos = Input.mousePosition;
    }

}
