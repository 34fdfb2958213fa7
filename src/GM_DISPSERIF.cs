/*
 * Declares a game mode whose constructor, start and update hooks do nothing.
 */
using UnityEngine;

// セリフ表示モード
public class GM_DISPSERIF : GameMode
{
	public GM_DISPSERIF()
	{

	}

	public override void OnStart()
	{
	}

	public override void OnUpdate()
	{
	}
}
