// Stand-in for the EZ GUI controls the scripts use: panels and their manager, buttons, slider,
// state toggle, sprite text and packed sprite. A control wired to a script's method calls it.
using UnityEngine;

// A dismissed panel moves off screen and stays active unless it deactivates on dismissal.
public class UIPanel : MonoBehaviour {
	public bool deactivateAllOnDismiss;
	public bool shown { get; internal set; }

	// Active and not on a panel that was dismissed off screen.
	public static bool OnScreen(GameObject go) {
		for (Transform t = go.transform; t; t = t.parent)
			if (t.GetComponent<UIPanel>() is UIPanel p && !p.shown) return false;
		return go.active;
	}
}

public class UIPanelManager : MonoBehaviour {
	// Brings that child panel in and dismisses the one shown.
	public void BringIn(UIPanel panel) {
		foreach (Transform t in transform) {
			UIPanel p = t.GetComponent<UIPanel>();
			if (!p || p == panel || !p.shown) continue;
			p.shown = false;
			if (p.deactivateAllOnDismiss) p.gameObject.active = false;
		}
		if (!panel) return;
		panel.gameObject.active = true;
		panel.shown = true;
	}

	public void BringIn(string panelName) {
		Transform t = transform.Find(panelName);
		BringIn(t ? t.GetComponent<UIPanel>() : null);
	}

	public void Dismiss() { BringIn((UIPanel)null); }
}

public class UIButton : MonoBehaviour {
	public bool controlIsEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;

	// A tap calls the wired method; a disabled control ignores it.
	public virtual void Tap() {
		if (controlIsEnabled && scriptWithMethodToInvoke)
			Engine.Invoke(scriptWithMethodToInvoke, methodToInvoke);
	}
}

public class UIStateToggleBtn : UIButton {
	public int stateCount = 2;
	public int StateNum { get; private set; }
	public void SetToggleState(int s) { StateNum = s; }

	public override void Tap() {
		if (!controlIsEnabled) return;
		StateNum = (StateNum + 1) % stateCount;
		base.Tap();
	}
}

public class UISlider : MonoBehaviour {
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	float value;

	// 0 to 1; a change calls the wired method.
	public float Value {
		get { return value; }
		set {
			this.value = Mathf.Clamp01(value);
			if (scriptWithMethodToInvoke) Engine.Invoke(scriptWithMethodToInvoke, methodToInvoke);
		}
	}
}

public class SpriteText : MonoBehaviour {
	public string text = "";
	public string Text { get { return text; } set { text = value; } }
}

public class PackedSprite : MonoBehaviour {
	public void Hide(bool tf) { renderer.enabled = !tf; }
}
