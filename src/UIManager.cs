using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Owns the main menu, where every mode starts, and the game-search canvas that
/// WaitingPanelManager fills. The menu shows whenever the search canvas is hidden.
/// </summary>
public class UIManager : MonoBehaviour
{
    #region Singleton
    public static UIManager Instance;

    private void Awake()
    {
        Instance = this;
    }
    #endregion Singleton

    #region References
    [SerializeField]
    private GameObject MainMenuPanel;
    [SerializeField]
    private Canvas GameSearchCanvas;

    [Space(10), SerializeField]
    private Button BTN_PlayOnline;
    [SerializeField]
    private Button BTN_CreateLobby;
    [SerializeField]
    private Button BTN_JoinLobby;
    [SerializeField]
    private Button BTN_PlayComputer;
    [SerializeField]
    private Button BTN_PlayLocal;
    [SerializeField]
    private TMP_InputField LobbyCodeInput;
    #endregion References

    private readonly int MaxPlayers = 2;

    private void Start()
    {
        BTN_PlayOnline.onClick.AddListener(() => GamesMatchmaking.SearchOnlineGame(MaxPlayers));
        BTN_CreateLobby.onClick.AddListener(() => GamesMatchmaking.CreateNewLobby(MaxPlayers, LobbyCodeInput.text));
        BTN_JoinLobby.onClick.AddListener(() => GamesMatchmaking.SearchGameWithCode(MaxPlayers, LobbyCodeInput.text));
        BTN_PlayComputer.onClick.AddListener(() => StartOfflineGame(EGameType.PlayBots));
        BTN_PlayLocal.onClick.AddListener(() => StartOfflineGame(EGameType.PlayLocal));
        OpenMainMenu();
    }

    public void OpenMainMenu()
    {
        ToggleGameSearchCanvas(false);
    }

    public void ToggleGameSearchCanvas(bool Active)
    {
        GameSearchCanvas.enabled = Active;
        MainMenuPanel.SetActive(!Active);
    }

    /// <summary>
    /// Starts a one-device match the way PhotonLobbyManager.RPC_StartRoom starts an online one,
    /// without a room; a second additive load is skipped.
    /// </summary>
    private void StartOfflineGame(EGameType gameType)
    {
        if (SceneManager.sceneCount != 1)
            return;

        GameManager.SetGameType(gameType);
        SoundsManager.Instance.StopBackgroundSound();
        SceneManager.LoadScene("SCENE_CARROM", LoadSceneMode.Additive);
        OpenMainMenu();
    }
}
