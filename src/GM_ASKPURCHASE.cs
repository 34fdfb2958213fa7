/*
 * An empty game mode; its start and update hooks do nothing.
 */
using UnityEngine;

public class GM_ASKPURCHASE : GameMode
{
	// //////////////////////////
	public		GM_ASKPURCHASE()
	{
	}
	
	public		override		void		OnStart()
	{
	}
	
	public		override		void		OnUpdate()
	{
	}
}
