/*
 * Scene singleton with a static availability check. IsAvailableNetworkActive returns true in every
 * case, so callers of it never see an offline result.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class NetworkConnection : MonoBehaviour
{

    #region Singleton
    public static NetworkConnection Instance;
    
    private void Awake()
    {
        Instance = this;
    }
    #endregion Singleton
    [SerializeField]
    private GameObject UnreachableIndicator;
    
    private void Update()
    {
    }

    public static bool IsAvailableNetworkActive()
    {
        return true;
    }
}
