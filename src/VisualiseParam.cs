/*
 * An empty component, with no fields or behaviour.
 */
using UnityEngine;
using Beldera;

public class VisualiseParam : MonoBehaviour
{
}
