/*
 * Wraps the Facebook SDK behind a lazily created singleton: InitSDK starts FB.Init, and its
 * completion callback sets isInit, logs a game_start event and, when a user is logged in, passes
 * their ID to MATManager. Each event-logging method does nothing until isInit is set, so events
 * sent before initialization finishes are dropped rather than queued.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class FacebookManager {

    private static FacebookManager instance = null;
    private bool isInit = false;
    
    private FacebookManager(){
    }
    
    public static FacebookManager    Instance
    {
        get {
            if (instance == null ) {
                instance = new FacebookManager();
            }
            return instance;
        }
    }

    public void InitSDK() {
        // Returns right away; isInit stays false until OnInitComplete runs.
        FB.Init(OnInitComplete, OnHideUnity);
    }

    public bool IsInit() {
        return isInit;
    }

    void OnInitComplete()
    {
        // Set before OnGameStart, whose isInit guard would otherwise skip the game_start event.
        isInit = true;
        OnGameStart();

        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        if(FB.IsLoggedIn){
            MATManager.Instance.setFBUserID(FB.UserId);
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    public void OnPurchase(float logPurchase, string currency, Dictionary<string, object> parameters){
        if(isInit){
            FB.AppEvents.LogPurchase(logPurchase, currency, parameters);
        }
    }

    public void OnCheckoutInitiated(float? valueToSum, Dictionary<string, object> parameters){
        if(isInit){
            FB.AppEvents.LogEvent ("fb_mobile_initiated_checkout", valueToSum, parameters);
        }
    }

    public void OnTutorialComplete(){
        if(isInit){
            FB.AppEvents.LogEvent ("fb_mobile_tutorial_completion", null, null);
        }
    }

    public void OnRegistration(){
        if(isInit){
            FB.AppEvents.LogEvent ("fb_mobile_complete_registration", null, null);
        }
    }

    public void OnGameStart(){
        if(isInit){
            FB.AppEvents.LogEvent ("game_start", null, null);
        }
    }

}
