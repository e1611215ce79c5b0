/*
 * Shows this object only when the asynchronous applicability callback reports true, and hides it
 * otherwise.
 */
using UnityEngine;

public class GDPRButton : MonoBehaviour
{
	void Start ()
	{
		VoodooSauce.RequestGdprApplicability(delegate(bool is_applicable)
		{
			if(is_applicable)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		});
	}
}
