/*
 * Singleton for two message panels: a dismissible popup whose close button is wired in Awake, and
 * a strict panel shown by ShowStrictMessage.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
public class PopupsHandler : MonoBehaviour
{
    //Singleton
    public static PopupsHandler Instance;

    private PopupsHandler() { }
    private void Awake()
    {
        Instance = this;
        CloseButton.onClick.AddListener(ClosePopupPanel);
        // The popup starts hidden with empty text, so it appears only after ShowPopup is called.
        ClosePopupPanel();
    }

    [SerializeField]
    private Button CloseButton;
    [SerializeField]
    private TextMeshProUGUI PopUpBoxText;
    [SerializeField]
    private GameObject PopupPanel;

    [SerializeField]
    private TextMeshProUGUI StrictText;
    [SerializeField]
    private GameObject StrictPanel;

    [TextArea]
    public string ServerErrorText;
    public void ShowPopup(string TextToDisplay)
    {
        // A second call before closing overwrites the current message, so only one popup text is
        // shown at a time.
        PopUpBoxText.text = TextToDisplay; 
        PopupPanel.SetActive(true);
    }

    private void ClosePopupPanel()
    {
        PopUpBoxText.text = "";
        PopupPanel.SetActive(false);
    }

    public void ShowStrictMessage(string Message)
    {
        StrictText.text = Message;
        StrictPanel.SetActive(true);

    }

    private void CloseStrictPanel()
    {
        StrictPanel.SetActive(false);
        StrictText.text = "";

    }
}
