namespace Store
{
    /// <summary>
    /// How a product parameter is read: getIntParameter, getFloatParameter or getStringParameter.
    /// </summary>
    public enum ParamType
    {
        Int,
        Float,
        String
    }
}
