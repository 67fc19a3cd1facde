/*
 * Keeps visible in step with Unity's became-visible and became-invisible renderer callbacks.
 */
using UnityEngine;
using Beldera;

public class VisibilityTest : MonoBehaviour
{
    public bool visible = false;
    void Start()
    {
    }
    void OnBecameInvisible()
    {
       visible = false;
    }
    void OnBecameVisible()
    {
        visible = true;
    }
    void Update()
    {

    }
}
