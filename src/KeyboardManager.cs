/*
 * On each Tab press, simulates a click on Next's InputField so it gains focus, then makes Next the
 * EventSystem's selected object; the EventSystem is cached once in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine.InputSystem;

public class KeyboardManager : MonoBehaviour
{
    public GameObject Next;

    EventSystem system;

    // Use this for initialization
    void Start()
    {
        system = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Keyboard.current[Key.Tab].wasPressedThisFrame)
        {
            if (Next != null)
            {
                Next.GetComponent<InputField>().OnPointerClick(new PointerEventData(system));
            }

            system.SetSelectedGameObject(Next, new BaseEventData(system));
        }
    }
}
