/*
 * Switches objects on or off so that, with entries listed in ascending quality order, only the
 * highest entry not above the current level stays active.
 */
using System;
using UnityEngine;

namespace Quality
{
    public class ObjectByQuality : QualityDependent
    {

        public QualityObject[] meshes;

        public override void QualityChanged(int quality)
        {
            // Each qualifying entry is switched on and the one before it switched off, so the last
            // qualifying entry wins. For levels [0, 1, 2] at quality 1, entry 0 is turned on and
            // then off, entry 1 stays on, and entry 2 is turned off.
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i].quality <= quality)
                {
                    if (meshes[i].gameObject != null)
                    {
                        meshes[i].gameObject.SetActive(true);
                    }
                    if (i > 0 && meshes[i - 1].gameObject != null)
                    {
                        meshes[i - 1].gameObject.SetActive(false);
                    }
                }
                else if (meshes[i].gameObject != null)
                {
                    meshes[i].gameObject.SetActive(false);
                }
            }
        }

        [System.Serializable]
        public class QualityObject
        {
            public int quality;
            public GameObject gameObject;

            public override string ToString()
            {
                if (gameObject != null)
                {
                    return quality + " : " + gameObject.name;
                }
                return quality + " : SELECT OBJECT ";
            }
        }
    }
}
