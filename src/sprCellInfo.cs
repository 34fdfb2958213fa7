/*
 * Holds three public Sprite references, LandAtr, OwnerAtr and Price, with no behaviour.
 */
using UnityEngine;

public class sprCellInfo
{
	public Sprite LandAtr;
	public Sprite OwnerAtr;
	public Sprite Price;
}
