/*
 * Makes this object's Image ignore clicks where its pixel alpha falls below AlphaHit.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButtonScript : MonoBehaviour
{
    [SerializeField] private float AlphaHit = 0.5f;
    
    void Start()
    {
        gameObject.GetComponent<Image>().alphaHitTestMinimumThreshold = AlphaHit;
    }
}
