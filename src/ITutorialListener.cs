/// <summary>
/// Hooks that tutorials call at fixed points in the game flow.
/// </summary>
public interface ITutorialListener
{
	void OnNewGame();        //called on new game
	void OnNewBattleTurn();  //called on position when battle logic is on (before army's are moved, but after they are prepared)
	void OnReturnFromBattle();//called on position when return from battle
}
