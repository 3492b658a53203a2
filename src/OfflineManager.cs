using UnityEngine;
using System.Collections.Generic;
using LitJson;

using TelneRen.Backend;
using TelneRen.Backend.VO;

/// <summary>
/// Holds server requests made while offline and replays them one at a time, oldest first. The queue
/// and a dirty flag are persisted per account under PlayerPrefs keys suffixed with the account ID.
/// </summary>
public sealed class OfflineManager: MonoBehaviour {
  private const int CONN_TEST_INTERVAL = 10;
  private const int NO_INTERNET_STATUS = -2;
  
  private bool dirty = false;
  private bool checkConnection = false;
  private bool removeFromQueue = false;
  private bool isCheckingConnection = false;
  private bool isSendingRequest = false;
  private List<RequestInfo> buffer = new List<RequestInfo>();

  /// <summary>
  /// -1 means no account is loaded. Pause, save and BufferRequest do nothing until LoadBuffer sets
  /// a non-negative ID.
  /// </summary>
  private int accountID = -1;
  
  public static OfflineManager Instance {
    get {
      // Found by name, which Awake assigns. If no object exists yet, a new one is created, and
      // Awake renames it so later lookups find it.
      GameObject go = GameObject.Find("OfflineManager");
      if (go) {
        return go.GetComponent<OfflineManager>();
      } else {
        return new GameObject().AddComponent<OfflineManager>();
      }
    }
  }

  private void Awake() {
    Debug.Log("OfflineManager.Awake");
    
    name = "OfflineManager";
    DontDestroyOnLoad(gameObject);
  }
  
  private void OnApplicationPause(bool pauseStatus) {
    if (accountID < 0) {
      // Cached data has been reset
      return;
    }
    
    if (pauseStatus) {
      Debug.Log("OfflineManager.OnApplicationPause - saving account and squad");
      
      // Sent a GA message to record pausing activity
      GA.API.Design.NewEvent("application:pause");
      
      // Both the game state and the queue are written when the app pauses, because the process may
      // be killed without resuming.
      TelneRenState.Instance.SaveCachedState();
      Flush();
    } else {
      // Sent a GA message to record pausing activity
      GA.API.Design.NewEvent("application:unpause");
    }
  }
  
  /// <summary>
  /// Load saved buffer. Note that the accountID that is passed in must be the same as when the
  /// buffer was saved.
  /// </summary>
  public void LoadBuffer(int accountID) {
    if (accountID < 0) {
      return;
    }
    
    Debug.Log("OfflineManager.LoadBuffer");
    this.accountID = accountID;
    
    string json = PlayerPrefs.GetString("offline_manager_buffer:" + accountID);
    if (!string.IsNullOrEmpty(json)) {
      buffer = JsonMapper.ToObject<List<RequestInfo>>(json);
    }
    dirty = PlayerPrefs.GetInt("offline_manager_dirty:" + accountID) != 0;
  }
  
  public void SaveAndResetBuffer() {
    if (accountID < 0) {
      // Cached data has been reset
      return;
    }
    
    Debug.Log("OfflineManager.SaveAndResetBuffer");
    
    // Flush must run before accountID is reset, or the buffer would be written under the -1 key.
    Flush();
    buffer.Clear();
    dirty = false;
    
    checkConnection = false;
    removeFromQueue = false;
    isCheckingConnection = false;
    isSendingRequest = false;
    
    // Any response still in flight was captured with the old ID, so its callback sees a mismatch
    // and is ignored.
    accountID = -1;
  }
  
  private void Flush() {
    string json = JsonMapper.ToJson(buffer);
    PlayerPrefs.SetString("offline_manager_buffer:" + accountID, json);
    PlayerPrefs.SetInt("offline_manager_dirty:" + accountID, dirty ? 1 : 0);
    PlayerPrefs.Save();
  }
  
  private void Update() {
    // checkConnection is never set to true in this class, so this branch always runs.
    if (!checkConnection) {
      if (buffer.Count > 0 && !isSendingRequest) {
        // The head is removed only after a response has set removeFromQueue. A request that loses
        // its connection stays at the head and is sent again on a later frame.
        if (removeFromQueue) {
          Debug.Log("Removing successful request from queue");
          
          removeFromQueue = false;
          buffer.RemoveAt(0);
          
          // If the buffer is empty and the player has attempted to load another squad while
          // offline, try to sync the squad now that pending requests are complete
          if (dirty && buffer.Count == 0) {
            string squadID = TelneRenState.Instance.squad.id;
            // "-1" is treated as the sentinel for no squad loaded.
            if (squadID != "-1") {
              Debug.Log("Finished buffering all requests and system has required a squad update");
              
              int oldAccountID = TelneRenState.Instance.account.id;
              DataService.Instance.Squad(squadID, delegate(FormError error, Squad squad) {
                // Check that the account has not been changed
                if (oldAccountID != accountID) {
                  return;
                }
                
                if (error == null) {
                  Debug.Log("Successfully updated squad");
                  
                  dirty = false;
                  TelneRenState.Instance.squad = squad;
                  
                  if (Application.loadedLevelName == "LevelSelect") {
                    Debug.Log("Loaded level is LevelSelect, re-loading level to update squad progress");
                    // The level is reloaded so the scene picks up the refreshed squad.
                    Application.LoadLevel("LevelSelect");
                  }
                } else {
                  Debug.LogError("Could not update squad");
                }
              });
            }
          }
        } else {
          Debug.Log("Sending next buffered request");
          isSendingRequest = true;
          MakeRequest(buffer[0]);
        }
      }
    }
  }
  
  /// <summary>
  /// Request will be made asynchronously. Once connection has been verified, the request
  /// will be made without checking whether its response is a success or failure, because
  /// actions that are buffered should succeed.
  /// </summary>
  private void MakeRequest(RequestInfo info) {
    isSendingRequest = true;
    int oldAccountID = accountID;
    DataService.Instance.MakeRequest<GenericError, EmptyResponse>(info, delegate(GenericError err, EmptyResponse res) {
      // Check that the account has not been changed
      if (oldAccountID != accountID) {
        return;
      }
      
      Debug.Log("Buffered request received response");
      isSendingRequest = false;
      
      if (err == null) {
        Debug.Log("Buffered request success");
        removeFromQueue = true;
      } else {
        Debug.LogError("Buffered request error");
        Debug.LogError(err);
        
        // Only a missing connection keeps the request for a retry. Any other error drops it, so
        // the queue cannot stall on a request the server rejects.
        if (err.status == NO_INTERNET_STATUS) {
          Debug.LogWarning("Buffered request lost internet connection");
        } else {
          Debug.LogError("Buffered request received unknown error response, removing anyway");
          removeFromQueue = true;
        }
      }
    });
  }
  
  public void BufferRequest(RequestInfo info, bool dirty) {
    if (accountID < 0) {
      // Cached data has been reset
      return;
    }
    
    // The flag is ORed, so a single dirty request keeps a squad resync pending until the queue
    // drains.
    this.dirty |= dirty;
    buffer.Add(info);
  }  
}
