/*
 * Static references that every subclass reads directly; each stays null until something assigns
 * it, and MbGUILanguageManager.Awake assigns languageManager.
 */
using SmartLocalization;
using UnityEngine;


public class MbBehaviour : MonoBehaviour {

	public static MbManager manager;
	public static MbRayCaster rayCaster;
	public static MbScrollPanelManager scrollPanelManager;
	public static MbTorchLight torchlight;
	public static MbSelectionEffect selectionEffect;
	public static MbTooltipToast tooltipToast;
	public static LanguageManager languageManager;
}
