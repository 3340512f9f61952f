/*
 * Empty MonoBehaviour whose Start and Update have no code.
 */
using UnityEngine;

public class UILastCalendarDayElement : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
