/*
 * Integer-backed UI style kinds, from image at 0 to standard at 8.
 */
using UnityEngine;

public enum StyleType : int
{
	image, button, toggle, textField, textArea, box, label, identifier, standard
}
