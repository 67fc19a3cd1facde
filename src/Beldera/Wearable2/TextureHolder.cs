/*
 * A static slot for one shared RenderTexture; each update also records the local time in
 * savedTime.
 */
using System;
using UnityEngine;

namespace Beldera.Wearable2 {

    public static class TextureHolder {
        public static DateTime savedTime;
        public static RenderTexture texture;

        public static void updateTexture(RenderTexture texture) {
            savedTime = DateTime.Now;
            TextureHolder.texture = texture;
        }
    }
}
