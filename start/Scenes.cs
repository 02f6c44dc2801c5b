using System;
using Carrom;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes as the Unity scenes hold them: every object, component and wired field the game
/// reads. Art is blank placeholders; sounds are silent clips named after each sound.
/// </summary>
public static class Scenes
{
    public const string Menu = "SCENE_MENU";
    public const string Carrom = "SCENE_CARROM";

    public const float StrikerY = 1.385f;
    public const float PuckRadius = 0.11f;
    public const float StrikerRadius = 0.14f;
    public const float BoardHalf = 2.46f;
    public const float PocketXY = 2.3f;

    /// <summary>The menu canvases, which the match scene covers while it is loaded.</summary>
    public static GameObject[] MenuCanvases = new GameObject[0];

    public static void Register()
    {
        Engine.RegisterScene(Menu, BuildMenu);
        Engine.RegisterScene(Carrom, BuildCarrom);
        Engine.RegisterResource("WhitePuck", Build.Sprite("WhitePuck"));
        Engine.RegisterResource("BlackPuck", Build.Sprite("BlackPuck"));
    }

    #region Menu

    private static void BuildMenu()
    {
        Build.Object("Main Camera").At(0, 0, -10).AddComponent<Camera>().tag = "MainCamera";

        GameObject managers = Build.Object("Managers");
        SoundsManager sounds = Build.Object("SoundsManager", managers).AddComponent<SoundsManager>();
        AudioSource music = Build.Object("MenuMusic", sounds.gameObject).AddComponent<AudioSource>();
        music.clip = Build.Clip("MenuMusic", 60f);
        music.playOnAwake = false;
        sounds.Wire("BackgroundSound", music)
            .Wire("AppSoundClips", Clips<SoundsManager.AppSounds>())
            .Wire("CarromSoundClips", Clips<SoundsManager.CarromSounds>());
        Build.Object("SettingsHandler", managers).AddComponent<SettingsHandler>();
        Build.Object("GamesMatchmaking", managers).AddComponent<GamesMatchmaking>();

        GameObject menuCanvas = Build.UI("MenuCanvas", null);
        menuCanvas.AddComponent<Canvas>();
        TextMeshProUGUI status = Build.Text("ConnectionStatus", menuCanvas);
        Build.Object("LoadingManager", managers).AddComponent<LoadingManager>().Wire("ConnectionStatus", status);

        GameObject mainMenu = Build.UI("MainMenu", menuCanvas);
        Build.Text("Title", mainMenu, "Carrom");
        Button playOnline = MenuButton("PlayOnline", mainMenu);
        Button createLobby = MenuButton("CreateLobby", mainMenu);
        Button joinLobby = MenuButton("JoinLobby", mainMenu);
        TMP_InputField lobbyCode = Build.UI("LobbyCode", mainMenu).AddComponent<TMP_InputField>();
        Button playComputer = MenuButton("PlayComputer", mainMenu);
        Button playLocal = MenuButton("PlayLocal", mainMenu);

        GameObject searchCanvasObject = Build.UI("GameSearchCanvas", null);
        Canvas searchCanvas = searchCanvasObject.AddComponent<Canvas>();
        GameObject onlineHeader = Build.Text("OnlineHeader", searchCanvasObject, "Play Online").gameObject;
        GameObject friendsHeader = Build.Text("FriendsHeader", searchCanvasObject, "Play with Friends").gameObject;
        GameObject[] panels = new GameObject[2];
        TextMeshProUGUI[] names = new TextMeshProUGUI[2];
        Image[] avatars = new Image[2];
        GameObject[] animators = new GameObject[2];
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i] = Build.UI("PlayerPanel" + (i + 1), searchCanvasObject);
            names[i] = Build.Text("PlayerName" + (i + 1), panels[i]);
            avatars[i] = Build.Image("PlayerAvatar" + (i + 1), panels[i]);
            animators[i] = Build.UI("SearchingAnimation" + (i + 1), panels[i]);
        }
        AudioSource searchSound = Build.Object("GameSearchSound", searchCanvasObject, false).AddComponent<AudioSource>();
        searchSound.clip = Build.Clip("GameSearch", 2f);
        searchSound.loop = true;
        searchSound.playOnAwake = true;
        Button leaveSearch = Build.Button("LeaveSearch", searchCanvasObject, false);

        Build.Object("WaitingPanelManager", managers).AddComponent<WaitingPanelManager>()
            .Wire("GameSearchCanvas", searchCanvas)
            .Wire("PlayerPanels", panels)
            .Wire("PlayerNames", names)
            .Wire("PlayerAvatars", avatars)
            .Wire("AvatarAnimators", animators)
            .Wire("OnlineHeaderPanel", onlineHeader)
            .Wire("FriendsHeaderPanel", friendsHeader)
            .Wire("GameSearchAudio", searchSound);

        GameObject lobby = Build.Object("PhotonLobbyManager", managers);
        lobby.AddComponent<PhotonView>().ViewID = 1;
        lobby.AddComponent<PhotonLobbyManager>()
            .Wire("BTN_LeaveGameSearch", new[] { leaveSearch })
            .Wire("ProfileImages", new[] { Build.Sprite("Avatar1"), Build.Sprite("Avatar2") });

        Build.Object("UIManager", managers).AddComponent<UIManager>()
            .Wire("MainMenuPanel", mainMenu)
            .Wire("GameSearchCanvas", searchCanvas)
            .Wire("BTN_PlayOnline", playOnline)
            .Wire("BTN_CreateLobby", createLobby)
            .Wire("BTN_JoinLobby", joinLobby)
            .Wire("BTN_PlayComputer", playComputer)
            .Wire("BTN_PlayLocal", playLocal)
            .Wire("LobbyCodeInput", lobbyCode);

        GameObject popupPanel = Build.UI("PopupPanel", menuCanvas);
        TextMeshProUGUI popupText = Build.Text("PopupText", popupPanel);
        Button closePopup = MenuButton("ClosePopup", popupPanel);
        GameObject strictPanel = Build.UI("StrictPanel", menuCanvas, false);
        TextMeshProUGUI strictText = Build.Text("StrictText", strictPanel);
        Build.Object("PopupsHandler", managers).AddComponent<PopupsHandler>()
            .Wire("CloseButton", closePopup)
            .Wire("PopUpBoxText", popupText)
            .Wire("PopupPanel", popupPanel)
            .Wire("StrictText", strictText)
            .Wire("StrictPanel", strictPanel);

        GameObject unreachable = Build.Text("NoInternet", menuCanvas, "No internet connection", false).gameObject;
        Build.Object("NetworkConnection", managers).AddComponent<NetworkConnection>().Wire("UnreachableIndicator", unreachable);

        Build.Object("PhotonConnector", managers).AddComponent<PhotonConnector>();

        MenuCanvases = new[] { menuCanvas, searchCanvasObject };
    }

    /// <summary>A menu button with its click animation wired to button_Click.</summary>
    private static Button MenuButton(string name, GameObject parent)
    {
        Button button = Build.Button(name, parent);
        button.gameObject.AddComponent<Animator>();
        button.onClick.AddListener(button.gameObject.AddComponent<BTN_Animation>().button_Click);
        return button;
    }

    private static AudioClip[] Clips<T>() where T : struct, Enum
    {
        return Array.ConvertAll(Enum.GetNames<T>(), name => Build.Clip(name, 0.5f));
    }

    #endregion Menu

    #region Carrom

    private static void BuildCarrom()
    {
        // Created first, so its Start comes before the strikers' and the sliders'.
        GameObject managerObject = Build.Object("CarromManager");
        managerObject.AddComponent<PhotonView>().ViewID = 2;
        CarromManager manager = managerObject.AddComponent<CarromManager>();

        GameObject cameraObject = Build.Object("CarromCamera").At(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.tag = "MainCamera";

        GameObject board = Build.Object("Board").At(0, 0, 0.6f);
        board.AddComponent<BoxCollider>().size = new Vector3(2 * BoardHalf + 0.4f, 2 * BoardHalf + 0.4f, 0.2f);
        float edge = BoardHalf + 0.1f;
        Edge("EdgeTop", 0, edge, 2 * edge, 0.2f);
        Edge("EdgeBottom", 0, -edge, 2 * edge, 0.2f);
        Edge("EdgeLeft", -edge, 0, 0.2f, 2 * edge);
        Edge("EdgeRight", edge, 0, 0.2f, 2 * edge);

        GameObject[] corners = new GameObject[4];
        float[,] cornerXY = { { -PocketXY, PocketXY }, { PocketXY, PocketXY }, { PocketXY, -PocketXY }, { -PocketXY, -PocketXY } };
        for (int i = 0; i < corners.Length; i++)
        {
            corners[i] = Build.Object("Corner" + i).At(cornerXY[i, 0], cornerXY[i, 1]);
            SphereCollider pocket = corners[i].AddComponent<SphereCollider>();
            pocket.radius = 0.15f;
            pocket.isTrigger = true;
            corners[i].AddComponent<CornerHandler>().CornerIndex = i;
        }

        Vector2[] layout = Layout();
        GameObject pucksParent = Build.Object("PucksParent");
        for (int i = 0; i < layout.Length; i++)
        {
            CarromUtility.E_Piece type = (i == 0) ? CarromUtility.E_Piece.Queen : (i <= 9 ? CarromUtility.E_Piece.WhitePuck : CarromUtility.E_Piece.BlackPuck);
            string name = (i == 0) ? "Queen" : (i <= 9 ? "White" + i : "Black" + (i - 9));
            Piece(name, pucksParent, layout[i], type, i, PuckRadius, 0.5f, 1.5f, new Vector3(9, 9, 9));
        }
        Pucks striker1 = Piece("Striker1", null, new Vector2(0, -StrikerY), CarromUtility.E_Piece.Striker, 19, StrikerRadius, 1f, 1.2f, new Vector3(10, 10, -10));
        Pucks striker2 = Piece("Striker2", null, new Vector2(0, StrikerY), CarromUtility.E_Piece.Striker, 20, StrikerRadius, 1f, 1.2f, new Vector3(10, 10, -10));
        StrikerParts(striker1, "Player1Striker");
        StrikerParts(striker2, "Player2Striker");

        GameObject spots = Build.Object("ValidPositions");
        CollisionCheckers[] checkers = new CollisionCheckers[layout.Length];
        for (int i = 0; i < layout.Length; i++)
        {
            GameObject spot = Build.Object("Spot" + i, spots).At(layout[i].x, layout[i].y);
            SphereCollider area = spot.AddComponent<SphereCollider>();
            area.radius = 0.1f;
            area.isTrigger = true;
            checkers[i] = spot.AddComponent<CollisionCheckers>();
        }
        Build.Object("ValidPositionFinder").AddComponent<ValidPositionFinder>().Colliders = checkers;

        GameObject canvas = Build.UI("MatchCanvas", null);
        canvas.AddComponent<Canvas>();
        CarromUI ui = BuildHud(canvas, out StrikerPositionHandler slider1, out StrikerPositionHandler slider2);
        slider1.PlayerStriker = striker1.gameObject;
        slider2.PlayerStriker = striker2.gameObject;
        slider2.PlayerStrikerY = StrikerY;

        BuildMessages(canvas);
        BuildTray(canvas);
        BuildPause(canvas);
        BuildEndGame(canvas, ui);
        BuildDisconnect(canvas);
        GameObject focus = Build.Object("OnFocusedHandler");
        focus.AddComponent<PhotonView>().ViewID = 3;
        focus.AddComponent<OnFocusedHandler>();
        Build.Object("CarromTimer").AddComponent<CarromTimer>();

        manager.Wire("Player1StrikerHandler", slider1).Wire("Player2StrikerHandler", slider2);
        manager.PlayerPrefab = Build.Object("Player", null, false);
        manager.CarromCamera = camera;
        manager.Wire("CamerasToReset", new[] { camera });
        manager.MaxPlayerPucks = 9;
        manager.PucksParent = pucksParent;
        manager.Striker1 = striker1.gameObject;
        manager.Striker2 = striker2.gameObject;
        manager.CornerColliders = corners;
        manager.StrikerY = StrikerY;
    }

    private static void Edge(string name, float x, float y, float width, float height)
    {
        GameObject edge = Build.Object(name).At(x, y);
        edge.tag = "BoardEdge";
        edge.AddComponent<BoxCollider>().size = new Vector3(width, height, 0.4f);
    }

    /// <summary>The queen in the centre, six pieces round it and twelve in the outer ring.</summary>
    private static Vector2[] Layout()
    {
        Vector2[] layout = new Vector2[19];
        float gap = 2 * PuckRadius + 0.01f;
        bool[] innerWhite = { true, false, true, false, true, false };
        bool[] outerWhite = { true, true, false, false, true, true, false, false, true, true, false, false };
        int white = 1, black = 10;
        for (int i = 0; i < 6; i++)
        {
            float angle = i * 60f * Mathf.Deg2Rad;
            layout[innerWhite[i] ? white++ : black++] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * gap;
        }
        for (int i = 0; i < 12; i++)
        {
            float angle = (i * 30f + 15f) * Mathf.Deg2Rad;
            layout[outerWhite[i] ? white++ : black++] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (2 * gap);
        }
        return layout;
    }

    private static Pucks Piece(string name, GameObject parent, Vector2 position, CarromUtility.E_Piece type, int index, float radius, float mass, float drag, Vector3 scale)
    {
        GameObject piece = Build.Object(name, parent).At(position.x, position.y);
        piece.transform.localScale = scale;
        bool striker = type == CarromUtility.E_Piece.Striker;
        piece.AddComponent<MeshRenderer>();
        Rigidbody body = piece.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = drag;
        CapsuleCollider disc = piece.AddComponent<CapsuleCollider>();
        disc.radius = radius;
        // The striker stands a little thicker, so a press on it hits it before a piece beside it.
        disc.height = striker ? 0.2f : 0.1f;
        piece.AddComponent<PhotonView>().ViewID = 100 + index;
        Pucks pucks = piece.AddComponent<Pucks>();
        pucks.PuckType = type;
        pucks.Index = index;
        pucks.Wire("_Rigidbody", body)
            .Wire("Highlight", Build.Object("Highlight", piece, false))
            .Wire("TargetSprite", Build.Object("TargetSprite", piece, false));
        return pucks;
    }

    private static void StrikerParts(Pucks pucks, string tag)
    {
        GameObject piece = pucks.gameObject;
        piece.tag = tag;
        Striker striker = piece.AddComponent<Striker>();
        striker._Rigidbody = piece.GetComponent<Rigidbody>();
        striker._Collider = piece.GetComponent<CapsuleCollider>();
        striker.PowerUI = Build.Object("PowerUI", piece, false);
        striker.PowerIndicator = Build.Object("PowerIndicator", striker.PowerUI).transform;
        striker.DirectionIndicator = Build.Object("DirectionIndicator", striker.PowerUI).transform;
        striker.TurnHighlights = Build.Object("TurnHighlights", piece, false);
        striker.ValidPlacementIndicator = Build.Object("PlacementIndicator", piece).AddComponent<SpriteRenderer>();
        striker.ValidPlacement = Color.green;
        striker.InvalidPlacement = Color.red;
    }

    private static CarromUI BuildHud(GameObject canvas, out StrikerPositionHandler slider1, out StrikerPositionHandler slider2)
    {
        GameObject players = Build.UI("PlayersPanel", canvas);
        RectTransform player1 = Build.UI("Player1DataPanel", players).GetComponent<RectTransform>();
        RectTransform player2 = Build.UI("Player2DataPanel", players).GetComponent<RectTransform>();
        GameObject localPanel = Build.UI("PlayLocal_LocalPanel", canvas, false);
        GameObject remotePanel = Build.UI("PlayLocal_RemotePanel", canvas, false);

        GameObject strikerPanel1 = Build.UI("Player1StrikerPanel", canvas);
        GameObject strikerPanel2 = Build.UI("Player2StrikerPanel", canvas, false);
        slider1 = Slider("Player1Slider", strikerPanel1);
        slider2 = Slider("Player2Slider", strikerPanel2);

        GameObject delay = Build.UI("DelayCanvas", canvas, false);
        Build.Text("StartingText", delay, "Get ready...");
        GameObject loading = Build.UI("LoadingScreen", canvas, false);
        Build.Text("LoadingText", loading, "Loading...");

        CarromUI ui = Build.Object("CarromUI").AddComponent<CarromUI>();
        ui.LocalPlayerName = Build.Text("LocalPlayerName", player1.gameObject);
        ui.PlayerAvatar = Build.Image("LocalPlayerAvatar", player1.gameObject);
        ui.L_TurnTimer = Build.Filled("LocalTurnTimer", player1.gameObject);
        ui.LocalPlayerQueenSprite = Build.Text("LocalPlayerQueen", player1.gameObject, "Queen").gameObject;
        ui.LocalPlayerScore = Build.Text("LocalPlayerScore", player1.gameObject);
        ui.LocalPlayerPuckImage = Build.Image("LocalPlayerPuck", player1.gameObject);
        ui.RemotePlayerName = Build.Text("RemotePlayerName", player2.gameObject);
        ui.RemoteAvatar = Build.Image("RemotePlayerAvatar", player2.gameObject);
        ui.R_TurnTimer = Build.Filled("RemoteTurnTimer", player2.gameObject);
        ui.RemotePlayerQueenSprite = Build.Text("RemotePlayerQueen", player2.gameObject, "Queen").gameObject;
        ui.RemotePlayerScore = Build.Text("RemotePlayerScore", player2.gameObject);
        ui.RemotePlayerPuckImage = Build.Image("RemotePlayerPuck", player2.gameObject);
        ui.DelayCanvas = delay;
        ui.DelayLoader = Build.Filled("DelayLoader", delay);
        ui.Wire("LoadingScreen", loading)
            .Wire("PlayersPanel", players)
            .Wire("Player2StrikerPanel", strikerPanel2)
            .Wire("Player1DataPanel", player1)
            .Wire("Player2DataPanel", player2)
            .Wire("PlayLocal_LocalPanel", localPanel)
            .Wire("PlayLocal_RemotePanel", remotePanel);
        return ui;
    }

    private static StrikerPositionHandler Slider(string name, GameObject parent)
    {
        GameObject slider = Build.UI(name, parent);
        StrikerPositionHandler handler = slider.AddComponent<StrikerPositionHandler>();
        handler.canvasGroup = slider.AddComponent<CanvasGroup>();
        handler._rt = slider.GetComponent<RectTransform>();
        return handler;
    }

    private static void BuildMessages(GameObject canvas)
    {
        GameObject fader = Build.UI("FaderMessage", canvas);
        fader.AddComponent<CanvasGroup>();
        CarromFaderMessage fadeMessage = fader.AddComponent<CarromFaderMessage>();
        GameObject persistent = Build.UI("PersistentMessageBox", canvas, false);
        CarromUtility utility = Build.Object("CarromUtility").AddComponent<CarromUtility>();
        utility.FadeMessage = fadeMessage;
        utility.FaderMessageText = Build.Text("FaderMessageText", fader);
        utility.PersistentMessageBox = persistent;
        utility.PersistentMessageText = Build.Text("PersistentMessageText", persistent);
    }

    private static void BuildTray(GameObject canvas)
    {
        GameObject tray = Build.UI("PucksTray", canvas);
        RectTransform trayRect = tray.GetComponent<RectTransform>();
        trayRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        RectTransform[] white = new RectTransform[9];
        RectTransform[] black = new RectTransform[9];
        for (int i = 0; i < 9; i++)
        {
            white[i] = Build.Image("TrayWhite" + i, tray, false).GetComponent<RectTransform>();
            black[i] = Build.Image("TrayBlack" + i, tray, false).GetComponent<RectTransform>();
        }
        PucksLerp lerp = Build.Object("PucksLerp").AddComponent<PucksLerp>();
        lerp.PucksUIRectTransform = trayRect;
        lerp.Wire("WhitePucks", white)
            .Wire("BlackPucks", black)
            .Wire("QueenPuck", Build.Image("TrayQueen", tray, false).GetComponent<RectTransform>())
            .Wire("WhitePuckEndPos", new Vector2(-400, -880))
            .Wire("BlackPuckEndPos", new Vector2(400, 880))
            .Wire("QueenLerpPos", new Vector2(0, 880))
            .Wire("LocalGameplayWhiteEndPos", new Vector2(-400, -880))
            .Wire("LocalGameplayBlackEndPos", new Vector2(400, 880))
            .Wire("LerpTime", 0.5f)
            .Wire("LerpCurve", new AnimationCurve())
            .Wire("SpawnParent", tray);
    }

    private static void BuildPause(GameObject canvas)
    {
        Button pause = Build.Button("Pause", canvas);
        GameObject panel = Build.UI("PausePanel", canvas, false);
        Build.Text("PauseTitle", panel, "Paused");
        Button resume = Build.Button("Resume", panel);
        Slider music = Build.Slider("Music", panel, 0, 100);
        Slider sfx = Build.Slider("SFX", panel, 0, 100);
        Button vibration = Build.Button("Vibration", panel);
        TextMeshProUGUI vibrationStatus = Build.Text("VibrationStatus", vibration.gameObject);
        Button leave = Build.Button("Leave", panel);
        GameObject warning = Build.UI("LeaveWarning", canvas, false);
        Build.Text("LeaveWarningText", warning, "Leave the match?");
        Button confirm = Build.Button("ConfirmLeave", warning);
        Button deny = Build.Button("DenyLeave", warning);

        Build.Object("CarromPause").AddComponent<CarromPause>()
            .Wire("PauseButton", pause)
            .Wire("ResumeButton", resume)
            .Wire("LeaveButton", leave)
            .Wire("ConfirmLeave", confirm)
            .Wire("DenyLeave", deny)
            .Wire("Sounds", music)
            .Wire("SFX", sfx)
            .Wire("PausePanel", panel)
            .Wire("LeaveWarning", warning)
            .Wire("Vibrations", vibration)
            .Wire("VibrationStatus", vibrationStatus)
            .Wire("VibrationButtonSprite", vibration.GetComponent<Image>())
            .Wire("Color_VibrationON", Color.green)
            .Wire("Color_VibrationOFF", Color.grey);
    }

    private static void BuildEndGame(GameObject canvas, CarromUI ui)
    {
        GameObject gameOver = Build.UI("GameOverCanvas", canvas, false);
        Build.Text("GameOverTitle", gameOver, "Game Over");
        ui.GameOverCanvas = gameOver;
        Build.Object("EndGameUI").AddComponent<EndGameUI>()
            .Wire("GameOverCanvas", gameOver)
            .Wire("AvatarSprite1", Build.Sprite("Avatar1"))
            .Wire("AvatarSprite2", Build.Sprite("Avatar2"))
            .Wire("WinnerPlayerName", Build.Text("WinnerName", gameOver))
            .Wire("WinnerPlayerResult", Build.Text("WinnerResult", gameOver))
            .Wire("WinnerPlayerAvatar", Build.Image("WinnerAvatar", gameOver))
            .Wire("LostPlayerName", Build.Text("LoserName", gameOver))
            .Wire("LostPlayerResult", Build.Text("LoserResult", gameOver))
            .Wire("LostPlayerAvatar", Build.Image("LoserAvatar", gameOver))
            .Wire("HomeButton", Build.Button("Home", gameOver));
    }

    private static void BuildDisconnect(GameObject canvas)
    {
        GameObject panel = Build.UI("DisconnectPanel", canvas, false);
        Build.Text("DisconnectText", panel, "Disconnected from the game.");
        PlayerDisconnect disconnect = Build.Object("PlayerDisconnect").AddComponent<PlayerDisconnect>();
        disconnect.DisconnectPanel = panel;
        disconnect.LeaveButton = Build.Button("DisconnectLeave", panel);
    }

    #endregion Carrom
}
