/*
 * Checks each engine type converter by serialising a value with it and confirming the JSON is an
 * object whose property names come in the expected order. The JSON is then read back with the same
 * converter, and the result is compared with the original value.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenviLia.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Assert.Equal compares the name sequences element by element, so the order of the
        /// properties matters as well as their set. The same converter reads the JSON back.
        /// </summary>
        static T RoundTrip<T>(JsonConverter converter, T value, params string[] names)
        {
            var json = JsonConvert.SerializeObject(value, converter);
            Assert.Equal(names, ((JObject)JToken.Parse(json)).Properties().Select(p => p.Name));
            return JsonConvert.DeserializeObject<T>(json, converter);
        }

        [Fact]
        public void EngineTypesAreWrittenAndReadAsObjectsOfTheirNamedProperties()
        {
            Assert.Equal(new Quaternion(1, 2, 3, 4), RoundTrip(new QuaternionConverter(), new Quaternion(1, 2, 3, 4), "x", "y", "z", "w"));
            Assert.Equal(new Rect(1, 2, 3, 4), RoundTrip(new RectConverter(), new Rect(1, 2, 3, 4), "x", "y", "width", "height"));
            // RectOffset is compared side by side, reading left, right, top and bottom from the
            // object that was read back.
            var offset = RoundTrip(new RectOffsetConverter(), new RectOffset(1, 2, 3, 4), "left", "right", "top", "bottom");
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { offset.left, offset.right, offset.top, offset.bottom });
            Assert.Equal(new Vector2(1, 2), RoundTrip(new Vector2Converter(), new Vector2(1, 2), "x", "y"));
            Assert.Equal(new Vector3(1, 2, 3), RoundTrip(new Vector3Converter(), new Vector3(1, 2, 3), "x", "y", "z"));
            Assert.Equal(new Vector4(1, 2, 3, 4), RoundTrip(new Vector4Converter(), new Vector4(1, 2, 3, 4), "x", "y", "z", "w"));
        }
    }
}
