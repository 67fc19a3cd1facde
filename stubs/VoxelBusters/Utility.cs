// Stand-in for VoxelBusters' utility extensions: GetPrintableString turns any value into readable text (JSON by Newtonsoft.Json).
using Newtonsoft.Json;

namespace VoxelBusters.Utility
{
    public static class ObjectExtensions
    {
        /// <summary>"NULL" for null, a string as it is, anything else (dictionaries, lists, objects) as JSON.</summary>
        public static string GetPrintableString(this object _object)
        {
            if (_object == null) return "NULL";
            var text = _object as string;
            return text ?? JsonConvert.SerializeObject(_object);
        }
    }
}
