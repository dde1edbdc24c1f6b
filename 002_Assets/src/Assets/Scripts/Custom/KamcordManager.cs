/*
 * Lazily creates one shared manager that, on first access, hooks Kamcord's upload-finished event
 * and logs an analytics event through FlurryManager when an upload succeeds.
 */
using UnityEngine;

public class KamcordManager
{

    //kamcord singleton
    private static KamcordManager instance = null;
    //kamcord flags
    public bool isRecordingEnabled = false;
    public bool isEnableMode = true;

    private KamcordManager()
    {
    }
    
    public static KamcordManager Instance
    {
        get {
            if (instance == null) {
                instance = new KamcordManager();
                // Subscribing inside the null check attaches the handler once, so each successful
                // upload logs a single event.
                Kamcord.videoFinishedUploading += instance.VideoFinishedUploading; 
            }
            return instance;
        }
    }

    public void VideoFinishedUploading(string videoID, bool success){

        if(success){
            FlurryManager.Instance.LogEvent("Post Kamcord video");
        }
    }

}
