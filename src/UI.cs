/*
 * Subclasses UIPopupList and nests a three-member Item enum, adding no behavior.
 */
using UnityEngine;
using Zenrilin.Model;

public class UI : UIPopupList
{
	public enum Item
	{
		RATE,
		HP,
		ATT,
	}

}
