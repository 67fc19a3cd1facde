/*
 * A named layer with mask colours, a mode and correlation settings. ToString shows the name with
 * the red channel of both mask colours rounded to three decimals, e.g. 0.12345 becomes 0.123.
 */
using System;
using UnityEngine;


namespace Beldera.Wearable2 {
    [Serializable]
    public class Layer {
		public string name;
		public Color maskColor;
        public Color detailMaskColor;
        public LayerMode mode;
		public bool MaskByAlpha = false;
        public float colorCorelationWitdth = 0.1f;
        public float maxCorelation = 0.1f;
        public override string ToString() {
			return name + " ( " + Mathf.Round(maskColor.r*1000)/1000f + " | " + Mathf.Round(detailMaskColor.r*1000)/1000f + " )";
		}
	}
}
