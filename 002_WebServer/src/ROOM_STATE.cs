/// <summary>
/// Room states numbered 0 to 3: empty, wait, game and result.
/// </summary>
public enum ROOM_STATE
{
	ROOM_STATE_EMPTY,
	ROOM_STATE_WAIT,
	ROOM_STATE_GAME,
	ROOM_STATE_RESULT
}
