/// <summary>
/// The clock a delay runs on: scaled game time or real time.
/// </summary>
public enum TimeType
{
	GameTime,
	RealTime
}
