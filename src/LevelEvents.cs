/// <summary>
/// Parameterless game events used as signals through BelderaEvent.
/// </summary>
public class Restart : BelderaEvent<Restart>
{
    
}

public class EndGame : BelderaEvent<EndGame>
{
    
}

/// <summary>
/// PauseStart and PauseEnd are separate types, so listeners can react to the start and the end of a
/// pause independently.
/// </summary>
public class PauseStart : BelderaEvent<PauseStart>
{
    
}

public class PauseEnd : BelderaEvent<PauseEnd>
{
    
}

public class Resurrect : BelderaEvent<Resurrect>
{
    
}
public class Exit : BelderaEvent<Exit>
{
    
}

public class TerrainChanged : BelderaEvent<TerrainChanged>
{
    
}

public class PlayerPosChanged : BelderaEvent<PlayerPosChanged>
{
    
}

public class ScoreUpdated : BelderaEvent<ScoreUpdated>
{
    
}

/// <summary>
/// Recording and replay likewise each have distinct start and end events.
/// </summary>
public class StartRecording : BelderaEvent<StartRecording>
{
    
}

public class EndRecording : BelderaEvent<EndRecording>
{
    
}

public class StartReplay : BelderaEvent<StartReplay>
{
    
}

public class EndReplay : BelderaEvent<EndReplay>
{
    
}

/// <summary>
/// Unlike the other events, this one carries a value: the gesture number passed to the second
/// constructor.
/// </summary>
public class Newgesture : BelderaEvent<Newgesture>
{
    public int gesture;

    /// <summary>
    /// Leaves gesture at its default of 0.
    /// </summary>
    public Newgesture()
    {            
    }

    public Newgesture(int gesture)
    {
        this.gesture = gesture;
    }
}
