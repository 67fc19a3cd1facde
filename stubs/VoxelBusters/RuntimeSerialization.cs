// Stand-in for VoxelBusters' runtime serialization: the game only imports these namespaces, so each holds one empty placeholder.
namespace VoxelBusters.RuntimeSerialization
{
    internal class RuntimeSerializationPlaceholder { }
}

namespace VoxelBusters.RuntimeSerialization.JSON.JsonDotNet
{
    internal class JsonDotNetPlaceholder { }
}
