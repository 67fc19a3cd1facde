/// <summary>
/// Gives each event type T one shared instance, made by new T(), as Default.
/// </summary>
public abstract class BelderaEvent<T> : IBelderaEvent where T :new()
{
    protected BelderaEvent()
    {
       
    }

    public static T Default
    {
        get { return _default; }
    }

    static T _default=new T();
}
