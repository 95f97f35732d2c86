/*
 * Shows a message with up to three buttons and stores the user's choice in result. Start finds the
 * text and buttons by child index, and Init fills them in and hides any button whose label is
 * empty. Close and cancel both store CANCEL (2), while yes stores YES (1).
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    [HideInInspector]
    public int YES = 1;
    [HideInInspector]
    public int NONE = 0;
    [HideInInspector]
    public int CANCEL = 2;
    [HideInInspector]
    public int result;

    Text dialogText;
    Button yesBtn, cancelBtn, closeBtn;

    void Start ()
    {
        // Children must be ordered text, close, yes, cancel; fewer than four children makes
        // GetChild throw.
        dialogText = transform.GetChild(0).gameObject.GetComponent<Text>();

        closeBtn = transform.GetChild(1).gameObject.GetComponent<Button> ();
        closeBtn.onClick.AddListener(OnCancelBtnPressed);

        yesBtn = transform.GetChild(2).gameObject.GetComponent<Button>();
        yesBtn.onClick.AddListener(OnYesBtnPressed);

        cancelBtn = transform.GetChild(3).gameObject.GetComponent<Button>();
        cancelBtn.onClick.AddListener(OnCancelBtnPressed);
    }

    /// <summary>
    /// sets the result to YES
    /// </summary>
    public void OnYesBtnPressed()
    {
        result = YES;
    }

    /// <summary>
    /// sets the result to CANCEL
    /// </summary>
    public void OnCancelBtnPressed()
    {
        result = CANCEL;
    }

    internal void Init (string dialogText, string yesText = "", string noText = "", string closeText = "")
    {
        // make sure the controls are looked up before use
        if (this.dialogText == null)
            Start();

        this.dialogText.text = dialogText;
        yesBtn.gameObject.SetActive(!string.IsNullOrEmpty(yesText));
        cancelBtn.gameObject.SetActive(!string.IsNullOrEmpty(noText));
        closeBtn.gameObject.SetActive(!string.IsNullOrEmpty(closeText));

        yesBtn.GetComponentInChildren<Text>().text = yesText;
        cancelBtn.GetComponentInChildren<Text>().text = noText;
        closeBtn.GetComponentInChildren<Text>().text = closeText;
    }
}
