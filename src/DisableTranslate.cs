/*
 * Marker component: labels carrying it receive their text untranslated.
 */
using UnityEngine;

public class DisableTranslate : MonoBehaviour
{
}
