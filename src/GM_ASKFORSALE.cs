/*
 * An empty game mode; its start and update hooks do nothing.
 */
using UnityEngine;

public class GM_ASKFORSALE : GameMode
{
	// //////////////////////////
	public		GM_ASKFORSALE()
	{
	}
	
	public		override		void		OnStart()
	{
	}
	
	public		override		void		OnUpdate()
	{
	}
}
