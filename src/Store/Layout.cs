/*
 * Two-value enum in which vertical is the default zero value.
 */
namespace Store
{
    public enum Layout
    {
        vertical,
        horizontal
    }
}
