namespace Gesturator
{
    /// <summary>
    /// Which result of a terrain match makes a rule true: a match (equal) or no match (notEqual).
    /// </summary>
    public enum TrueFalse
    {
        equal,
        notEqual
    }
}
