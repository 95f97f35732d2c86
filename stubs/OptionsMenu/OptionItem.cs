// Stand-in for the options-menu package behind GameOptions: the option item, its enums and small helper components.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public enum OptionType { UI, Graphics, Input, Audio }
public enum OptionQuality { Low, Normal, High, Ultra }
public enum StartGOMethod { Method1, Method2, Method3 }

public class OptionItem : MonoBehaviour
{
    [System.Serializable] public class OptionEvent : UnityEvent<OptionItem> { }

    public OptionType type1;
    public Slider slider1;
    public Dropdown dropdown1;
    public Toggle toggle1;
    public Text text1;
    public TextMeshProUGUI textMeshPro1;
    public InputField inputfield1;
    public InputKeyButton inputKeyButton1;
    public string defaultValue = "", LowValue = "", NormalValue = "", HighValue = "", UltraValue = "", currentValue = "";
    public bool usesQuality, ApplyOnStart = true, RequiresRestart;
    public OptionEvent callBack = new OptionEvent();

    public void ApplyOption() => callBack.Invoke(this);
}

// Shows a slider's position within its range as a percentage in a text.
public class SliderPercent : MonoBehaviour
{
    public Slider slider;
    public Text percentText;

    public void UpdatePercentText()
    {
        if (slider == null || percentText == null) return;
        float range = slider.maxValue - slider.minValue;
        percentText.text = (int)System.Math.Round(range == 0 ? 0 : (slider.value - slider.minValue) / range * 100f) + "%";
    }
}

// Hides a scroll view's bars when its content fits; with no layout pass here, there is nothing to measure.
public class ScrollViewHideBar : MonoBehaviour
{
    public void UpdateScrollBars() { }
}

// Free-flying camera; GameOptions locks it while the menu is open.
public class FlyCam : MonoBehaviour
{
    public bool isLocked;
}
