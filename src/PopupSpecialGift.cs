/*
 * Brings itself forward, shows the gacha count with thousands separators, and hides on close.
 */
using UnityEngine;


public class PopupSpecialGift : MonoBehaviour {

	public UILabel gachaLabel;

	public void Show( int gacha )
	{
		gameObject.BringUp( -100 );
		
		gachaLabel.text = gacha.ToString("N0");
		this.gameObject.SetActive( true );
	}
	private void OnClose()
	{
		this.gameObject.SetActive( false );
	}
}
