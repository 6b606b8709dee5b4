/*
 * Plays the Animator's AnimName state on layer 0 from a normalized start time, either random
 * between 0 and 1 or the fixed FrameNum.
 */
using UnityEngine;

public class AnimStartRandom : MonoBehaviour
{
    [SerializeField] private bool RandomFrame = true;
    [SerializeField] private string AnimName;
    [SerializeField] [Range(0.0f, 1.0f)] private float FrameNum;

    void Start()
    {
        if (RandomFrame)
        {
            GetComponent<Animator>().Play(AnimName, 0,
                Random.Range(0.0f, 1.0f));
        }
        else
        {
            GetComponent<Animator>().Play(AnimName, 0, FrameNum);
        }
    }
}
