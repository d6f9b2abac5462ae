/*
 * Sets m_BeCatched once a 2D trigger overlaps an object named exactly "RotatePoint"; nothing here
 * resets it.
 */
using UnityEngine;

public class StormBase : MonoBehaviour
{

    [HideInInspector]
    public bool m_BeCatched;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.Equals("RotatePoint"))
        {   
            m_BeCatched = true;
        }
    }
}
