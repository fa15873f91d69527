using UnityEngine;
using UnityEngine.UI;

// this script is to be used with Glitch themed menus.
// it extends Unitys Buttons so is also Unity buttons while adding more features
public class GLButton : Button
{
	public bool hovering;
	private float hoverTimer = 0;

	//--------------------------------------------
	public bool IsHovering() { return hovering; }

	//--------------------------------------------
	public void Update()
	{
		// The timer only counts while positive; zero means no expiry is pending.
		if (hoverTimer > 0)
		{
			hoverTimer -= Time.deltaTime;
			if (hoverTimer <= 0) hovering = false;
		}
	}

	//--------------------------------------------
	public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		hovering = true;
		// Hover clears itself after three seconds, even if no pointer exit arrives.
		hoverTimer = 3;
		base.OnPointerEnter(eventData);
	}

	//--------------------------------------------
	public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Leaving clears hover at once and cancels the pending expiry.
		hovering = false;
		hoverTimer = 0;
		base.OnPointerExit(eventData);
	}

}
