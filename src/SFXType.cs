/// <summary>
/// Names the sound effects, valued from zero in declaration order.
/// </summary>
public enum SFXType
{
	BUTTON,
	CLOUD,
	LAUGH,
	GETGEAR,
	GETCANDY,
	WIN,
	GEAR,
	GOOD,
	GREAT,
	EXCELLENT,
    DAILYREWARD,
    CLOCK,
    TIMEUP,
    TIMEUPSPEAK,
    READYGO
}
