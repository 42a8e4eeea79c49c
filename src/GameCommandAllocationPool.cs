using System;

/// <summary>
/// The point of this class is to reduce garbage allocations during gameplay at runtime, to improve performance.
/// Instead of making new allocations and throwing them away, this class keeps pooled objects and re-uses them as much as possible at runtime.
/// </summary>
public class GameCommandAllocationPool
{

	private const int MAXIMUM_POOL_SIZE = 500;
	PoolList<GameCommand> releasedItems = new PoolList<GameCommand>(MAXIMUM_POOL_SIZE);

	public GameCommandAllocationPool()
	{
	}

	public GameCommand GetNextFreeItem()
	{
		// Released items keep their old data until reused, so every field is reset here before one
		// is handed out again.
		var gameCommand = releasedItems.GetAndRemoveItem();

		if (gameCommand != null)
		{
			gameCommand.BoolData= null;
			gameCommand.IntData= null;
			gameCommand.StringData= null;
			gameCommand.LongData= null;
			gameCommand.Type= GameCommandType.None;
			gameCommand.GameCycleToExecute= 0;
			gameCommand.BoardIndex= 0;
			gameCommand.GameSessionIndex= 0;

			return gameCommand;
		}
		else
		{
			// didn't have a free item ready, so create a new one
			return new GameCommand();
		}
	}

	public void Release(GameCommand itemBeingReleased)
	{
		// Null is ignored. Release each command only once.
		if (itemBeingReleased == null) { return; }

		// can add the item to our list of released items
		releasedItems.AddItem(itemBeingReleased);
	}

}
