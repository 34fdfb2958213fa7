/*
 * An empty game mode; its start and update hooks do nothing.
 */
using UnityEngine;

public class GM_BROWSEAREA : GameMode
{
	// //////////////////////////
	public		GM_BROWSEAREA()
	{
	}
	
	public		override		void		OnStart()
	{
	}
	
	public		override		void		OnUpdate()
	{
	}
}
