// Stand-in for the options-menu package's key-binding button: shows the bound key and a description,
// and says which keys it refuses and which it may share with other bindings.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputKeyButton : MonoBehaviour
{
    public Text shownKey, description;
    public Button button;
    public List<KeyCode> forbiddenKeys = new List<KeyCode>(), sharedKeys = new List<KeyCode>();

    public bool isKeyAllowed(KeyCode key) => !forbiddenKeys.Contains(key);
    public bool isKeyShared(KeyCode key) => sharedKeys.Contains(key);
    public void SetEnabled(bool isEnabled) { if (button != null) button.interactable = isEnabled; }
}
