/// <summary>
/// Names the background music tracks, with NONE as value zero.
/// </summary>
public enum BGMType
{
	NONE,
	STORY,
	TITLE,
    SELECTSTAGE_NOWATER,
    SELECTSTAGE_WATER,
    GAMEPLAY_1,
    GAMEPLAY_2,
    GAMEPLAY_3
}
