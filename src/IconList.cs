/*
 * Asset that holds an ordered array of sprites.
 */
using Beldera.Common;
using UnityEngine;

[CreateAssetMenu(fileName = "Icon list", menuName = "Beldera/icon list")]
public class IconList : ScriptableObject
{
    public Sprite[] icons;
}
