namespace Wearable {
    /// <summary>
    /// One changeable part of a character: it previews an item by id and goes back to its default.
    /// </summary>
    public interface Part {
        int defItem { get; set; }
        string getName();
        bool previewItem(int id);
        void updatePart();
        void resetToDefault();
    }
}
