using UnityEngine;
using TMPro;

/// <summary>
/// Shows the connection status while the first Photon connection is made. It hides no menu, so
/// the one-device modes work with no server.
/// </summary>
public class LoadingManager : MonoBehaviour
{
    #region Singleton
    public static LoadingManager Instance;

    private void Awake()
    {
        Instance = this;
    }
    #endregion Singleton

    [SerializeField]
    private TextMeshProUGUI ConnectionStatus;

    public void ConnectingWithPhoton()
    {
        ConnectionStatus.text = "Connecting to server...";
    }

    public void OnPhotonConnected()
    {
        ConnectionStatus.text = "";
    }
}
