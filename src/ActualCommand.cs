/// <summary>
/// What a command block does to the lock.
/// </summary>
public enum ActualCommand
{
	OpenPortalUpstream,
	ClosePortalUpstream,
	OpenPortalDownstream,
	ClosePortalDownstream,
	OpenValveUpstream,
	CloseValveUpstream,
	OpenValveDownstream,
	CloseValveDownstream,
	ShipEnter,
	ShipLeave,
	WaitWaterUp,
	WaitWaterDown,
	Timer
}
