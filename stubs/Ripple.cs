// Stand-in for the choice buttons' ripple effect add-on (RippleTimer, UIRipple): it draws nothing
// and keeps the rate and size that the game sets.
using UnityEngine;

public class RippleTimer : MonoBehaviour {
	public float Rate;
}

public class UIRipple : MonoBehaviour {
	public float MaxSize;
}
