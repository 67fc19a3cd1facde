namespace Wearable {
    /// <summary>
    /// One changeable part of a character, which previews an item by id and goes back to its default.
    /// </summary>
    public interface Part {
    }
}
