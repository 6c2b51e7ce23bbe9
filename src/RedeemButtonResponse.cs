/*
 * Button responder holding a text field, a result element and a translator, hooked in through
 * ButtonPressed.
 */
using UnityEngine;

public class RedeemButtonResponse : InterfaceButtonResponse {

	public InterfaceTextField textField;
	public Element2D resultText;

	private Translator translator;
	
	void Start () {
	}
	
	public override void ButtonPressed (InterfaceButton button) {
	}

	void DoRedeem (string redeem) {
	}

}
