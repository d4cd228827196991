/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class ServerStatusList : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
